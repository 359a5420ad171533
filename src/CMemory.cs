/*
 * Builds a map of 0x80 sectors of 4 KB each from a fixed block list for each OS, then checks
 * request chains against it. Each block added gets a group id, the first free slot in m_cnt. Every
 * sector of the block records that id, and m_cnt holds how many sectors each group has. The public
 * accept stages each confirmed one-sector program write into an empty scratch map. At each
 * relocate or reset filter, and at the end of the chain, it checks the staged sectors: every group
 * touched must be written in full, and one staged group may not touch both firmware and recovery.
 */
using System;

partial class CMemory
{
    /* Sector adress layout in NVRAM */
    private partial class Sector : Block
    {
        public static int SHIFT = 12; /* 4k sector */
        /// <summary>
        /// SIZE is 1 &lt;&lt; 12 = 4096. It is computed once when the type initializes, so a later
        /// change to SHIFT does not update it.
        /// </summary>
        public static int SIZE = 1 << SHIFT;
        private int id;
        /// <summary>
        /// One 4 KB sector from begin to begin + 0xFFF, belonging to block id.
        /// </summary>
        public Sector(int id, uint begin, Block.TYPE type) : base(begin, begin + 0xFFF, type)
        {
            // Group id handed out by add; all sectors of one block share it.
            this.id = id;
        }
        public int ID
        {
            get { return id; }
            set { id = value; }

        }
    }

    private Sector[] m_map;
    private int[] m_cnt;

    public static CMemory Layout(OS os)
    {
        Block[] block = null;
        switch (os)
        {
            case OS.IOS:
                block = new Block[] {
                    new Block(0x000000, 0x000FFF, Block.TYPE.BOOTCODE),
                    new Block(0x001000, 0x001FFF, Block.TYPE.BURNIN),
                    new Block(0x002000, 0x002FFF, Block.TYPE.DATABASE),
                    new Block(0x003000, 0x003FFF, Block.TYPE.DATABASE),
                    new Block(0x004000, 0x004FFF, Block.TYPE.BOOTCODE),
                    new Block(0x005000, 0x005FFF, Block.TYPE.DATABASE),
                    new Block(0x006000, 0x007FFF, Block.TYPE.DATABASE),
                    new Block(0x008000, 0x016FFF, Block.TYPE.FIRMWARE),
                    new Block(0x018000, 0x01FFFF, Block.TYPE.DATABASE),
                    new Block(0x020000, 0x02EFFF, Block.TYPE.RECOVERY),
                    new Block(0x030000, 0x037FFF, Block.TYPE.LTL)
                };
                break;
            // An OS not listed leaves block null, which yields a map with no sectors.
            case OS.POWERLINUX:
                block = new Block[]
                {
			        new Block(0x000000, 0x000FFF, Block.TYPE.BOOTCODE), /* bootrom */
                    new Block(0x001000, 0x037FFF, Block.TYPE.FIRMWARE),
			        new Block(0x038000, 0x038FFF, Block.TYPE.DATABASE), /* database */
			        new Block(0x039000, 0x039FFF, Block.TYPE.DATABASE),  /* database */
			        new Block(0x03A000, 0x03AFFF, Block.TYPE.SPECTRUM), /* Spectrum */
			        new Block(0x03B000, 0x03BFFF, Block.TYPE.BURNIN), /* Diagnostics */
			        new Block(0x03C000, 0x03FFFF, Block.TYPE.LTL), /* LTL */
			        new Block(0x040000, 0x076FFF, Block.TYPE.RECOVERY),
			        new Block(0x078000, 0x078FFF, Block.TYPE.DATABASE),
			        new Block(0x07A000, 0x07AFFF, Block.TYPE.DATABASE)
                };
                break;

            case OS.UCODE:
                block = new Block[] {
                    new Block(0x000000, 0x02FFFF, Block.TYPE.FIRMWARE),
                    new Block(0x030000, 0x05FFFF, Block.TYPE.RECOVERY),
                    new Block(0x070000, 0x070FFF, Block.TYPE.BURNIN),
                    new Block(0x071000, 0x071FFF, Block.TYPE.DATABASE),
                    new Block(0x072000, 0x072FFF, Block.TYPE.DATABASE),
                    new Block(0x073000, 0x073FFF, Block.TYPE.DATABASE),
                    new Block(0x074000, 0x074FFF, Block.TYPE.DATABASE),
                    new Block(0x075000, 0x07CFFF, Block.TYPE.LTL)
                };
                break;
        }

        return new CMemory(block);
    }

    [System.Runtime.CompilerServices.IndexerName("Blocks")]
    public Block[] this[Block.TYPE type]
    {
        get
        {
            // Each entry is a one-sector Sector, not the original block, so the IOS block
            // 0x006000–0x007FFF gives two entries.
            Block[] blocks = new Block[m_map.Length];
            int count = 0;
            for (int i = 0; i < m_map.Length; i++) {
                if (m_map[i] != null && m_map[i].Type == type) {
                    blocks[count++] = m_map[i];
                }
            }
            Array.Resize(ref blocks, count);
            return blocks;
        }
    }

    private CMemory(Block[] block)
    {
        // 0x80 sectors of 4 KB cover 0x000000–0x07FFFF; add rejects blocks past sector 0x7F.
        m_map = new Sector[0x80];
        m_cnt = new int[m_map.Length];

        if( null != block ) {
            for (int i = 0; i < block.Length; i++) {
                this.add(block[i]);
            }
        }
    }

    private int add(Block block)
    {
        int i, sec, start, end;

        // For 0x006000–0x007FFF, i = 6 and sec = 7. Both ends are sector-aligned, so sectors 6 and
        // 7 take one group id and its count becomes 2.
        i = (int)((block.Begin) >> Sector.SHIFT);
        sec = (int)((block.End) >> Sector.SHIFT);
        if ((block.Begin & (Sector.SIZE - 1)) != 0 ||
            (block.End & (Sector.SIZE - 1)) != (Sector.SIZE - 1)) {
            return -1;
        }
        if (i > sec || sec >= m_map.Length) {
            return -1;
        }
        // m_cnt is indexed by group id, not by sector; the first slot still at zero is the next
        // unused id.
        for (start = 0; start < m_cnt.Length && m_cnt[start] != 0; start++);

        for (end = i; end <= sec; end++) {
            // An overlap with an earlier block, including a sector staged twice before a reset,
            // returns -1, and accept then fails.
            if (m_map[end] != null) {
                return -1;
            }
            m_map[end] = new Sector(start, (uint)(end << Sector.SHIFT), block.Type);
            m_cnt[start]++;
        }
        return 0;
    }

    /// <summary>
    /// Walks every filter of every request in the chain and stages each confirmed program-sector
    /// write, checking each staged group against this layout.
    /// </summary>
    public bool accept(CRequest req)
    {
        // Empty scratch map; only its m_map slots are read later, to mark which sectors are
        // staged.
        CMemory tmps = new CMemory(null);
        CRequest iter;
        bool UP = false;
        Block UPblock = null;

        for (iter = req; iter != null; iter = iter.Next) {
          for (CFilter filter = iter.Filter; filter != null; filter = filter.Next) {
            // Dispatch is by the exact runtime type name, so any other filter type falls to
            // default and is ignored.
            switch (filter.GetType().Name) {
                case "CNvramEnterProgWoLz":
                case "CNvramEnterProgWoLzBurst":
                    {
                        CNvramEnterProgWoLz wr = (CNvramEnterProgWoLz)filter;
                        uint off = (uint)(wr.Offset - 1);
                        // End is Offset + 4095, so the staged block is exactly one sector. For
                        // example, Offset 0x38000 gives 0x38000–0x38FFF. An unaligned Offset makes
                        // add fail at the next confirm.
                        UPblock = new Block((uint)wr.Offset, (uint)Sector.SIZE + off,
                            Block.TYPE.UPDATABLE);
                        UP = true;
                    }
                    break;
                case "CNvramEnterProgWo":
                    {
                        CNvramEnterProgWo wr;
                        wr = (CNvramEnterProgWo)filter;
                        uint off = (uint)(wr.Offset - 1);
                        UPblock = new Block((uint)wr.Offset, (uint)Sector.SIZE + off,
                            Block.TYPE.UPDATABLE);
                        UP = true;
                    }
                    break;
                case "CNvramConfirm":
                    // A confirm only stages the write seen before it. A confirm with no pending
                    // write fails the whole chain.
                    if (UPblock != null) {
                        if (tmps.add(UPblock) != 0) {
                            return false;
                        }
                        UPblock = null;
                    }
                    else return false;
                    break;
                case "CNvramCodeRelocate":
                case "CFrameReset":
                    /* Anytime if NVRAM access will be permited */
                    if (accept(tmps) == false)
                        return false;
                    // Starts a fresh staging group, so each check covers only the writes since the
                    // last relocate or reset.
                    tmps = new CMemory(null);
                    UP = false;
                    UPblock = null;
                    break;
                default:
                    break;
            }
          }
        }
        // UP is set only by a program write since the last reset, so the trailing group is checked
        // only when one exists.
        if (UP) {
            if (accept(tmps) == false)
                return false;
        }

        return true;
    }

    private bool accept(CMemory update)
    {
        int block;
        int i, sector;
        bool hasFw = false, hasRe = false;
        int cnt;

        int[] tmp = new int[m_cnt.Length];

        for (block = 0; block < m_cnt.Length; block++) {
            // Walks every sector staged in update and counts, per layout group, how many of its
            // sectors are touched. Staged sectors with no layout sector are ignored.
            if (update.m_map[block] == null) {
                continue;
            }
            Sector sect = m_map[block];
            if (sect != null) {
                tmp[sect.ID]++;
                if (m_map[block].Type == Block.TYPE.FIRMWARE) {
                    hasFw = true;
                }
                if (m_map[block].Type == Block.TYPE.RECOVERY) {
                    hasRe = true;
                }
            }
        }

        for (i = 0; i < m_cnt.Length; i++) {
            // A group touched only in part fails the check. For example, the UCODE LTL block spans
            // sectors 0x75–0x7C, so its count is 8, and writing one of them gives 1 ≠ 8.
            if ((cnt = tmp[i]) != 0 && cnt != m_cnt[i])
                return false;
        }

        // Firmware and recovery may not both be rewritten in one staged group.
        if (hasFw == true && hasRe == true)
            return false;

        return true;
    }

}

/*
 * Holds a 112-word (448-byte) ODU configuration image as an int array and exposes its fields as
 * properties and get/set methods that read or rewrite bits of specific words. load must run first:
 * it converts exactly SIZE bytes into m_db and takes the OS from word 0, and until then any
 * accessor that touches m_db dereferences a null array. Words 1–15 hold the name, LOs, boot-mode
 * flags, port nibbles and per-index bit sets. Words 16–47 and 48–79 hold 32 per-slot entries that
 * share a 14-bit frequency and 6-bit bandwidth encoding, and words from 80 hold transponder
 * entries whose frequency is stored relative to their position's LO. The OS read at load switches
 * the ubx group and bandwidth bit layout, while serialize, CRC32 and the int[] conversion hand the
 * image back out, with IntBuffer doing the array comparison and copying.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Every accessor writes straight into m_db, so changes are visible to serialize, CRC32 and the
/// int[] conversion without any separate commit step.
/// </summary>
public class CDbLornerexInternal
{
    /// <summary>
    /// Returns a fresh copy of the image, so writes to the returned array do not change this
    /// object; a null dbi or an object that was never loaded throws when m_db is read.
    /// </summary>
    public static implicit operator int[](CDbLornerexInternal dbi)
    {
        int[] ret;
        int[] a = dbi.m_db;

        ret = new int[a.Length];
        IntBuffer.Copy(a, ret, 0);

        return ret;
    }

    /// <summary>
    /// The OS stays UNKNOWN until load succeeds, which means the non-Broadcom layout is used for
    /// ubx group and bandwidth.
    /// </summary>
    public CDbLornerexInternal()
    {
        m_os = OS.UNKNOWN;
    }

    /// <summary>
    /// Returns 0 on success and -1 for null or any length other than SIZE, leaving the current
    /// image and OS untouched in that case. On success the OS is re-derived from word 0, which
    /// odu_ver also reads; setting odu_ver later does not update the OS.
    /// </summary>
    public int load(Byte[] cfg)
    {
        if (cfg != null && cfg.Length == SIZE)
        {
            m_db = CSerialize.serialize(cfg);

            int pid = m_db[0];
            m_os = Module1.getOsFromVersions(0, (UInt32)pid);

            return 0;
        }

        return -1;
    }

    /// <summary>
    /// 112 words of 4 bytes; the accessors below address words by index into this image.
    /// </summary>
    public static int SIZE = 112 * 4;

    //////////////////////
    //Membres de la structure
    //////////////////////

    // Odu
    // uint32 odu_ver, offset = 0
    public UInt32 odu_ver { get { return (UInt32)m_db[0]; } set { m_db[0] = (int)value; } }

    // uint8 odu_sn[12], offset = 1
    public static int UB_MAX = 32;
    /// <summary>
    /// Twelve bytes packed four per word into words 1–3.
    /// </summary>
    public static int ODU_NAME_SIZE = 12;
    /// <summary>
    /// Byte i lives in word 1 + i/4 at bit (i%4)*8, lowest byte first, so byte 5 is bits 8–15 of
    /// word 2; the getter truncates each byte to SByte.
    /// </summary>
    public SByte[] odu_name
    {
        get
        {
            SByte[] ret = new SByte[ODU_NAME_SIZE];
            for (int i = 0; i < ODU_NAME_SIZE; i++)
                ret[i] = (SByte)(m_db[1 + (i >> 2)] >> ((i & 3) << 3));
            return ret;
        }
        set
        {
            // Rebuilds words 1, 2 and 3 from scratch, with c counting the three words. Bytes past
            // the end of a shorter array are written as zero, bytes beyond index 11 are never
            // read, and a null array throws when its Length is read.
            int i = 0;
            int j = 1;
            uint c = (uint)(ODU_NAME_SIZE / 4);
            do
            {
                m_db[j] = 0;
                int shift = 0;

                int k = i;
                do
                {
                    int val = 0;
                    if (k < value.Length)
                        val = value[k] << shift;
                    m_db[j] |= val;
                    ++k;
                    shift += 8;
                }
                while (shift < 32);
                ++j;
                i = k;

                --c;
            }
            while (c > 0);
        }
    }
    // uint32 odu_stblo, offset = 4
    public LO odu_stblo { get { return new LO_LORNEREX((UInt32)m_db[4]); }
        // Stores the value from LO_LORNEREX.ToValue as the whole of word 4; the getter rebuilds
        // the LO from that word.
        set
        {
            LO_LORNEREX v = new LO_LORNEREX(value);
            int i = (int)(v.ToValue());
            m_db[4] = i;
        }
    }
    // uint32 odu_inlo[2], offset = 5, 6
    public LO get_odu_inlo(POSITION pos)
    {
        // B and D select word 6, while A, C and any other position select word 5, so A/C share one
        // LO and B/D the other.
        int i = 0;
        switch (pos)
        {
            case POSITION.B: i = 1; break;
            case POSITION.D: i = 1; break;
        }
        return new LO_LORNEREX((UInt32)m_db[5 + i]);
    }
    public void set_odu_inlo(POSITION pos, LO lo)
    {
        // Uses the same position-to-word mapping as get_odu_inlo; the two must stay in step,
        // because set_odu_freqx stores frequencies against the LO read here and the indexer adds
        // it back.
        int i = 0;
        switch (pos)
        {
            case POSITION.B: i = 1; break;
            case POSITION.D: i = 1; break;
        }
        int v = (int)(new LO_LORNEREX(lo)).ToValue();
        m_db[5 + i] = v;
    }

    // uint32 odu_boot_mode, offset = 7
    //                            v=b&1!=0
    public Boolean odu_boot_fixed_css
    {
        // Word 7 layout: bits 0–3 single flags, 4–7 DiSEqC mask, 8–11 output mask, 12–15 flags,
        // 16–20 DAC attenuation, 21–24 flags, 25–26 sat group, 27–31 flags. Each Boolean setter
        // changes only its own bit, and the U1 attributes only set a one-byte Boolean for interop
        // marshaling.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((Byte)m_db[7] & (1 << 0)) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 0);
            else
                m_db[7] &= (~(1 << 0));
        }
    }

    //                               v=b&2!=0
    public Boolean odu_boot_persistent_css
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((Byte)m_db[7] >> 1 & (1 << 0)) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 1);
            else
                m_db[7] &= (~(1 << 1));
        }
    }

    //                               v=b&4!=0
    public Boolean odu_boot_ignore_494_607
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((Byte)m_db[7] >> 2 & (1 << 0)) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 2);
            else
                m_db[7] &= (~(1 << 2));
        }
    }

    //                               v=b&8!=0
    public Boolean odu_boot_legacy_mode
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((Byte)m_db[7] >> 3 & (1 << 0)) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 3);
            else
                m_db[7] &= (~(1 << 3));
        }
    }

    public int odu_boot_diseqc_mask
    {
        // The (Byte) cast keeps bits 0–7 before shifting, which is enough because this field ends
        // at bit 7.
        get { return (Byte)m_db[7] >> 4 & (Byte)0x0F; }
        set
        {
            // Clearing and then merging the masked value touches only bits 4–7; for example,
            // setting 0x1A stores 0xA.
            m_db[7] &= ~(0xF << 4);
            m_db[7] |= (value & 0xf) << 4;
        }
    }


    public int odu_boot_output_mask
    {
        get { return m_db[7] >> 8 & 0x0F; }
        set
        {
            // Uses the same clear-then-merge as the DiSEqC mask at bits 8–11; values above 15 keep
            // only their low nibble.
            m_db[7] &= ~(0xf << 8);
            m_db[7] |= (value & 0xf) << 8;
        }
    }

    //                               v=b&(1<<12)!=0
    public Boolean odu_boot_hsamp_input
    {
        // From here on the getters shift the full word, because these bits lie above the low byte
        // that the earlier (Byte) casts kept.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 12) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 12);
            else
                m_db[7] &= ~(1 << 12);
        }
    }

    //                               v=b&(1<<13)!=0
    public Boolean odu_boot_hsamp_output
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 13) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 13);
            else
                m_db[7] &= ~(1 << 13);
        }
    }

    //                               v=b&(1<<14)!=0
    public Boolean odu_boot_agc_freeze_universal
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 14) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 14);
            else
                m_db[7] &= ~(1 << 14);
        }
    }

    //                               v=b&(1<<15)!=0
    public Boolean odu_boot_agc_freeze_css
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 15) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 15);
            else
                m_db[7] &= ~(1 << 15);
        }
    }

    public int odu_boot_dac_atten
    {
        get { return m_db[7] >> 16 & 0x1F; }
        set
        {
            // Five-bit field at 16–20, so reads return 0–31; setting 40 (0x28) keeps 0x08.
            m_db[7] &= ~(0x1F << 16);
            m_db[7] |= (value & 0x1f) << 16;
        }
    }

    //                               v=(b&(1<<21))!=0
    public Boolean odu_boot_bs_not_cs
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 21) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 21);
            else
                m_db[7] &= ~(1 << 21);
        }
    }

    //                               v=(b&(1<<22))!=0
    public Boolean odu_boot_sat_cd
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 22) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 22);
            else
                m_db[7] &= ~(1 << 22);
        }
    }

    //                               v=(b&(1<<23))!=0
    public Boolean dlnb_db_up_allowed
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 23) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 23);
            else
                m_db[7] &= ~(1 << 23);
        }
    }


    //                               v=(b&(1<<24))!=0
    public Boolean bypass_out_filter
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 24) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 24);
            else
                m_db[7] &= ~(1 << 24);
        }
    }

    public int odu_boot_sat_group
    {
        // Two bits at 25–26, giving a range of 0–3.
        get { return m_db[7] >> 25 & 0b11; }
        set
        {
            m_db[7] &= ~(0b11 << 25);
            m_db[7] |= (value & 0b11) << 25;
        }
    }

    //                               v=(b&(1<<27))!=0
    public Boolean odu_boot_sat_single_band
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 27) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 27);
            else
                m_db[7] &= ~(1 << 27);
        }
    }

    //                               v=(b&(1<<28))!=0
    public Boolean allow_satcr
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 28) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 28);
            else
                m_db[7] &= ~(1 << 28);
        }
    }


    //                               v=(b&(1<<29))!=0
    public Boolean disable_power_savings
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 29) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 29);
            else
                m_db[7] &= ~(1 << 29);
        }
    }

    //                               v=(b&(1<<30))!=0
    public Boolean lock_db_update
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 30) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 30);
            else
                m_db[7] &= ~(1 << 30);
        }
    }

    //                               v=(b&(1<<31))!=0
    public Boolean disable_dlnb_cwtone
    {
        // The arithmetic shift of bit 31 gives -1 or 0, and & 1 reduces that to 1 or 0, so the
        // sign bit reads correctly.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[7] >> 31) & ((1 << 0))) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[7] |= (1 << 31);
            else
                m_db[7] &= ~(1 << 31);
        }
    }

    // offset = 14
    public int dlnb_versionid
    {
        // Word 14: bits 0–7 version id, bit 8 updated-once flag, bits 9–11 hardware id, bit 12
        // flag, bits 13–31 reserved0.
        get { return m_db[14] & 0xFF; }
        set
        {
            m_db[14] &= ~0xFF;
            m_db[14] |= value & 0xFF;
        }
    }
    public Boolean dlnb_updated_once
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[14] >> 8) & (1 << 0)) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[14] |= (1 << 8);
            else
                m_db[14] &= ~(1 << 8);
        }
    }
    public int dlnb_hwid
    {
        get { return m_db[14] >> 9 & 0x07; }
        set
        {
            m_db[14] &= ~(0x7 << 9);
            m_db[14] |= (value & 0x7) << 9;
        }
    }
    public Boolean dlnb_tlf_hwid
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return ((m_db[14] >> 12) & (1 << 0)) != 0; }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                m_db[14] |= (1 << 12);
            else
                m_db[14] &= ~(1 << 12);
        }
    }
    public int reserved0
    {
        // The unsigned shift avoids sign extension, so the 19 bits 13–31 come back as a
        // non-negative value up to 0x7FFFF.
        get { return (int)((UInt32)m_db[14] >> 13); }
        set
        {
            m_db[14] &= ~(0x7FFFF << 13);
            m_db[14] |= (value & 0x7FFFF) << 13;
        }
    }

    // offset = 15
    public int reserved1
    {
        // Word 15 is exposed whole, with no masking.
        get { return m_db[15]; }
        set { m_db[15] = value; }
    }
    // uint32 odu_boot_ports, offset = 8
    public int[] odu_ports
    {
        // Word 8 holds eight 4-bit port values, with port i in bits 4i to 4i+3.
        get
        {
            int[] ret = new int[8];
            for (UInt32 i = 0; i < ret.Length; i++)
            {
                ret[i] = m_db[8] >> (int)(i << 2) & 0x0000000F;
            }
            return ret;
        }
        set
        {
            // Only entries present in value are written, so a shorter array leaves the later
            // nibbles unchanged; for example, {3, 5} sets the low byte of word 8 to 0x53.
            for (int i = 0; i < value.Length; i++)
            {
                int shift = i << 2;
                m_db[8] &= ~(0x0000000F << (int)shift);
                m_db[8] |= (value[i] & 0x0000000F) << (int)shift;
            }
        }
    }

    // uint32 odu_boot_css, offset = 9
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean get_odu_css_default(int index) { return ((m_db[9] & (1 << index)) != 0); }
    /// <summary>
    /// Word 9 is a 32-entry bit set: this property exposes it whole, while the indexed get/set
    /// touch one bit.
    /// </summary>
    public int odu_css_default
    {
        get { return m_db[9]; }
        set
        {
            m_db[9] = value;
        }
    }
    /// <summary>
    /// Sets or clears one bit and keeps the others. C# takes int shift counts modulo 32, so index
    /// 33 acts on bit 1.
    /// </summary>
    public void set_odu_css_default(int index, [MarshalAs(UnmanagedType.U1)] Boolean value)
    {
        int t;
        int u = m_db[9];
        if (value)
            t = (1 << index) | u;
        else
            t = ~(1 << index) & u;
        m_db[9] = t;
    }

    // uint32 odu_boot_50494, offset = 10
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean get_odu_css_50494(int index) { return ((m_db[10] & (1 << index)) != 0); }
    /// <summary>
    /// Word 10, with the same per-index bit layout as odu_css_default.
    /// </summary>
    public int odu_css_50494
    {
        get { return m_db[10]; }
        set
        {
            m_db[10] = value;
        }
    }
    public void set_odu_css_50494(int index, [MarshalAs(UnmanagedType.U1)] Boolean value)
    {
        int t;
        int u = m_db[10];
        if (value)
            t = (1 << index) | u;
        else
            t = ~(1 << index) & u;
        m_db[10] = t;
    }

    // uint32 odu_boot_50607, offset = 11
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean get_odu_css_50607(int index) { return ((m_db[11] & (1 << index)) != 0); }
    /// <summary>
    /// Word 11, with the same per-index bit layout as odu_css_default.
    /// </summary>
    public int odu_css_50607
    {
        get { return m_db[11]; }
        set
        {
            m_db[11] = value;
        }
    }
    public void set_odu_css_50607(int index, [MarshalAs(UnmanagedType.U1)] Boolean value)
    {
        int t;
        int u = m_db[11];
        if (value)
            t = (1 << index) | u;
        else
            t = ~(1 << index) & u;
        m_db[11] = t;
    }

    //uint32 odu_boot_css_mask, offset = 13
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean get_odu_css_mask(int index) { return ((m_db[13] & (1 << index)) != 0); }
    /// <summary>
    /// Word 13, with the same per-index bit layout as odu_css_default.
    /// </summary>
    public int odu_css_mask
    {
        get { return m_db[13]; }
        set
        {
            m_db[13] = value;
        }
    }
    public void set_odu_css_mask(int index, [MarshalAs(UnmanagedType.U1)] Boolean value)
    {
        int t;
        int u = m_db[13];
        if (value)
            t = (1 << index) | u;
        else
            t = ~(1 << index) & u;
        m_db[13] = t;
    }

    // uint32 odu_boot_power_threshold, offset = 12
    public int power_threshold
    {
        // The low half of word 12 holds the threshold divided by 16, so reads come back as
        // multiples of 16; setting 1000 stores 62 and reads back 992.
        get { return (m_db[12] & 0x0000FFFF) << 4; }
        set
        {
            m_db[12] &= ~0x0000FFFF;
            m_db[12] |= (value >> 4) & 0x0000FFFF;
        }
    }

    // AGC used with frozen AGC: the 16 high bits of word 12 hold its 16 most significant bits
    // (same scaling as power_threshold in the low half).
    public int odu_agc
    {
        // The unsigned shift keeps the high half unsigned before scaling, so the largest readable
        // value is 0xFFFF << 4 = 1048560.
        get { return (int)((UInt32)m_db[12] >> 16) << 4; }
        set
        {
            // Keeps the threshold in the low half while the AGC replaces the high half.
            m_db[12] &= 0x0000FFFF;
            m_db[12] |= ((value >> 4) & 0x0000FFFF) << 16;
        }
    }

    // uint32 ubx[UB_MAX], offset = 16, ..., 15 + UB_MAX
    // raw set/get
    public int get_odu_ubx(int index)
    {
        // Slot index maps to word 16 + index, so indexes 0–31 cover words 16–47 and index 32 would
        // reach the first align word.
        return m_db[index + 15 + 1];
    }
    public void set_odu_ubx(int index, int value)
    {
        m_db[index + 15 + 1] = value;
    }

    /// <summary>
    /// Each ubx word holds bits 24–31 pin, 20–23 group, 14–19 bandwidth minus one and 0–13 encoded
    /// frequency. Off Broadcom the group uses only bits 20–22, and bit 23 becomes the bandwidth's
    /// seventh bit.
    /// </summary>
    public int odu_ubx_pin_mask { get { return unchecked((int)0xff000000); } }
    public int odu_ubx_group_mask { get { return 0x00F00000; } }
    // pin set/get
    public int get_odu_ubx_pin(int index)
    {
        return m_db[index + 15 + 1] >> 24 & 0xFF;
    }
    public void set_odu_ubx_pin(int index, int pin)
    {
        // Clears the pin byte; shifting by 24 leaves only pin's low 8 bits in bits 24–31, so no
        // extra mask is needed.
        m_db[index + 15 + 1] &= 0x00ffffff;
        m_db[index + 15 + 1] |= (pin << 24);
    }
    // group set/get
    public int get_odu_ubx_group(int index)
    {
        int v = m_db[index + 15 + 1] >> 20;
        // Broadcom reads four group bits, while other OS values read three because bit 23 belongs
        // to the bandwidth.
        if (m_os == OS.BROADCOM)
            return v & 0x0F;
        return v & 0x07;
    }
    public void set_odu_ubx_group(int index, int group)
    {
        // The mask width must match get_odu_ubx_group, so writing a group off Broadcom never
        // disturbs bit 23; group 13 is stored as 13 on Broadcom but as 5 elsewhere.
        int iMask = m_os == OS.BROADCOM ? 0x0F : 0x07;
        int u = index + 15 + 1;
        m_db[u] &= ~(iMask << 20);
        m_db[u] |= (group & iMask) << 20;
    }

    // bandwidth set/get
    public int get_odu_ubx_bandwidth(int index)
    {
        // Stored as bandwidth minus one: six bits at 14–19, plus bit 23 standing for 0x40 off
        // Broadcom, so the range is 1–64 on Broadcom and 1–128 elsewhere.
        int ret = 0;
        int v = m_db[index + 15 + 1];
        ret = v >> 14 & 0x3F;
        if ((v & (1 << 23)) != 0 && m_os != OS.BROADCOM)
            ret |= 0x40;
        return ret + 1;
    }
    public void set_odu_ubx_bandwidth(int index, int value)
    {
        // For example, 100 becomes 99 (0x63): 0x23 goes to bits 14–19 and the 0x40 part sets bit
        // 23, so the getter returns 100, while on Broadcom the 0x40 is dropped and it reads 36. A
        // value of 0 becomes -1 and reads back as the maximum.
        value--;
        int t = index + 15 + 1;
        int u = m_db[t] & ~(0x3F << 14);
        u |= (value & 0x3F) << 14;
        if (m_os != OS.BROADCOM)
        {
            if ((value & 0x40) != 0)
                u |= (1 << 23);
            else
                u &= ~(1 << 23);
        }
        m_db[t] = u;
    }

    public Decimal get_odu_ubx_freq(int index)
    {
        int min = 300;
        int divider = 8;

        // Bits 0–13 hold (frequency − 300) × 8, giving 0.125 steps from 300 to 2347.875; a raw 0
        // reads as 300.
        return (Decimal)((m_db[index + 15 + 1] & 0x00003FFF) / (Decimal)divider + min);
    }
    public void set_odu_ubx_freq(int index, Decimal value)
    {
        int t = index + 15 + 1;
        // Replaces only the 14 frequency bits through _set_odu_freq, keeping pin, group and
        // bandwidth.
        int u = _set_odu_freq(m_db[t], value);
        m_db[t] = u;
    }

    // uint32 align[UB_MAX], offset = 48, ..., 47 + UB_MAX
    // uint32
    public int get_odu_align(int index)
    {
        // Align entries sit at word 48 + index, right after the ubx words. Bits 21–31 hold an
        // 11-bit AGC gain, bit 20 the variable flag, 14–19 bandwidth minus one and 0–13 the
        // frequency.
        return m_db[index + 15 + 1 + 32];
    }
    public void set_odu_align(int index, int value)
    {
        m_db[index + 15 + 1 + 32] = value;
    }
    // value set/get
    public int get_odu_align_agc_value(int index)
    {
        // A raw 0 means no value and returns 0; otherwise the gain is offset by 1024 and scaled by
        // 512, so raw 1100 gives 76 × 512 = 38912.
        int v = m_db[index + 15 + 1 + 32] >> 21 & 0x7FF;
        if (v != 0)
            v = (v - 1024) * 512;
        return v;
    }
    public void set_odu_align_agc_value(int index, int value)
    {
        // Inverse of the getter, taken modulo 2048: 38912 / 512 = 76, 76 − 1024 = −948, and &
        // 0x7FF gives 1100. A nonzero value below 512 in magnitude stores raw 1024, which reads as
        // 0 but still counts as a nonzero gain for get_odu_align_agc_valid.
        if (value != 0)
            value = (value / 512) - 1024 & 0x7FF;
        int u = index + 15 + 1 + 32;
        // Clears bits 21–31 only, so the variable flag, bandwidth and frequency are kept.
        m_db[u] &= 0x001FFFFF;
        m_db[u] |= (value << 21);
    }
    // value raw set/get
    public int get_odu_align_agc_gain(int index)
    {
        return m_db[index + 15 + 1 + 32] >> 21 & 0x7FF;
    }
    public void set_odu_align_agc_gain(int index, int value)
    {
        // Raw write of the gain; the shift by 21 discards any bits of value above bit 10.
        int t = index + 15 + 1 + 32;
        m_db[t] &= 0x001FFFFF;
        m_db[t] |= (value << 21);
    }
    // variable set/get
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean get_odu_align_agc_valid(int index)
    {
        // Valid means a nonzero gain, together with either a raw frequency of 0 or the variable
        // flag set.
        int v = m_db[index + 15 + 1 + 32];
        int p = v >> 21 & 0x7FF;
        int m = v & 0x3FFF;
        int f = v >> 20 & 1;
        return (p != 0 && (m == 0 || f != 0));
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean get_odu_align_agc_variable(int index)
    {
        return ((int)(m_db[index + 15 + 1 + 32] >> 20 & 1)) != 0;
    }
    public void set_odu_align_agc_variable(int index, [MarshalAs(UnmanagedType.U1)] Boolean value)
    {
        if (value)
        {
            m_db[index + (15 + 1) + 32] |= (1 << (int)(20));
        }
        else
        {
            m_db[index + (15 + 1) + 32] &= ~(1 << (int)(20));
        }
    }
    // bandwidth set/get
    public int get_odu_align_bandwidth(int index)
    {
        // Six bits only, range 1–64; there is no seventh bit here because bit 20 is the variable
        // flag.
        return (m_db[index + 15 + 1 + 32] >> 14 & 0x3F) + 1;
    }
    public void set_odu_align_bandwidth(int index, int value)
    {
        value--;
        int u = index + ((15 + 1) + 32);
        m_db[u] &= ~0x000FC000;
        // Masking after the shift keeps value − 1 within bits 14–19, so 0 reads back as 64 and 65
        // reads back as 1.
        m_db[u] |= (value << 14) & 0x000FC000;
    }
    // freq set/get
    public Decimal get_odu_align_freq(int index)
    {
        int min = 300;
        int divider = 8;

        return (Decimal)((m_db[index + 15 + 1 + 32] & 0x00003FFF) / (Decimal)divider + min);
    }
    public void set_odu_align_freq(int index, Decimal value)
    {
        int u = index + 15 + 1 + 32;
        // Rewrites only the 14 frequency bits, keeping gain, flag and bandwidth.
        int t = _set_odu_freq(m_db[u], value);
        m_db[u] = t;
    }

    // uint32 odu_boot_transponders[], offset = 80, ...
    public int get_odu_freqx(int index)
    {
        // Transponder entries live at word 80 + index: bits 18–19 position, bit 17 horizontal
        // polarization, bit 16 high band, and bits 0–13 the frequency relative to the position's
        // LO.
        return m_db[index + 80];
    }
    public void set_odu_freqx(int index, POSITION pos, POLARIZATION pol, BAND band, Decimal freq)
    {
        int t = index + 80;
        // Clears the position bits first; POSITION.A has no case, so it stays encoded as 0.
        m_db[t] &= ~0x000C0000;
        switch (pos)
        {
            case POSITION.B: m_db[t] |= 0x00040000; break;
            case POSITION.C: m_db[t] |= 0x00080000; break;
            case POSITION.D: m_db[t] |= 0x000C0000; break;
        }
        if (pol == POLARIZATION.HORIZONTAL)
            m_db[t] |= 0x00020000;
        else
            m_db[t] &= ~0x00020000;
        if (band == BAND.HIGH)
            m_db[t] |= 0x00010000;
        else
            m_db[t] &= ~0x00010000;
        // Stores freq minus the LO that get_odu_inlo gives for this position and band. If that LO
        // reads 9750, 11000 is stored as 1250, i.e. (1250 − 300) × 8 = 7600, and a difference
        // below 300 leaves the field at 0.
        int u = _set_odu_freq(m_db[t], freq - ((Decimal)(this.get_odu_inlo(pos)[band])));
        m_db[t] = u;
    }
    // freqx raw set/get
    public void set_odu_freqx(int index, int value)
    {
        // Raw overwrite of the whole entry, including position, polarization and band bits.
        m_db[index + 80] = value;
    }
    public POSITION get_odu_freqx_pos(int index)
    {
        // The two position bits map 1, 2 and 3 to B, C and D, and 0 to A.
        switch (m_db[index + 80] >> 18 & 3)
        {
            case 1: return POSITION.B;
            case 2: return POSITION.C;
            case 3: return POSITION.D;
        }
        return POSITION.A;
    }
    public POLARIZATION get_odu_freqx_polarity(int index)
    {
        // Masks bit 17 in place without shifting it down, so the enum receives 0 or 2; the band
        // getter receives bit 16 as 0 or 1.
        return (POLARIZATION)(m_db[index + 80] >> 16 & 2);
    }
    public BAND get_odu_freqx_band(int index)
    {
        return (BAND)(m_db[index + 80] >> 16 & 1);
    }
    /// <summary>
    /// IndexerName sets the property name that other .NET languages see for this indexer, which is
    /// read-only.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("odu_freqx_transponder")]
    public Decimal this[int index]
    {
        get
        {
            int min = 300;
            int divider = 8;

            BAND tBand = this.get_odu_freqx_band(index);
            LO lo = this.get_odu_inlo(this.get_odu_freqx_pos(index));
            int u = index + 80;
            // Decodes the relative frequency and adds the LO currently stored for the entry's
            // position and band, so changing odu_inlo later shifts every transponder read through
            // here.
            return (m_db[u] & 0x00003FFF) / (Decimal)divider + min + (Decimal)lo[tBand];
        }
    }

    public UInt32 CRC32
    {
        // Checksum of the byte image from CSerialize.serialize; GC.KeepAlive keeps this object
        // reachable until the checksum has been computed.
        get { UInt32 r = Module1.crc32(CSerialize.serialize(m_db)); GC.KeepAlive(this); return r; }
    }

    public Byte[] serialize()
    {
        // Converts the current words to bytes with CSerialize; load accepts such a buffer back
        // only if it is exactly SIZE bytes.
        return CSerialize.serialize(m_db);
    }

    ////////////////////////////////////

    [return: MarshalAs(UnmanagedType.U1)]
    private Boolean _get_ub_on(int value, int ub)
    {
        // Bit test on a word value passed in, matching the indexed CSS helpers but without
        // touching m_db.
        return ((1 << ub) & value) != 0;
    }
    private int _set_ub_on(int value, int ub, [MarshalAs(UnmanagedType.U1)] Boolean on)
    {
        if (on)
            return (1 << ub) | value;
        return (~(1 << ub) & value);
    }

    ////////////////////////////////////

    private Decimal _get_odu_freq(int value)
    {
        int min = 300;
        int divider = 8;

        // Same decoding as the public frequency getters.
        return (Decimal)((value & 0x00003FFF) / (Decimal)divider + min);
    }
    private int _set_odu_freq(int value, Decimal freq)
    {
        int min = 300;
        int divider = 8;

        // Clears the 14 frequency bits first, so a frequency below 300 leaves them zero, which
        // decodes as 300.
        value &= ~(0x00003FFF);
        var minf = (Decimal)min;
        if (freq >= minf)
        {
            // Scales to 0.125 steps, and Decimal.ToUInt16 truncates the fraction: 1210.3 gives
            // 7282.4, which is stored as 7282 and read back as 1210.25. Results above 16383 wrap
            // through the mask, so 2400 gives 16800, stored as 416 and read back as 352.
            Decimal r = (freq - min) * divider;
            // Decimal.ToUInt16 throws when the scaled value exceeds 65535; the field keeps 14 bits.
            value |= (int)Decimal.ToUInt16(r) & 0x00003FFF;
        }
        return value;
    }
    private int _get_odu_bandwidth6Bits(int value)
    {
        // Six bits at 14–19, returned without the plus-one offset the public bandwidth getters
        // add.
        return (value >> 14 & 0x3f);
    }
    private int _set_odu_bandwidth6bits(int value, int bandwidth)
    {
        // Masked merge: XOR with value, mask to bits 14–19, then XOR back, so those bits take
        // bandwidth's low six bits and all other bits keep value. The bandwidth is stored as
        // given, without the minus-one offset the public setters apply.
        return ((bandwidth << 14) ^ value) & 0xfc000 ^ value;
    }
    /// <summary>
    /// The image itself; it is null until load succeeds, and every field accessor indexes into it
    /// directly.
    /// </summary>
    private int[] m_db;
    /// <summary>
    /// Set only by the constructor and load; it selects the Broadcom or default layout for ubx
    /// group and bandwidth.
    /// </summary>
    private OS m_os;
}

/// <summary>
/// Static helpers for int arrays; the image conversion in CDbLornerexInternal copies through Copy.
/// </summary>
public class IntBuffer
{ 

#region array manipulations

    /// <summary>
    /// Two nulls compare equal, and one null or different lengths compare unequal; otherwise every
    /// element is compared, with no early exit.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static Boolean Compare(int[] @ref, int[] arr)
    {
        Boolean b = true;
        if (@ref == null)
            return (arr == null) ? true : false;
        int count = @ref.Length;
        if (arr == null || count != arr.Length)
            return false;

        for (int i = 0; i < count; i++)
            b = (@ref[i] == arr[i]) ? b : false;

        return b;
    }

    /// <summary>
    /// Array.CopyTo writes src into dst starting at index and throws if dst is too short; the
    /// return value is the number of elements copied.
    /// </summary>
    public static int Copy(int[] src, int[] dst, int index)
    {
        src.CopyTo(dst, index);
        return src.Length;
    }

#endregion array manipulations

    private int[] m_data;

    public Int32 Length {get{return m_data.Length;}}
}

/*
 * Decodes a recorded message stream into display items and renders them as colored text lines.
 * LoggerList.addItem decodes one record at a time into an Item. It pairs each RX reply with the
 * filter of the TX before it, looks up user band frequencies in per-port tables loaded by
 * updateUBsFreq, and follows multi-frame memory transfers through checkMemFrame and
 * proccessMemTransfer. setGroup puts each TX/RX Item in a GROUP and raises the matching ItemStat
 * counter. fillTextBox later walks the list, hides items according to the ItemFilter settings, and
 * writes each Item's ToString line in the color from getColor. The static Item.ub_used mask is
 * shared by all items and is reset by LoggerList.clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Message counters, one per group; setGroup and addItem raise them and clear zeroes them.
/// </summary>
public struct ItemStat
{
    public int systemMsgCount;
    public int userMsgCount;
    public int en50494Count;
    public int en50607Count;
    public int skyMsgCount;
    public int dlnbCount;
    public int DiSEqCCount;
    public int soldeLinCount;
    public int unknownMsgCount;

    public void clear()
    {
        systemMsgCount = 0;
        userMsgCount = 0;
        en50494Count = 0;
        en50607Count = 0;
        skyMsgCount = 0;
        dlnbCount = 0;
        DiSEqCCount = 0;
        soldeLinCount = 0;
        unknownMsgCount = 0;
    }
}

/// <summary>
/// One decoded log record. typeCode selects the layout ToString uses (0 TX, 1 RX, 2 comment, 4/5
/// user band on/off); any other code prints only the timestamp.
/// </summary>
public class Item
{
    /// <summary>
    /// Message type (UB, RX, TX, etc).
    /// </summary>
    public ushort typeCode;

    /// <summary>
    /// UNKNOWN is 0, so an Item built with the parameterless constructor starts in UNKNOWN.
    /// </summary>
    public enum GROUP
    {
        UNKNOWN = 0,
        UB_STAT,
        EN50494,
        EN50607,
        SKY,
        DLNB,
        DISEQC,
        MULTICH,
        LORNEREX
    }

    public GROUP group;

    /// <summary>
    /// Userband index.
    /// </summary>
    public uint ub;

    /// <summary>
    /// Mask of uptiden Userbands.
    /// </summary>
    public static uint ub_used = 0;

    /// <summary>
    /// Mask of uptiden Userbands.
    /// </summary>
    public uint mask;

    /// <summary>
    /// Userband frequency value.
    /// </summary>
    public decimal ubFreq;

    /// <summary>
    /// Used for formatting text.
    /// </summary>
    public bool extraLine;

    /// <summary>
    /// User readable time of event.
    /// </summary>
    public string timestamp;

    /// <summary>
    /// Transmissions details.
    /// </summary>
    public bool tuneParams;

    /// <summary>
    /// Memory details.
    /// </summary>
    public string memInfo;

    /// <summary>
    /// Message length in bytes.
    /// </summary>
    public int msgLen;
    /// <summary>
    /// Raw message body.
    /// </summary>
    public byte[] msgBody;
    /// <summary>
    /// Reference to recignized command.
    /// </summary>
    public CFilter frame;
    /// <summary>
    /// Return code from RX Filter callback.
    /// </summary>
    public int frameError;

    /// <summary>
    /// TX records with raw code 6 get 1 here, and an RX record takes the port of the TX before it.
    /// </summary>
    public byte port;

    public Item(byte code)
    {
        typeCode = code;
        ub = 0;
        mask = 0;
        tuneParams = false;
        msgLen = 0;
        frameError = 0;

        // Only user band on/off events get a group here; TX and RX items get theirs later from
        // setGroup, once their frame is known.
        if (code == 4 || code == 5)
            group = GROUP.UB_STAT;
        else
            group = GROUP.UNKNOWN;
    }

    public Item()
    {
        // 255 matches no case in ToString, getColor or fillTextBox, so such an item prints only
        // its timestamp, in black, and is never filtered out.
        typeCode = 255;
        ub = 0;
        mask = 0;
        tuneParams = false;
        msgLen = 0;
        frameError = 0;
    }

    /// <summary>
    /// Flag bits are tested in order and the first match wins. Example: a frame with both 0x100 and
    /// 0x1000 counts as LORNEREX, not EN50494. When a frame matches no bit, the group is left as
    /// set by the constructor and no counter changes.
    /// </summary>
    public void setGroup(ref ItemStat st)
    {
        CFilter f = frame;
        // An unrecognised frame is counted as unknown and keeps its constructor group. This covers
        // a TX with no filter match and an RX with no recognised TX before it.
        if (f == null)
            st.unknownMsgCount++;
        else
        {
            if ((f.Flag & 0x71400) != 0)
            {
                // LORNEREX is counted in userMsgCount and visible() shows it under ft.userMsg;
                // MULTICH pairs the same way with soldeLinCount and ft.soldeLin.
                group = GROUP.LORNEREX;
                st.userMsgCount++;
            }
            else if ((frame.Flag & 0x100) != 0)
            {
                group = GROUP.EN50494;
                st.en50494Count++;
            }
            else if ((frame.Flag & 0x200) != 0)
            {
                group = GROUP.EN50607;
                st.en50607Count++;
            }
            else if ((frame.Flag & 0x8800) != 0)
            {
                group = GROUP.SKY;
                st.skyMsgCount++;
            }
            else if ((frame.Flag & 0x20) != 0)
            {
                group = GROUP.DLNB;
                st.dlnbCount++;
            }
            else if ((frame.Flag & 0x100000) != 0)
            {
                group = GROUP.DISEQC;
                st.DiSEqCCount++;
            }
            else if ((frame.Flag & 0x2000) != 0)
            {
                group = GROUP.MULTICH;
                st.soldeLinCount++;
            }
        }
    }

    public bool visible(ref ItemFilter ft)
    {
        switch (group)
        {
            case GROUP.UNKNOWN:
                return ft.unknownMsg;

            case GROUP.UB_STAT:
                return ft.systemMsg;

            case GROUP.EN50494:
                return ft.en50494;

            case GROUP.EN50607:
                return ft.en50607;

            case GROUP.SKY:
                return ft.skyMsg;

            case GROUP.DLNB:
                return ft.dlnb;

            case GROUP.DISEQC:
                return ft.DiSEqC;

            case GROUP.MULTICH:
                return ft.soldeLin;

            case GROUP.LORNEREX:
                return ft.userMsg;

            // Reached only for values outside the enum, which are then always hidden.
            default:
                return false;
        }
    }

    public override string ToString()
    {
        StringBuilder str = new StringBuilder(256);
        string code;
        int spaces;
        CFilter cmd;

        // The column targets below (66, 78, 100) count from the start of the line, so they include
        // the width of the timestamp.
        str.Append(timestamp);

        switch (typeCode)
        {
            case 0:
                //TX
                str.Append(String.Format("TX{1}({0:d2}): ", msgLen, port));
                str.Append(Module1.hexBytes(msgBody, 16));

                // Pads with spaces so that "=> " starts at column 66. Example: a 50-character line
                // gets 16 spaces. If the hex dump already runs past column 66, nothing is added
                // and the later columns shift right.
                if (str.Length < 66)
                {
                    spaces = 66 - str.Length;
                    str.Append(' ', spaces);
                }

                str.Append("=> ");
                cmd = frame;
                if (cmd != null)
                {
                    str.Append(cmd.GetGroupName());

                    if (str.Length < 78)
                    {
                        spaces = 78 - str.Length;
                        str.Append(' ', spaces);
                    }

                    str.Append(frame.GetShortName());

                    if (str.Length < 100)
                    {
                        spaces = 100 - str.Length;
                        str.Append(' ', spaces);
                    }

                    // tuneParams was set by checkUBFreq. Tuning frames show their decoded tuning
                    // text for the user band frequency; other frames show plain properties plus
                    // any memory summary.
                    if (tuneParams)
                    {
                        code = frame.getTuneProps(ubFreq);
                        if (code != null)
                        {
                            str.Append(code);
                        }
                        else
                        {
                            str.Append(frame.PropsString());
                        }
                    }
                    else
                    {
                        str.Append(frame.PropsString());
                        // proccessMemTransfer fills memInfo only on the TX item that opened a
                        // memory transfer; on other items it stays null.
                        code = memInfo;
                        if (code != null)
                            str.Append(code);
                    }
                }
                else
                {
                    str.Append("Unknown Command");
                }
                break;

            case 1:
                //RX
                str.Append(String.Format("RX{1}({0:d2}): ", msgLen, port));
                str.Append(Module1.hexBytes(msgBody, 16));

                if (str.Length < 66)
                {
                    spaces = 66 - str.Length;
                    str.Append(' ', spaces);
                }

                str.Append("=> ");
                cmd = frame;
                if (cmd != null)
                {
                    str.Append(cmd.GetGroupName());

                    if (str.Length < 78)
                    {
                        spaces = 78 - str.Length;
                        str.Append(' ', spaces);
                    }

                    str.Append(frame.GetShortName());

                    if (str.Length < 100)
                    {
                        spaces = 100 - str.Length;
                        str.Append(' ', spaces);
                    }

                    str.Append(": ");
                    // A non-zero frameError is the value onAnswer returned in addItem.
                    if (frameError == 0)
                    {
                        code = getResponse(frame);
                        if (code != null)
                            str.Append(code);
                    }
                    else
                        str.Append("Error !");
                }
                else
                {
                    // Without a frame, getResponse can still recognise a few raw one- or two-byte
                    // replies. If it returns null, nothing follows "=> ".
                    code = getResponse(cmd);
                    if (code != null)
                        str.Append(code);
                }
                break;

            case 2:
                //CM
                str.Append(String.Format("CM({0:d2}):   ", msgLen));
                str.Append(Module1.commentText(msgBody));
                break;

            case 4:
            case 5:
                //UB On/Off
                if (typeCode == 4)
                    str.Append(String.Format("INFO:    UB{0,-2} {1,4} MHz  ON  ", ub, decimal.ToUInt32(ubFreq)));
                else
                    str.Append(String.Format("INFO:    UB{0,-2} {1,4} MHz  OFF ", ub, decimal.ToUInt32(ubFreq)));

                if (str.Length < 66)
                {
                    spaces = 66 - str.Length;
                    str.Append(' ', spaces);
                }

                str.Append("=> ");
                // Shows the mask snapshot stored with this event, not the current shared mask.
                str.Append(ubMaskToString());
                break;
        }

        str.AppendLine();

        GC.KeepAlive(this);

        return str.ToString();
    }

    /// <summary>
    /// Draws all 32 bits of mask, bit 0 first, as a filled or empty square. Each square is followed
    /// by a narrow no-break space, with one extra after every eighth bit, so the bits appear in
    /// four groups of eight.
    /// </summary>
    public string ubMaskToString()
    {
        int i;
        List<char> buf = new List<char>(32 * 4);

        i = 0;
        do 
        {
            if (((1 << i) & mask) != 0)
                buf.Add('■');
            else
                buf.Add('□');
            buf.Add('\u202f');

            // (i + 1) % 8 is zero at i = 7, 15, 23 and 31, which gives 32 squares plus 36 spaces,
            // 68 characters in total.
            if (i > 0 && ((i + 1) % 8) == 0)
                buf.Add('\u202f');

            i++;
        } while (i < 8 * 4);

        return new string(buf.ToArray());
    }

    /// <summary>
    /// Uses the filter's own response text first. Only when there is none does it match the raw
    /// reply bytes, and it returns null if neither gives any text.
    /// </summary>
    public string getResponse(CFilter cmd)
    {
        byte[] buf;
        string string1 = null;
        if (cmd != null)
            string1 = cmd.ResponseString();

        if (string1 != null)
            return string1;

        buf = msgBody;
        switch (buf.Length)
        {
            case 1:
                switch (buf[0])
                {
                    case 0xAE:
                        return "Acknowledge";
                    case 0xAF:
                        return "NACK";
                }
                break;
            case 2:
                if (buf[0] == 0x74 && buf[1] == 1)
                    return "OK";
                break;
        }

        return string1;
    }

    public Color getColor()
    {
        switch (typeCode)
        {
            case 0:
                CFilter cmd = frame;
                // TX frames whose filter reports requestResponse are dark blue; other TX frames
                // are blue.
                if (cmd != null && cmd.requestResponse())
                    return Color.DarkBlue;
                return Color.Blue;
            case 1:
                return Color.Brown;
            case 4:
            case 5:
                return Color.Green;
        }

        return Color.Black;
    }

    /// <summary>
    /// checkMemFrame marks memory read/write/confirm frames as shrinked. proccessMemTransfer clears
    /// the mark after a failed or unconfirmed write, so those frames stay visible.
    /// </summary>
    public bool shrinked()
    {
        CFilter frame = this.frame;
        if (frame != null)
            return frame.shrinked;
        else
            return false;
    }
} //Class Item

public partial class LoggerList : List<Item>
{
    /// <summary>
    /// User band frequency tables for one port. There is one table per type index 0 to 3, each
    /// indexed by zero-based user band.
    /// </summary>
    public class UBsFreq
    {
        public byte port;
        public decimal[] m_ubFreqs494;
        public decimal[] m_ubFreqs607;
        public decimal[] m_ubFreqsStatic;
        public decimal[] m_ubFreqsSkyQ;

        public UBsFreq(byte p)
        {
            port = p;
            m_ubFreqs494 = new decimal[32];
            m_ubFreqs607 = new decimal[32];
            m_ubFreqsStatic = new decimal[32];
            m_ubFreqsSkyQ = new decimal[32];
        }

        public decimal getUB(uint type, byte ub)
        {
            switch (type)
            {
                case 0: return m_ubFreqs494[ub];
                case 1: return m_ubFreqs607[ub];
                case 2: return m_ubFreqsStatic[ub];
                case 3: return m_ubFreqsSkyQ[ub];
                // Any other type searches the four tables in order and returns the first frequency
                // above 10; addItem uses type 9 for on/off events. Example: 0 in the first table
                // and 1210 in the second gives 1210. If no table holds a value above 10, the
                // result is 0.
                default:
                    decimal defFreq = 10;
                    if (m_ubFreqs494[ub] > defFreq)
                        return m_ubFreqs494[ub];
                    if (m_ubFreqs607[ub] > defFreq)
                        return m_ubFreqs607[ub];
                    if (m_ubFreqsStatic[ub] > defFreq)
                        return m_ubFreqsStatic[ub];
                    if (m_ubFreqsSkyQ[ub] > defFreq)
                        return m_ubFreqsSkyQ[ub];
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Replaces the arrays with the ones from the database, so their length is whatever
        /// getUserbandsFreqs returns.
        /// </summary>
        public void updateUBsFreq(CDBLornerex dbi)
        {
            m_ubFreqs494 = dbi.getUserbandsFreqs(0, port);
            m_ubFreqs607 = dbi.getUserbandsFreqs(1, port);
            m_ubFreqsStatic = dbi.getUserbandsFreqs(2, port);
            m_ubFreqsSkyQ = dbi.getUserbandsFreqs(3, port);
        }
    } //UBsFreq

    public ItemStat stat;
    /// <summary>
    /// Running time in ms of the last added item; 0 means no item has been added since clear.
    /// </summary>
    public uint m_timestamp;
    public Byte[] m_db;

    public UBsFreq m_UBsFreqP0;
    public UBsFreq m_UBsFreqP1;

    /// <summary>
    /// Filter of the last TX, used by the next RX so the reply is decoded against its request. It
    /// is null after an RX or after an unrecognised TX.
    /// </summary>
    CFilter m_prevItem;
    byte m_prevPort;

    Item m_openItem;
    /// <summary>
    /// Transfer state: 0 none, 1 opened, 2 reading, 3 writing, 4 write confirmed. m_openItem is the
    /// TX item that opened the transfer and receives the summary.
    /// </summary>
    int m_memTransferState;
    List<byte> m_wrData;

    public LoggerList()
    {
        m_UBsFreqP0 = new UBsFreq(0);
        m_UBsFreqP1 = new UBsFreq(1);
    }

    /// <summary>
    /// Decodes the record at data[pos] and appends it. It returns the number of bytes used, so the
    /// caller can step to the next record.
    /// </summary>
    public int addItem(byte[] data, int pos)
    {
        Item itm;
        int blen;
        byte tcode;
        uint ub, uf;
        CFilter f;

        // In the header byte, the top 3 bits are the type code and the low 5 bits are the payload
        // length minus one; the next byte is the time since the previous record. Example: 0x23
        // gives type 1 (RX), 4 payload bytes and a step of 6 (2 header bytes plus 4).
        byte i = data[pos];
        ub = (uint)i & 0x1f;
        uint step = ub + 3;
        blen = (int)ub + 1;

        tcode = (byte)((uint)i >> 5);
        uf = data[pos + 1];

        itm = new Item(tcode);

        // The first record after clear is placed at 1 ms and its delta is ignored. Later records
        // add their delta of 0 to 255 ms.
        if (m_timestamp == 0)
            m_timestamp = 1; //1ms - first item
        else
            m_timestamp += uf;

        // A gap above 15 ms makes fillTextBox insert a blank line before the item.
        if (uf > 15)
            itm.extraLine = true;

        itm.timestamp = Module1.printTime(m_timestamp);

        pos += 2;

        if (tcode == 0 || tcode == 6)
        {
            //Tx
            itm.msgLen = blen;
            byte[] msg = new byte[blen];
            itm.msgBody = msg;
            Array.Copy(data, pos, msg, 0, blen);
            // Code 6 is a TX on port 1. It is rewritten to 0 so display, color and filtering treat
            // it like any TX.
            if (tcode == 6)
            {
                itm.port = 1;
                itm.typeCode = 0;
            }
            m_prevPort = itm.port;
            f = CProbeFilter.find(itm.msgBody, false);
            itm.frame = f;
            if (f != null)
            {
                checkUBFreq(f, itm);
                checkMemFrame(itm, true);
            }
            // Stored even when null, so an RX after an unrecognised TX gets no frame.
            m_prevItem = itm.frame;
            itm.setGroup(ref stat);
        }

        if (tcode == 1)
        {
            //Rx
            itm.msgLen = blen;
            byte[] msg = new byte[blen];
            itm.msgBody = msg;
            Array.Copy(data, pos, msg, 0, blen);
            // The reply takes the port of the TX before it. The port is then reset, so a second RX
            // in a row reports port 0.
            itm.port = m_prevPort;
            m_prevPort = 0;
            f = m_prevItem;
            if (f != null)
            {
                // The RX item shares the TX item's filter object. Memory tracking sees the reply
                // only when onAnswer reports no error.
                itm.frame = f;
                int err = m_prevItem.onAnswer(itm.msgBody);
                itm.frameError = err;
                if (err == 0)
                    checkMemFrame(itm, false);
            }
            m_prevItem = null;
            itm.setGroup(ref stat);
        }
        else if (tcode == 2)
        {
            // Comments keep only their bytes. They get no group or counter, and fillTextBox always
            // shows them.
            itm.msgLen = blen;
            byte[] msg = new byte[blen];
            itm.msgBody = msg;
            Array.Copy(data, pos, msg, 0, blen);
        }
        else if (tcode == 4)
        {
            //TIME UB ON
            uint ubIdx = (uint)(data[pos] & 0x1f);
            // ubIdx is the low 5 bits of the first payload byte, 0 to 31, so the shift always fits
            // the 32-bit mask.
            uint ubMask = (uint)(1 << (int)ubIdx);

            itm.ub = ubIdx;
            // Always looked up on port 0, with type 9, so the first table holding a frequency
            // above 10 is used.
            decimal freq = getUB(9, (byte)ubIdx, 0);
            itm.ubFreq = freq;
            // Made 1-based for display after the zero-based lookup.
            itm.ub++;
            Item.ub_used |= ubMask;
            // The item keeps a copy of the shared mask as it is after this event, so each line
            // shows the bands active at that point.
            itm.mask = Item.ub_used;
            stat.systemMsgCount++;
        }
        else if (tcode == 5)
        {
            //TIME UB OFF
            uint ubIdx = (uint)(data[pos] & 0x1f);
            uint ubMask = (uint)(1 << (int)ubIdx);

            itm.ub = ubIdx;
            decimal freq = getUB(9, (byte)ubIdx, 0);
            itm.ubFreq = freq;
            itm.ub++;
            Item.ub_used &= ~ubMask;
            itm.mask = Item.ub_used;
            stat.systemMsgCount++;
        }

        // Record types 3 and 7 match none of the branches and are stored with only their
        // timestamp.
        Add(itm);

        GC.KeepAlive(this);
        return (int)step;
    }

    /// <summary>
    /// Resets TX/RX pairing, the open transfer item, the running time, the counters, the shared
    /// user band mask and the list.
    /// </summary>
    public void clear()
    {
        m_prevItem = null;
        m_openItem = null;
        m_wrData = new List<byte>();

        m_timestamp = 0;

        stat.clear();

        Item.ub_used = 0;

        Clear();
    }

    /// <summary>
    /// Rebuilds the box from scratch for the given filter, so the filter's effect shows only after
    /// another call.
    /// </summary>
    public void fillTextBox(ItemFilter itemFilter, RichTextBox richTextBox)
    {
        int len;
        string text;
        Color color;
        richTextBox.Clear();
        foreach (Item item in this)
        {
            // The blank line for a long gap is written before the filter check, so it appears even
            // when the item itself is hidden.
            if (item.extraLine)
                richTextBox.AppendText("\n");

            switch (item.typeCode)
            {
                case 0:
                case 1:
                    // A TX or RX line is hidden when memory shrinking is on and its frame is
                    // marked shrinked, or when its group is switched off in the filter.
                    if ((itemFilter.shrinkMemory && item.shrinked()) || (!item.visible(ref itemFilter)))
                        continue;
                    break;

                case 4:
                case 5:
                    if (!itemFilter.systemMsg)
                        continue;
                    break;

                // Comments and any other codes are always shown.
                default:
                    break;
            }

            text = item.ToString();
            // Selecting an empty range at the end and setting SelectionColor before assigning
            // SelectedText inserts the line in that color without recoloring earlier text.
            len = richTextBox.TextLength;
            richTextBox.Select(len, 0);
            color = item.getColor();
            richTextBox.SelectionColor = color;
            richTextBox.SelectedText = text;
        }
    }

    /// <summary>
    /// Expects item.frame to be non-null, as addItem ensures. A transfer runs as an open frame,
    /// then read or write frames, then for writes a confirm whose reply ends it; any other frame
    /// closes an open transfer.
    /// </summary>
    public void checkMemFrame(Item item, bool tx)
    {
        CFilter itm, fr;
        fr = item.frame;
        itm = fr;
        // Read/write and confirm frames are marked shrinked so fillTextBox can hide them when
        // memory shrinking is on.
        bool tmp = fr.isMemoryRW() || item.frame.isMemoryConfirm()
            ? true : false;
        itm.shrinked = tmp;

        if (itm.isMemoryOpen())
        {
            // The reply to an open frame changes nothing; only the TX starts a transfer.
            if (!tx)
                return;

            // A transfer that never finished is summarized before the new one replaces it.
            if (m_openItem != null)
                proccessMemTransfer();

            m_openItem = item;
            m_memTransferState = 1;
        }
        else if ((m_memTransferState > 0) && itm.isMemoryRW())
        {
            // Replies also set the read or write state, but only the TX links the frame, so each
            // filter is chained once.
            if (itm.isMemoryWrite())
                m_memTransferState = 3;
            else
                m_memTransferState = 2;

            if (tx)
            {
                Item item1 = m_openItem;
                // Chains this filter after the opening frame; proccessMemTransfer and the sector
                // checks work on that chain.
                if (item1 != null)
                    item1.frame.link(itm);
            }
        }
        else if ((m_memTransferState == 3) && itm.isMemoryConfirm())
        {
            if (tx)
            {
                Item item1 = m_openItem;
                if (item1 != null)
                    item1.frame.link(itm);
            }
            else
            {
                // Only the reply to the confirm completes a write, moving to state 4 and
                // summarizing at once.
                m_memTransferState = 4;
                proccessMemTransfer();
            }
        }
        else if (m_openItem != null)
            proccessMemTransfer();
    }

    /// <summary>
    /// Writes a size summary into the opening TX item's memInfo, then clears the transfer state
    /// even when no item is open. State 1 (opened but no data frames) leaves memInfo unset.
    /// </summary>
    public void proccessMemTransfer()
    {
        Item open = m_openItem;

        if (open != null)
        {
            CFilter itm;
            CSectorInfo info = new CSectorInfo();
            uint dSize;
            String info1;

            // After a read, success shows framesDataSize plus the uncompressed size when that is
            // non-zero; failure drops the OK. Example: 512 frame bytes expanding to 2048 give ",
            // (512=>2048 bytes) OK".
            if (m_memTransferState == 2)
            {
                if (info.checkReadFramesData(open.frame))
                {
                    dSize = info.uncomprDataSize;
                    if (dSize > 0)
                    {
                        info1 = String.Format(", ({0}=>{1} bytes) OK",
                            info.framesDataSize, dSize);
                        open.memInfo = info1;
                    }
                    else
                    {
                        info1 = String.Format(", ({0} bytes) OK", info.framesDataSize);
                        open.memInfo = info1;
                    }
                }
                else
                {
                    info1 = String.Format(", ({0} bytes)", info.framesDataSize);
                    open.memInfo = info1;
                }
            }

            // States 3 and 4 use the write check and report confirmDataSize on success.
            if (m_memTransferState > 2)
            {
                bool wrOk = info.checkWrFramesData(open.frame);
                if (wrOk)
                {
                    info1 = String.Format(", ({0}=>{1} bytes) OK",
                        info.framesDataSize, info.confirmDataSize);
                    open.memInfo = info1;
                }
                else
                {
                    info1 = String.Format(", ({0} bytes)", info.framesDataSize);
                    open.memInfo = info1;
                }

                // After a failed check, or a write whose confirm reply never came, every frame
                // chained after the opening one is un-shrinked so fillTextBox keeps them visible.
                if (!wrOk || m_memTransferState < 4)
                {
                    itm = open.frame.Next;
                    if (itm != null)
                    {
                        do
                        {
                            itm.shrinked = false;
                            itm = itm.Next;
                        } while (itm != null);
                    }
                }
            }
        }

        this.m_memTransferState = 0;
        this.m_openItem = null;
    }

    /// <summary>
    /// A tuning frame is shown with the frequency its user band has in the database, taken from
    /// the table of its standard (EN50494, EN50607, SkyQ) for the port the frame went to.
    /// </summary>
    public void checkUBFreq(CFilter f, Item itm)
    {
        // CUbFilterI and CUbFilterII bands are used as table indexes directly, while the SatCR
        // band is reduced by one first. An all-bands SatCR frame gets no lookup, so ubFreq stays
        // at its default 0.
        if (f is CUbFilterI)
            itm.ubFreq = getUB(0, (byte)((CUbFilterI)f).UB, itm.port);
        else if (f is CUbFilterII)
            itm.ubFreq = getUB(1, (byte)((CUbFilterII)f).UB, itm.port);
        else if (f is CSatCRFrame && ((CSatCRFrame)f).UB != CSatCRFrame.USER_BAND.UB_ALL)
            itm.ubFreq = getUB(3, (byte)(((CSatCRFrame)f).UB - 1), itm.port);

        // Frames without tuning properties (queries, memory transfers) keep their plain
        // properties and memory summary.
        itm.tuneParams = (f.getTuneProps(itm.ubFreq) != null);
    }

    /// <summary>
    /// Port 1 reads the second port's tables; any other value uses port 0.
    /// </summary>
    public decimal getUB(uint type, byte ub, byte port)
    {
        if (port == 1)
            return m_UBsFreqP1.getUB(type, ub);
        else
            return m_UBsFreqP0.getUB(type, ub);
    }

    /// <summary>
    /// Items already added keep the frequency they were given in addItem; only later records see
    /// the reloaded tables.
    /// </summary>
    public void updateUBsFreq(CDBLornerex dbi)
    {
        m_UBsFreqP0.updateUBsFreq(dbi);
        m_UBsFreqP1.updateUBsFreq(dbi);
    }
} //Class LoggerList

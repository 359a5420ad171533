using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Module-level functions of the program: mode flags, message boxes, temporary files, version and
/// checksum helpers, the LZ codec of the sector reads and writes, the lines of the .txt export and
/// small UI helpers. The host calls (Bluetooth, MQTT, bootloader, USB notifications) are the other
/// parts of this class, in stubs/.
/// </summary>
public static partial class Module1
{
    // Set by CVersion.checkFullVersion (registry "dec") and by the View menu; STATIC_ONLY is a
    // build option of the program and stays off.
    public static bool ADVANCED_MODE;
    public static bool FULL_VERSION;
    public static bool STATIC_ONLY;

    public static void Sleep(uint ms)
    {
        Thread.Sleep((int)Math.Min(ms, (uint)int.MaxValue));
    }

    //////////////////////////////////////////////////////////////////////////
    // message boxes

    /// <summary>
    /// When set, every box is answered by this function instead of being shown (a box nobody can
    /// close would stop an unattended run); it gets the text and the buttons of the box.
    /// </summary>
    public static Func<string, MessageBoxButtons, DialogResult> MessageHook;

    private static DialogResult box(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        Func<string, MessageBoxButtons, DialogResult> hook = MessageHook;
        if (hook != null)
            return hook(text, buttons);
        if (owner != null)
            return MessageBox.Show(owner, text, caption, buttons, icon);
        return MessageBox.Show(text, caption, buttons, icon);
    }

    private static bool ask(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        DialogResult r = box(owner, text, (icon == MessageBoxIcon.Warning) ? "Warning" : "Question", buttons, icon);
        return r == DialogResult.Yes || r == DialogResult.OK;
    }

    public static bool askYesNo(IWin32Window owner, string text)
    {
        return ask(owner, text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public static bool showYesNo(IWin32Window owner, string text)
    {
        return askYesNo(owner, text);
    }

    public static bool askOkCancel(IWin32Window owner, string text)
    {
        return ask(owner, text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
    }

    public static bool confirmWarning(IWin32Window owner, string text)
    {
        return ask(owner, text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
    }

    public static void showError(string text)
    {
        box(null, text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    // Called from the worker thread; the box has no owner window.
    public static void ShowError(string text)
    {
        showError(text);
    }

    public static void showWarning(string text)
    {
        box(null, text, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static void showMessage(string text)
    {
        box(null, text, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    //////////////////////////////////////////////////////////////////////////
    // files

    /// <summary>
    /// Creates an empty temporary file and returns its path, or null when none can be created.
    /// </summary>
    public static string createTempFileName()
    {
        try
        {
            return Path.GetTempFileName();
        }
        catch (IOException)
        {
            return null;
        }
    }

    /// <summary>
    /// The path of the file dropped (the first one when several are), or null when the drop holds
    /// no file.
    /// </summary>
    public static string getDroppedFile(DragEventArgs e)
    {
        if (e == null || e.Data == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
            return null;
        string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
        if (files == null || files.Length == 0)
            return null;
        return files[0];
    }

    public static string translate(DragEventArgs e)
    {
        return getDroppedFile(e);
    }

    //////////////////////////////////////////////////////////////////////////
    // product

    /// <summary>
    /// Licence check: catalogue entry index is offered only when bit index of the product mask
    /// (registry "mask") is set.
    /// </summary>
    public static bool isActiveProduct(uint mask, int index)
    {
        if (index < 0 || index >= 32)
            return false;
        return ((mask >> index) & 1u) != 0;
    }

    /// <summary>
    /// True when the catalogue gives item the hardware id hwId (the top byte of its configuration
    /// version).
    /// </summary>
    public static bool IsDefaultDeviceForHardware(ushort item, byte hwId)
    {
        CDevice[] devices = CVersion.Instance().Devices;
        for (int i = 0; i < devices.Length; i++)
        {
            if (devices[i].Item == item && (byte)(devices[i].RuntimeCfg >> 24) == hwId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Chip family from the versions. The configuration version carries it: its top byte is the
    /// hardware id, whose low nibble is the OS value (1 MaxLinear, 2 MxL-Lornerex, 4 Entropic,
    /// 8 Broadcom). Firmware numbers overlap between families; they only matter for old Entropic
    /// firmware (11 to 13), which reports the configuration version byte-swapped (see
    /// CDevEntropic.RuntimeCfg). Anything else is UNKNOWN.
    /// </summary>
    public static OS getOsFromVersions(uint fw, uint db)
    {
        uint hw = db >> 24;
        if (fw > 10 && fw <= 13 && (db & 0xFF) == 0x14 && hw != 0x14)
            hw = db & 0xFF;
        switch (hw & 0x0F)
        {
            case 1: return OS.MAXLINEAR;
            case 2: return OS.MXLLORNEREX;
            case 4: return OS.ENTROPIC;
            case 8: return OS.BROADCOM;
        }
        return OS.UNKNOWN;
    }

    //////////////////////////////////////////////////////////////////////////
    // checksum

    private static uint[] m_crcTable;

    /// <summary>
    /// Standard CRC-32 (polynomial 0xEDB88320 reflected, initial and final 0xFFFFFFFF); "123456789"
    /// gives 0xCBF43926. A null array counts as empty.
    /// </summary>
    public static uint crc32(byte[] data)
    {
        if (m_crcTable == null)
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = ((c & 1) != 0) ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            m_crcTable = table;
        }

        uint crc = 0xFFFFFFFFu;
        if (data != null)
        {
            for (int i = 0; i < data.Length; i++)
                crc = m_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
        }
        return crc ^ 0xFFFFFFFFu;
    }

    //////////////////////////////////////////////////////////////////////////
    // LZ codec of the flash sectors
    //
    // Token stream (what a sector write sends, e.g. FrameGenPanel's clear stream 00 FF 00 9F 7F 01):
    //   M  (number, see below)
    //   M > 0: D (number), copy M bytes starting D bytes back in the output (they may overlap)
    //   M = 0: a literal run: its first byte, then K (number), then K more bytes
    // A number is big-endian, 7 bits per byte, high bit set on every byte but the last
    // (9F 7F = 4095). A read reply puts a 4-byte header in front: payload length (big-endian),
    // then the unpacked length (big-endian).

    private const int LZ_SECTOR = 4096;
    private const int LZ_MIN_MATCH = 4;

    private static void putNumber(List<byte> buf, int v)
    {
        int shift = 0;
        while ((v >> shift) >= 0x80)
            shift += 7;
        for (; shift > 0; shift -= 7)
            buf.Add((byte)(0x80 | ((v >> shift) & 0x7F)));
        buf.Add((byte)(v & 0x7F));
    }

    private static bool getNumber(byte[] buf, ref int i, int end, out int v)
    {
        v = 0;
        while (i < end)
        {
            byte b = buf[i++];
            if (v > 0xFFFFFF)
                return false;
            v = (v << 7) | (b & 0x7F);
            if ((b & 0x80) == 0)
                return true;
        }
        return false;
    }

    private static void putLiterals(List<byte> buf, byte[] data, int begin, int end)
    {
        buf.Add(0);
        buf.Add(data[begin]);
        putNumber(buf, end - begin - 1);
        for (int i = begin + 1; i < end; i++)
            buf.Add(data[i]);
    }

    /// <summary>
    /// Packs at most one sector (4096 bytes) into the token stream of a sector write. Returns null
    /// for no data, more than a sector, or data that does not pack into a sector's write.
    /// </summary>
    public static byte[] CompressLZ(byte[] data)
    {
        if (data == null || data.Length == 0 || data.Length > LZ_SECTOR)
            return null;

        List<byte> buf = new List<byte>();
        int n = data.Length;
        int pos = 0;
        int literal = -1;
        while (pos < n)
        {
            int bestLen = 0, bestDist = 0;
            for (int d = 1; d <= pos && bestLen < n - pos; d++)
            {
                int len = 0;
                while (pos + len < n && data[pos - d + len] == data[pos + len])
                    len++;
                if (len > bestLen)
                {
                    bestLen = len;
                    bestDist = d;
                }
            }

            if (bestLen >= LZ_MIN_MATCH)
            {
                if (literal >= 0)
                    putLiterals(buf, data, literal, pos);
                literal = -1;
                putNumber(buf, bestLen);
                putNumber(buf, bestDist);
                pos += bestLen;
            }
            else
            {
                if (literal < 0)
                    literal = pos;
                pos++;
            }
        }
        if (literal >= 0)
            putLiterals(buf, data, literal, n);

        if (buf.Count > LZ_SECTOR)
            return null;
        return buf.ToArray();
    }

    /// <summary>
    /// Unpacks a read reply (4-byte header, then the token stream) into dest. True only when the
    /// whole payload is there, every token is sound and dest is filled exactly; on false, dest holds
    /// what was unpacked before the stop.
    /// </summary>
    public static bool DecompressLZ(byte[] packed, byte[] dest)
    {
        if (packed == null || dest == null || packed.Length < 4)
            return false;

        int end = 4 + ((packed[0] << 8) | packed[1]);
        if (end > packed.Length)
            return false;

        int i = 4, o = 0;
        while (i < end)
        {
            int m;
            if (!getNumber(packed, ref i, end, out m))
                return false;
            if (m == 0)
            {
                int k;
                if (i >= end || o >= dest.Length)
                    return false;
                dest[o++] = packed[i++];
                if (!getNumber(packed, ref i, end, out k) || k > end - i || k > dest.Length - o)
                    return false;
                Array.Copy(packed, i, dest, o, k);
                i += k;
                o += k;
            }
            else
            {
                int d;
                if (!getNumber(packed, ref i, end, out d) || d == 0 || d > o || m > dest.Length - o)
                    return false;
                for (int j = 0; j < m; j++, o++)
                    dest[o] = dest[o - d];
            }
        }
        return o == dest.Length;
    }

    //////////////////////////////////////////////////////////////////////////
    // progress

    /// <summary>
    /// Narrows atom to the i-th of n equal slices, so its percentages fill that slice only.
    /// </summary>
    public static CProgress.CAtom SubProgress(CProgress.CAtom atom, int i, int n)
    {
        if (atom != null && n > 0)
        {
            long count = atom.Count;
            atom.setBoundaries((uint)(count * i / n), (uint)(count * (i + 1) / n));
        }
        return atom;
    }

    //////////////////////////////////////////////////////////////////////////
    // lines of the .txt export (CDBLornerex.ToTxtFile)

    private static string number(decimal v)
    {
        return v.ToString("0.###", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// [ODU_MASK] value: the user bands (1 to 32) whose bits are set, runs written as first-last,
    /// e.g. 0x0000F00B gives "1-2,4,13-16"; no band gives "0".
    /// </summary>
    public static string txtOduMask(uint mask)
    {
        StringBuilder s = new StringBuilder();
        int i = 0;
        while (i < 32)
        {
            if ((mask & (1u << i)) == 0)
            {
                i++;
                continue;
            }
            int j = i;
            while (j + 1 < 32 && (mask & (1u << (j + 1))) != 0)
                j++;
            if (s.Length > 0)
                s.Append(',');
            s.Append(i + 1);
            if (j > i)
                s.Append('-').Append(j + 1);
            i = j + 1;
        }
        return s.Length > 0 ? s.ToString() : "0";
    }

    /// <summary>
    /// [ODU_UB_CSS] value of band i: frequency, group, bandwidth, pin, and when the band has its own
    /// AGC (in the align word of the same index) the AGC value as a fifth field.
    /// </summary>
    public static string txtOduUbCss(CDbLornerexInternal db, int i)
    {
        string s = string.Format("{0},{1},{2},{3}",
            number(db.get_odu_ubx_freq(i)),
            db.get_odu_ubx_group(i),
            db.get_odu_ubx_bandwidth(i),
            db.get_odu_ubx_pin(i));
        if (db.get_odu_align_agc_valid(i))
            s += "," + db.get_odu_align_agc_value(i);
        return s;
    }

    /// <summary>
    /// [ODU_UB_ALIGN] value of band i: frequency, raw AGC gain (0 = automatic), bandwidth.
    /// </summary>
    public static string txtOduUbAlign(CDbLornerexInternal db, int i)
    {
        return string.Format("{0},{1},{2}",
            number(db.get_odu_align_freq(i)),
            db.get_odu_align_agc_gain(i),
            db.get_odu_align_bandwidth(i));
    }

    /// <summary>
    /// [ODU_FIXED_FREQ] value of band i: satellite option (A to D), transponder frequency, and
    /// polarity with band as the quadrant VL, VH, HL or HH.
    /// </summary>
    public static string txtOduFixedFreq(CDbLornerexInternal db, int i)
    {
        string option = "A";
        switch (db.get_odu_freqx_pos(i))
        {
            case POSITION.B: option = "B"; break;
            case POSITION.C: option = "C"; break;
            case POSITION.D: option = "D"; break;
        }
        string quadrant = (db.get_odu_freqx_polarity(i) == POLARIZATION.HORIZONTAL) ? "H" : "V";
        quadrant += (db.get_odu_freqx_band(i) == BAND.HIGH) ? "H" : "L";
        return string.Format("{0},{1},{2}", option, number(db[i]), quadrant);
    }

    /// <summary>
    /// Writes the chosen input into the image: input oscillators, port map and the SAT C/D flag,
    /// the fields CDBLornerex.configure reads the input back from.
    /// </summary>
    public static void writeInput(CDbLornerexInternal db, CDevConfig config, DevInput inlo)
    {
        if (inlo != null)
        {
            if ((object)inlo.LoA != null)
                db.set_odu_inlo(POSITION.A, inlo.LoA);
            if ((object)inlo.LoB != null)
                db.set_odu_inlo(POSITION.B, inlo.LoB);
        }
        if (config.InputMap != null)
            db.odu_ports = config.InputMap;
        db.odu_boot_sat_cd = config.isSatCD();
    }

    //////////////////////////////////////////////////////////////////////////
    // parsing

    /// <summary>
    /// Version number from 4 firmware bytes, first byte highest (1,2,3,4 gives 0x01020304); any
    /// other length gives 0.
    /// </summary>
    public static uint versionFromBytes(byte[] firmware)
    {
        if (firmware == null || firmware.Length != 4)
            return 0;
        return ((uint)firmware[0] << 24) | ((uint)firmware[1] << 16) | ((uint)firmware[2] << 8) | firmware[3];
    }

    /// <summary>
    /// Decimal number; anything that is not one (empty, signs, letters, too large) gives 0.
    /// </summary>
    public static uint parse(string str)
    {
        uint v;
        if (str != null && uint.TryParse(str.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out v))
            return v;
        return 0;
    }

    private static bool version(string str, out int v)
    {
        v = 0;
        if (str == null)
            return false;
        string[] parts = str.Trim().Split('.');
        if (parts.Length > 4)
            return false;
        for (int i = 0; i < parts.Length; i++)
        {
            byte b;
            if (!byte.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out b))
                return false;
            v = (v << 8) | b;
        }
        return true;
    }

    /// <summary>
    /// "x.y.z" to a number, one byte per part, last part lowest ("2.1.1.12" gives 0x0201010C,
    /// "10.0.0" gives 0xA0000); a malformed version (more than 4 parts, a part that is not 0 to 255)
    /// gives 0.
    /// </summary>
    public static int versionStrToInt(string str)
    {
        int v;
        return version(str, out v) ? v : 0;
    }

    /// <summary>
    /// True when the expected version and the one the device reports are the same number
    /// ("21" matches "0.0.0.21"); a malformed version never matches.
    /// </summary>
    public static bool sameVersion(string expected, string actual)
    {
        int e, a;
        return version(expected, out e) && version(actual, out a) && e == a;
    }

    //////////////////////////////////////////////////////////////////////////
    // log display (Item.cs)

    /// <summary>
    /// Bytes in hex separated by spaces, at most max of them; ".." marks a cut.
    /// </summary>
    public static string hexBytes(byte[] data, int max)
    {
        if (data == null)
            return "";
        StringBuilder s = new StringBuilder();
        int n = Math.Min(data.Length, max);
        for (int i = 0; i < n; i++)
        {
            if (i > 0)
                s.Append(' ');
            s.Append(data[i].ToString("X2"));
        }
        if (data.Length > n)
            s.Append(" ..");
        return s.ToString();
    }

    /// <summary>
    /// A comment message as text, up to its first zero byte; unprintable bytes show as '.'.
    /// </summary>
    public static string commentText(byte[] data)
    {
        if (data == null)
            return "";
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < data.Length && data[i] != 0; i++)
            s.Append((data[i] >= 0x20 && data[i] < 0x7F) ? (char)data[i] : '.');
        return s.ToString();
    }

    /// <summary>
    /// Log time stamp "mm:ss.mmm " from milliseconds.
    /// </summary>
    public static string printTime(uint ms)
    {
        return string.Format("{0:D2}:{1:D2}.{2:D3} ", ms / 60000, ms / 1000 % 60, ms % 1000);
    }

    //////////////////////////////////////////////////////////////////////////
    // UI

    /// <summary>
    /// Plot area of a chart view: the client area less the margins for the y labels (left), the
    /// coordinates (top), and the x labels and legend (bottom).
    /// </summary>
    public static Rectangle plotArea(Control view)
    {
        const int left = 50, top = 20, right = 20, bottom = 50;
        Size size = view.ClientSize;
        return new Rectangle(left, top, Math.Max(size.Width - left - right, 1), Math.Max(size.Height - top - bottom, 1));
    }

    /// <summary>
    /// 16-bit word i of a sample buffer, first byte high; erased flash reads 0xFFFF.
    /// </summary>
    public static ushort sampleWord(byte[] data, int i)
    {
        return (ushort)((data[i << 1] << 8) | data[(i << 1) + 1]);
    }

    /// <summary>
    /// Sets a spinner, clamping a value outside its range to the nearest bound.
    /// </summary>
    public static void setValueClamped(NumericUpDown n, decimal v)
    {
        if (v < n.Minimum)
            v = n.Minimum;
        if (v > n.Maximum)
            v = n.Maximum;
        n.Value = v;
    }

    public static void refresh(this NumericUpDown n, decimal v)
    {
        setValueClamped(n, v);
    }

    /// <summary>
    /// Tool tip naming a value and its range in MHz.
    /// </summary>
    public static string rangeToolTip(string name, int min, int max)
    {
        return string.Format("{0} ({1} to {2} MHz)", name, min, max);
    }

    /// <summary>
    /// Shows page in tabs at index (or last), unless it is there already.
    /// </summary>
    public static void InsertTab(TabControl tabs, TabPage page, int index)
    {
        if (!tabs.TabPages.Contains(page))
            tabs.TabPages.Insert(Math.Min(index, tabs.TabPages.Count), page);
        page.Visible = true;
    }

    /// <summary>
    /// Asks to move the programmer to the outputs of output chip instance, each chip serving
    /// portInc outputs.
    /// </summary>
    public static string getConnectMsg(uint instance, int portInc)
    {
        int first = (int)instance * portInc + 1;
        string outputs = (portInc > 1)
            ? string.Format("outputs {0} to {1}", first, first + portInc - 1)
            : string.Format("output {0}", first);
        return string.Format("Please connect the programmer to {0} of the device,\nthen press OK to write the configuration.", outputs);
    }

    /// <summary>
    /// The frame that switches user band cfg on (with the LO of the input) or off (null LO):
    /// EN50494 or EN50607 by the band's standard, the PIN variant when a PIN (0 to 255) is set.
    /// </summary>
    public static CFilter ubSwitchFrame(DB_UB_Config cfg, LO lo)
    {
        bool pin = cfg.pin >= 0 && cfg.pin <= 255;
        if (cfg.standard == STANDARD.EN50494)
        {
            if ((object)lo == null)
                return pin ? new CFramePowerOffIPin(cfg.ub, (uint)cfg.pin) : new CFramePowerOffI(cfg.ub);

            CFrameChannelChangeI on = pin ? new CFrameChannelChangeIPin(cfg.ub, (uint)cfg.pin) : new CFrameChannelChangeI(cfg.ub);
            on.Lo = lo;
            on.Frequency = (int)cfg.frequency;
            on.Transponder = (int)cfg.transponder;
            on.Position = cfg.position;
            on.Polarization = cfg.polarization;
            return on;
        }

        if ((object)lo == null)
            return pin ? new CFramePowerOffIIPin(cfg.ub, (uint)cfg.pin) : new CFramePowerOffII(cfg.ub);

        CFrameChannelChangeII tune = pin ? new CFrameChannelChangeIIPin(cfg.ub, (uint)cfg.pin) : new CFrameChannelChangeII(cfg.ub);
        tune.Lo = lo;
        tune.Transponder = (int)cfg.transponder;
        tune.Position = cfg.position;
        tune.Polarization = cfg.polarization;
        return tune;
    }

    //////////////////////////////////////////////////////////////////////////
    // PIN byte of the user band frames

    public static uint pinGet(byte[] send, int offset)
    {
        return (send != null && send.Length > offset) ? send[offset] : 0u;
    }

    /// <summary>
    /// A PIN is one byte: the frame must end right after it.
    /// </summary>
    public static bool pinIsValid(byte[] send, int offset)
    {
        return send != null && send.Length == offset + 1;
    }

    public static void pinSetResize(uint pin, ref byte[] send, int offset)
    {
        if (send.Length != offset + 1)
            Array.Resize(ref send, offset + 1);
        send[offset] = (byte)pin;
    }
}

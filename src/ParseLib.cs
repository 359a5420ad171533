/*
 * Bridges to a native bootloader through Module1. The instance methods open and close the
 * bootloader, read its version and send a hex image, reporting progress through onProgress into an
 * optional CProgress.CAtom. The static part turns a sectioned configuration text file into a
 * CDbLornerexInternal database image, one key=value entry at a time through parseEntry, setFlag,
 * setNumber and the number parsers. It also writes a dLNB frame file from such an image. Each
 * instance call ends with GC.KeepAlive(this), so the object and its delegate stay reachable until
 * the native call has returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal partial class ParseLib
{
    #region DelegateDefinitions

    public delegate void ProgressDelegate(int promil);
    #endregion
    #region Variables
    private CProgress.CAtom m_progress;

    /// <summary>
    /// Kept in a field so the delegate handed to native code lives as long as this object, not just
    /// for one call.
    /// </summary>
    private ProgressDelegate progressDelegate;
    #endregion
    #region Constructors
    public ParseLib(CProgress.CAtom prog)
    {
        this.m_progress = prog;
        this.progressDelegate = new ProgressDelegate(this.onProgress);
    }
    #endregion
    #region Functions
    public unsafe bool openBootloader()
    {
        bool ok = Module1.ParseLib_openBootloader(Module1.ParseLib_instance());
        GC.KeepAlive((object)this);
        return ok;
    }

    public unsafe void closeBootloader()
    {
        Module1.ParseLib_closeBootloader(Module1.ParseLib_instance());
        GC.KeepAlive((object)this);
    }

    public unsafe ushort bootloaderVersion()
    {
        ushort num = Module1.ParseLib_bootloaderVersion(Module1.ParseLib_instance());
        GC.KeepAlive((object)this);
        return num;
    }

    /// <summary>
    /// Hands the Intel HEX image to the open bootloader, which reports its progress through
    /// progressDelegate; false when the image is refused.
    /// </summary>
    public unsafe bool loadHexfile(byte[] data)
    {
        bool ok;
        // fixed pins the array so the native side gets a stable pointer for the whole call; a null
        // array throws at data.Length.
        fixed (byte* p = data)
        {
            ok = Module1.ParseLib_loadHexfile(Module1.ParseLib_instance(), p, data.Length, progressDelegate);
        }
        GC.KeepAlive((object)this);
        return ok;
    }

    /// <summary>
    /// Converts per mille to percent by integer division, so 537 gives 53 and 999 gives 99; with no
    /// progress atom the report is dropped.
    /// </summary>
    public void onProgress(int promil)
    {
        CProgress.CAtom mProgress = this.m_progress;
        if (mProgress != null)
            mProgress.Percent = (uint)(promil / 10);
    }
    /// <summary>
    /// Reads a configuration text file in the layout CDBLornerex.ToTxtFile writes ([ODU_VER],
    /// [ODU_NAME], [ODU_LO], [ODU_BOOT], [ODU_MASK], [ODU_BAND], [ODU_UB_CSS], [ODU_UB_ALIGN],
    /// [ODU_FIXED_FREQ]; ';' starts a comment) into the database image of cfg. The file is refused
    /// (false) for an unknown section or key, a line that is not key=value, a value that does not
    /// parse, or no version.
    /// </summary>
    public static bool parseFile(string filename, CfgFileData cfg)
    {
        try
        {
            // Starts from a zeroed image of SIZE bytes, so any field the file leaves out stays
            // zero.
            CDbLornerexInternal db = new CDbLornerexInternal();
            db.load(new byte[CDbLornerexInternal.SIZE]);
            string section = null;
            bool version = false;
            uint cssAgc = 0;
            // A missing or unreadable file throws, and the catch below turns that into false.
            foreach (string text in File.ReadAllLines(filename))
            {
                // Text after the first ';' is dropped, so "dac_atten = 3 ; max" becomes "dac_atten
                // = 3". Blank lines and comment-only lines are skipped.
                string line = text.Split(';')[0].Trim();
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("["))
                {
                    // The whole bracketed line is kept and matched exactly in parseEntry, so
                    // "[odu_ver]", or a header with trailing text, makes the next entry fail.
                    section = line;
                    continue;
                }
                string[] kv = CStringConverter.splitAssign(line);
                // An entry before any section header, or a line that splitAssign does not split
                // into two parts, refuses the whole file.
                if (section == null || kv == null || kv.Length != 2)
                    return false;
                string key = kv[0].Trim();
                string value = kv[1].Trim();
                if (!parseEntry(db, section, key, value, ref cssAgc))
                    return false;
                if (section == "[ODU_VER]")
                {
                    // the chip family of the version decides the group and bandwidth layout
                    db.load(db.serialize());
                    // Several version lines are accepted; each later one replaces odu_ver and
                    // reloads the image again.
                    version = true;
                }
            }
            // Without an [ODU_VER] entry the file is refused, even if every other entry parsed.
            if (!version)
                return false;
            // an AGC on a band that also has an alignment frequency is only valid with bit 20
            for (int i = 0; i < 32; i++)
                if ((cssAgc & (1u << i)) != 0)
                    db.set_odu_align_agc_variable(i, (db.get_odu_align(i) & 0x3FFF) != 0);
            // Only cfg.data is written; cfg.dlnb is left as it was, and a refused file leaves
            // cfg.data unchanged.
            cfg.data = db.serialize();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Applies one entry to db, returning false for an unknown section, an unknown key or a wrong
    /// value count. v holds the comma-separated values, trimmed; the name entry reads the raw value
    /// so commas stay in it.
    /// </summary>
    private static bool parseEntry(CDbLornerexInternal db, string section, string key, string value, ref uint cssAgc)
    {
        string[] v = value.Split(',');
        for (int i = 0; i < v.Length; i++)
            v[i] = v[i].Trim();
        uint n;
        switch (section)
        {
            case "[ODU_VER]":
                if (key != "version" || v.Length != 4)
                    return false;
                // Packs four bytes from high to low, so "1, 2, 3, 4" gives 0x01020304. A part
                // above 255 throws, which refuses the file.
                db.odu_ver = (uint)(toByte(v[0]) << 24 | toByte(v[1]) << 16 | toByte(v[2]) << 8 | toByte(v[3]));
                return true;
            case "[ODU_NAME]":
                if (key != "name" || value.Length < 2 || value[0] != '"' || value[value.Length - 1] != '"')
                    return false;
                // Drops the two quotes and narrows each char to sbyte, so a quoted ODU gives three
                // bytes; a char above 127 wraps.
                sbyte[] name = new sbyte[value.Length - 2];
                for (int i = 0; i < name.Length; i++)
                    name[i] = (sbyte)value[i + 1];
                db.odu_name = name;
                return true;
            case "[ODU_LO]":
                if (v.Length != 2)
                    return false;
                LO lo = new LO(toInt(v[0]), toInt(v[1]));
                switch (key)
                {
                    case "stb": db.odu_stblo = lo; return true;
                    case "input_a": db.set_odu_inlo(POSITION.A, lo); return true;
                    case "input_b": db.set_odu_inlo(POSITION.B, lo); return true;
                }
                return false;
            case "[ODU_BOOT]":
                // Exactly yes or no sets a flag, and any other value is parsed as a number. A flag
                // key given a number, or a number key given yes, is refused by the lookup that
                // does not know it.
                if (value == "yes" || value == "no")
                    return setFlag(db, key, value == "yes");
                return setNumber(db, key, toUInt(value));
            case "[ODU_MASK]":
                n = 0;
                // Each part is one 1-based band or a range of them; for example, "1-4, 7" sets
                // bits 0 to 3 and bit 6, giving 0x4F. A band above 32 is refused, band 0 sets
                // nothing, and a reversed range adds nothing.
                foreach (string range in v)
                {
                    string[] ends = range.Split('-');
                    uint first = toUInt(ends[0]), last = toUInt(ends[ends.Length - 1]);
                    if (last > 32)
                        return false;
                    for (uint ub = first; ub <= last && ub != 0; ub++)
                        n |= 1u << (int)(ub - 1);
                }
                switch (key)
                {
                    case "default": db.odu_css_default = (int)n; return true;
                    case "50494": db.odu_css_50494 = (int)n; return true;
                    case "50607": db.odu_css_50607 = (int)n; return true;
                    case "css_map_607": db.odu_css_mask = (int)n; return true;
                }
                return false;
            case "[ODU_BAND]":
                if (key != "map" || v.Length != 8)
                    return false;
                int[] map = new int[8];
                for (int i = 0; i < 8; i++)
                    map[i] = (int)toUInt(v[i]);
                db.odu_ports = map;
                return true;
            case "[ODU_UB_CSS]":
            case "[ODU_UB_ALIGN]":
            case "[ODU_FIXED_FREQ]":
                // Keys are the prefix plus a 1-based band number, so UB5 or FREQ5 gives index 4.
                // UB0 and UB33 fall outside 0 to 31 and are refused.
                string prefix = (section == "[ODU_FIXED_FREQ]") ? "FREQ" : "UB";
                if (!key.StartsWith(prefix))
                    return false;
                int ubx = (int)toUInt(key.Substring(prefix.Length)) - 1;
                if (ubx < 0 || ubx >= 32)
                    return false;
                if (section == "[ODU_UB_CSS]")
                {
                    // The values are frequency, group, bandwidth, pin and an optional AGC value.
                    // The AGC also marks the band in cssAgc for the check after the file is read.
                    if (v.Length != 4 && v.Length != 5)
                        return false;
                    db.set_odu_ubx_freq(ubx, toDecimal(v[0]));
                    db.set_odu_ubx_group(ubx, toInt(v[1]));
                    db.set_odu_ubx_bandwidth(ubx, toInt(v[2]));
                    db.set_odu_ubx_pin(ubx, (int)toUInt(v[3]));
                    if (v.Length == 5)
                    {
                        db.set_odu_align_agc_value(ubx, toInt(v[4]));
                        cssAgc |= 1u << ubx;
                    }
                }
                else if (section == "[ODU_UB_ALIGN]")
                {
                    if (v.Length != 3)
                        return false;
                    db.set_odu_align_freq(ubx, toDecimal(v[0]));
                    // The gain keeps only its low 11 bits, so 0x900 is stored as 0x100.
                    db.set_odu_align_agc_gain(ubx, (int)toUInt(v[1]) & 0x7FF);
                    db.set_odu_align_bandwidth(ubx, toInt(v[2]));
                }
                else
                {
                    // The values are a letter A to D, a decimal frequency, and two letters for
                    // polarization (V or H) then band (L or H), as in "C, 10714, HL".
                    if (v.Length != 3 || v[0].Length != 1 || v[0][0] < 'A' || v[0][0] > 'D' || v[2].Length != 2)
                        return false;
                    // The letter index is shifted left by two, so A, B, C and D give 0, 4, 8 and
                    // 12.
                    POSITION pos = (POSITION)((v[0][0] - 'A') << 2);
                    POLARIZATION pol;
                    BAND band;
                    switch (v[2][0])
                    {
                        case 'V': pol = POLARIZATION.VERTICAL; break;
                        case 'H': pol = POLARIZATION.HORIZONTAL; break;
                        default: return false;
                    }
                    switch (v[2][1])
                    {
                        case 'L': band = BAND.LOW; break;
                        case 'H': band = BAND.HIGH; break;
                        default: return false;
                    }
                    db.set_odu_freqx(ubx, pos, pol, band, toDecimal(v[1]));
                }
                return true;
        }
        return false;
    }

    private static bool setFlag(CDbLornerexInternal db, string key, bool b)
    {
        switch (key)
        {
            case "fixed_css": db.odu_boot_fixed_css = b; break;
            case "persistent_css": db.odu_boot_persistent_css = b; break;
            case "ignore_494_607": db.odu_boot_ignore_494_607 = b; break;
            case "legacy_mode": db.odu_boot_legacy_mode = b; break;
            case "hsamp_input": db.odu_boot_hsamp_input = b; break;
            case "hsamp_output": db.odu_boot_hsamp_output = b; break;
            case "agc_freeze_universal": db.odu_boot_agc_freeze_universal = b; break;
            case "agc_freeze_css": db.odu_boot_agc_freeze_css = b; break;
            case "bs_not_cs": db.odu_boot_bs_not_cs = b; break;
            case "sat_cd": db.odu_boot_sat_cd = b; break;
            case "dlnb_db_up_allowed": db.dlnb_db_up_allowed = b; break;
            case "bypass_out_filter": db.bypass_out_filter = b; break;
            case "sat_single_band": db.odu_boot_sat_single_band = b; break;
            case "allow_satcr": db.allow_satcr = b; break;
            case "disable_power_savings": db.disable_power_savings = b; break;
            case "lock_db_update": db.lock_db_update = b; break;
            case "disable_dlnb_cwtone": db.disable_dlnb_cwtone = b; break;
            case "dlnb_updated_once": db.dlnb_updated_once = b; break;
            case "dlnb_tlf_hwid": db.dlnb_tlf_hwid = b; break;
            default: return false;
        }
        return true;
    }

    /// <summary>
    /// Stores n as an int for the named field, so values above int.MaxValue turn negative; for
    /// example, reserved0 given 0x80000000 stores 0x40000. An unknown key returns false.
    /// </summary>
    private static bool setNumber(CDbLornerexInternal db, string key, uint n)
    {
        switch (key)
        {
            case "diseqc_mask": db.odu_boot_diseqc_mask = (int)n; break;
            case "output_mask": db.odu_boot_output_mask = (int)n; break;
            case "dac_atten": db.odu_boot_dac_atten = (int)n; break;
            case "agc_input": db.odu_agc = (int)n; break;
            case "power_threshold": db.power_threshold = (int)n; break;
            case "sat_group": db.odu_boot_sat_group = (int)n; break;
            case "dlnb_versionid": db.dlnb_versionid = (int)n; break;
            case "dlnb_hwid": db.dlnb_hwid = (int)n; break;
            // written as the 19 bits moved to the top of a 32-bit word
            case "reserved0": db.reserved0 = (int)(n >> 13); break;
            case "reserved1": db.reserved1 = (int)n; break;
            default: return false;
        }
        return true;
    }

    // The number parsers throw on text that is not a number; parseFile turns that into a refusal.
    private static uint toUInt(string s)
    {
        // A 0x or 0X prefix parses the rest as hex, so 0x1F gives 31. Otherwise only plain digits
        // pass, and a sign, spaces or separators throw.
        if (s.StartsWith("0x") || s.StartsWith("0X"))
            return uint.Parse(s.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        return uint.Parse(s, NumberStyles.None, CultureInfo.InvariantCulture);
    }

    private static int toInt(string s)
    {
        // Allows a leading sign, as in -3, but no spaces or separators.
        return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
    }

    private static byte toByte(string s)
    {
        return byte.Parse(s, NumberStyles.None, CultureInfo.InvariantCulture);
    }

    private static decimal toDecimal(string s)
    {
        // A decimal point is allowed but no sign, so 10714.5 parses and -1 throws.
        return decimal.Parse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Writes the .lnb file of a dLNB configuration from the database image data: a "Config
    /// Request" frame (STB ID = session id, version = version id, number of packets), one
    /// "Configure" frame per static user band (css default mask) and a "Commit" frame carrying the
    /// crc8 of the Configure frames; one frame per line in hex, as CProbeFilter.load reads it.
    /// </summary>
    public static void genDlnbFile(string filename, DLNB dlnb, byte[] data)
    {
        CDbLornerexInternal db = new CDbLornerexInternal();
        // When load returns nonzero for the image, no file is written.
        if (db.load(data) != 0)
            return;
        List<CFilter> frames = new List<CFilter>();
        List<byte> bytes = new List<byte>();
        for (int i = 0; i < CDbLornerexInternal.UB_MAX; i++)
        {
            if (!db.get_odu_css_default(i))
                continue;
            CFrameDlnbConfig frame = new CFrameDlnbConfig();
            BAND band = db.get_odu_freqx_band(i);
            // frame.UB takes the 0-based index i.
            frame.UB = i;
            // the input frequency is the IF below the LNB's local oscillators
            frame.InputFreq = (int)db[i] - ((band == BAND.LOW) ? 9750 : 10600);
            frame.Band = band;
            frame.Polarization = db.get_odu_freqx_polarity(i);
            frame.OutputFreq = (int)db.get_odu_ubx_freq(i);
            frame.Bandwidth = db.get_odu_ubx_bandwidth(i);
            frame.AGC = db.odu_boot_dac_atten;
            frames.Add(frame);
            // The sent bytes of each Configure frame, in order, feed the commit checksum.
            bytes.AddRange(((CPic.Frame)frame).send);
        }
        bytes.Add(0); // crc8 leaves out the last byte
        CFrameDlnbCfgRequest request = new CFrameDlnbCfgRequest();
        request.ID = dlnb.sid;
        request.Version = dlnb.ubid;
        // Counts only the Configure frames, taken before the request and commit join the list.
        request.Packets = (byte)frames.Count;
        CFrameDlnbCommit commit = new CFrameDlnbCommit();
        commit.ID = dlnb.sid;
        commit.CRC = CDlnbFrame.crc8(bytes.ToArray());
        commit.Version = dlnb.ubid;
        // The final order is the request, then the Configure frames by band index, then the
        // commit.
        frames.Insert(0, request);
        frames.Add(commit);
        // Overwrites any existing file; using closes the writer even if a write throws.
        using (StreamWriter writer = new StreamWriter(filename))
        {
            foreach (CFilter frame in frames)
                writer.WriteLine(frame.SendBuffer);
        }
    }
    #endregion
}

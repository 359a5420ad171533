using System;
using System.Drawing;
using PRIRIRO;

/// <summary>
/// One device model of the catalogue (CVersion) and the configuration being edited for it: the
/// channels of each mode, the output and input setup, and the database (IDatabase) it was read from
/// and is written back to. The chip families derive from it (CDevBroadcom, CDevEntropic,
/// CDevMxlLornerex) and set the limits and rules of their chip.
/// </summary>
public abstract class CDevice
{
    /// <summary>
    /// Chip family names the subclasses pass to the constructor; they are the global OS values.
    /// </summary>
    public static class OS
    {
        public const global::OS BROADCOM = global::OS.BROADCOM;
        public const global::OS ENTROPIC = global::OS.ENTROPIC;
        public const global::OS MXLLORNEREX = global::OS.MXLLORNEREX;
    }

    public enum TYPE
    {
        LNB,
        SWITCH
    }

    /// <summary>
    /// The configuration database of a device (CDBLornerex).
    /// </summary>
    public interface IDatabase
    {
        void configure(CDevice dev);
        bool getLegacy();
        void ToTxtFile(CDevice device, string filename);
        void ToBinFile(CDevice device, string filename);
        void ToDsqFile(CDevice device, string filename);
        void ToLnbFile(CDevice device, string filename);
        CRequest ToDsq(CDevice device, string name);
    }

    protected int m_bwMin;
    protected int m_bwMax;
    protected int m_outFreqMin;
    protected int m_outFreqMax;
    protected CAgcCorrection m_agcCorrection;

    private global::OS m_os;
    private TYPE m_type;
    private int m_item;
    private uint m_runtimeFw;
    private uint m_runtimeCfg;
    private uint m_prodCfg;
    private uint m_defaultCfg;
    private IDatabase m_db;
    private CDevConfig m_config;
    private CDevChannel m_channel;
    private CRange m_range;
    private DataRange m_dacAttenuation;
    private DataRange m_powerThreshold;
    private uint m_outputChip;
    private bool m_errors;
    private bool m_warnings;

    protected CDevice(global::OS os, TYPE type, int item, uint fw, uint cfg)
    {
        m_os = os;
        m_type = type;
        m_item = item;
        m_runtimeFw = fw;
        m_runtimeCfg = cfg;
        m_prodCfg = cfg;
        m_defaultCfg = cfg;
        m_config = new CDevConfig(new int[8]);

        SupportModeDyn = true;
        SupportModeFix = true;
        SupportModeDynInde = true;
        SupportModeDynShared = true;
        SupportModeFixInde = true;
        SupportModeFixShared = true;
    }

    /// <summary>
    /// One channel list of n entries for each mode.
    /// </summary>
    protected void createChannels(int n)
    {
        m_channel = new CDevChannel();
        CDevChannel.Config[] configs = { m_channel.Align, m_channel.Fixed, m_channel.Dynamic, m_channel.SatCR };
        for (int c = 0; c < configs.Length; c++)
        {
            configs[c].cfg = new DB_DEV_Config[n];
            for (int i = 0; i < n; i++)
                configs[c].cfg[i] = new DB_DEV_Config(i);
        }
    }

    // identity ------------------------------------------------------------

    public global::OS Os { get { return m_os; } }
    public TYPE Type { get { return m_type; } }
    public int Item { get { return m_item; } }

    public uint RuntimeFw
    {
        get { return m_runtimeFw; }
        set { m_runtimeFw = value; }
    }

    /// <summary>
    /// Configuration version of the database being edited.
    /// </summary>
    public virtual uint RuntimeCfg
    {
        get { return m_runtimeCfg; }
        set { m_runtimeCfg = value; }
    }

    /// <summary>
    /// Configuration version the connected device reported (the catalogue one until probed).
    /// </summary>
    public uint ProdCfg
    {
        get { return m_prodCfg; }
        set { m_prodCfg = value; }
    }

    public string SN;
    public string HWID;
    public CFrameGetCustSerial1 SNFrame;
    public CFrameQueryOEM OemQuery;
    public CWToneSetup cwSetup;
    public byte[] currentDb;

    public string getSerialHwid()
    {
        string s = "";
        if (SN != null)
            s = "SN: " + SN;
        if (HWID != null)
            s += ((s.Length > 0) ? "   " : "") + "HWID: " + HWID;
        return s;
    }

    /// <summary>
    /// The DMDU (item 6092) programs LNBs; the program reads it but writes no configuration to it.
    /// </summary>
    public bool DMDU { get { return m_item == 6092; } }

    public bool isPartialSupported()
    {
        return DMDU;
    }

    /// <summary>
    /// A file-based factory reset (CVersion.loadFactory) fits the device when it reports the
    /// configuration version of the catalogue.
    /// </summary>
    public bool possibleUpdate()
    {
        return m_prodCfg == m_defaultCfg;
    }

    public override string ToString()
    {
        return m_item.ToString();
    }

    public virtual int GetPictureItem()
    {
        return m_item;
    }

    public Image Image
    {
        get { return CVersion.Instance().getItemImage(m_item) as Image; }
    }

    // capabilities ---------------------------------------------------------

    public bool SupportChain;
    public bool SupportWideBand;
    public bool SupportRemap;
    public bool SupportDlnb;
    public bool SupportModeDyn;
    public bool SupportModeFix;
    public bool SupportModeDynInde;
    public bool SupportModeDynShared;
    public bool SupportModeFixInde;
    public bool SupportModeFixShared;

    public virtual uint readSize()
    {
        return 31;
    }

    public virtual bool supportLZ()
    {
        return false;
    }

    /// <summary>
    /// Guard band (MHz) kept between two user bands.
    /// </summary>
    public int UbGapMin { get { return 4; } }

    public DataRange DacAttenuation
    {
        get { return m_dacAttenuation; }
        protected set { m_dacAttenuation = value; }
    }

    public DataRange PowerThreshold
    {
        get { return m_powerThreshold; }
        protected set { m_powerThreshold = value; }
    }

    public CAgcCorrection AGC { get { return m_agcCorrection; } }

    /// <summary>
    /// Output level in tenths of a dB: DAC attenuation plus the digital gain when it is enabled.
    /// </summary>
    public float signalLevel()
    {
        decimal level = m_dacAttenuation.Data;
        if (m_powerThreshold != null && m_powerThreshold.Enabled)
            level += m_powerThreshold.Data;
        return (float)(level * 10);
    }

    // database -------------------------------------------------------------

    /// <summary>
    /// Setting a database configures the device from it.
    /// </summary>
    public virtual IDatabase RuntimeDB
    {
        get { return m_db; }
        set
        {
            m_db = value;
            value.configure(this);
        }
    }

    public virtual CRequest ToDsq(string friendlyName)
    {
        return m_db.ToDsq(this, friendlyName);
    }

    /// <summary>
    /// Save dialog (.txt, .bin, .dsq, .lnb), then the matching writer of the database.
    /// </summary>
    public void ToLocalFile()
    {
        CFileDialog.EXT[] ext = { CFileDialog.EXT.TXT, CFileDialog.EXT.BIN, CFileDialog.EXT.DSQ, CFileDialog.EXT.LNB };
        CFileDialog.File file = new CFileDialog().save("Save configuration", ext);
        if (file == null)
            return;
        switch (file.ext)
        {
            case CFileDialog.EXT.TXT: m_db.ToTxtFile(this, file.name); break;
            case CFileDialog.EXT.BIN: m_db.ToBinFile(this, file.name); break;
            case CFileDialog.EXT.DSQ: m_db.ToDsqFile(this, file.name); break;
            case CFileDialog.EXT.LNB: m_db.ToLnbFile(this, file.name); break;
        }
    }

    public void refreshLegacyFromDB()
    {
        m_config.Legacy = m_db.getLegacy();
    }

    // configuration --------------------------------------------------------

    public CDevConfig Config { get { return m_config; } }
    public CDevChannel Channel { get { return m_channel; } }
    public int DiseqcMask;
    public int OutputMask;
    public DevOutput[] Port;
    public DevInput LOFs;

    /// <summary>
    /// Setting a range gives it the limits of the chip and hands it to every channel.
    /// </summary>
    public CRange Range
    {
        get { return m_range; }
        set
        {
            m_range = value;
            value.BandwidthMin = m_bwMin;
            value.BandwidthMax = m_bwMax;
            value.OutFreqMin = m_outFreqMin;
            value.OutFreqMax = m_outFreqMax;
            value.AgcCorrection = m_agcCorrection;
            CDevChannel.Config[] configs = { m_channel.Align, m_channel.Fixed, m_channel.Dynamic, m_channel.SatCR };
            for (int c = 0; c < configs.Length; c++)
                for (int i = 0; i < configs[c].cfg.Length; i++)
                    configs[c].cfg[i].Range = value;
        }
    }

    public CDevChannel.Config CurrentChannelConfig
    {
        get
        {
            switch (m_config.Mode)
            {
                case CDevChannel.MODE.ALIGN: return m_channel.Align;
                case CDevChannel.MODE.FIXED: return m_channel.Fixed;
                case CDevChannel.MODE.DYNAMIC: return m_channel.Dynamic;
            }
            return m_channel.SatCR;
        }
    }

    public int getItemsCount(uint mask)
    {
        return CurrentChannelConfig.getItemsCount(mask);
    }

    /// <summary>
    /// All the outputs of the device.
    /// </summary>
    public int GroupMask
    {
        get
        {
            int mask = 0;
            for (int i = 0; i < Port.Length; i++)
                mask |= Port[i].Mask;
            return mask;
        }
    }

    /// <summary>
    /// The outputs that can carry the legacy signal.
    /// </summary>
    public int LegacyMask
    {
        get { return m_config.SupportLegacy ? GroupMask : 0; }
    }

    /// <summary>
    /// Legacy at startup needs a second output beside the one that carries the channels.
    /// </summary>
    public bool supportLegacyAtStartup()
    {
        return Port.Length > 1;
    }

    /// <summary>
    /// An output can start in legacy when it carries unicable channels (they stay legacy until the
    /// first command) or, in static mode, when it carries no channel.
    /// </summary>
    public bool supportLegacyAtStartup(int output)
    {
        if (m_config.Mode == CDevChannel.MODE.DYNAMIC)
            return true;
        return output < Port.Length && getItemsCount((uint)Port[output].Mask) == 0;
    }

    /// <summary>
    /// Output mode chosen in the setup menu; the flags follow the rules CDBLornerex.configure reads
    /// a database with, and the channels of the mode are spread over the outputs accordingly.
    /// </summary>
    public void setOutput(CDevChannel.MODE mode, CDevConfig.OUTPUT output)
    {
        m_config.Mode = mode;
        m_config.Output = output;
        if (mode == CDevChannel.MODE.DYNAMIC)
        {
            m_config.SupportLegacy = true;
            m_config.EnableRemap = true;
            m_config.Chained = true;
            m_config.EnableDlnb = false;
        }
        else
        {
            m_config.SupportLegacy = supportLegacyAtStartup();
            m_config.Legacy = m_config.Legacy && m_config.SupportLegacy;
            m_config.EnableRemap = false;
            m_config.Chained = false;
            m_config.EnableDlnb = true;
        }

        // shared: every channel on every output; independent: first half on the first output,
        // the rest on the second
        DB_DEV_Config[] cfg = CurrentChannelConfig.cfg;
        int count = 0;
        for (int i = 0; i < cfg.Length; i++)
            if (cfg[i].Available)
                count++;
        int n = 0;
        for (int i = 0; i < cfg.Length; i++)
        {
            if (!cfg[i].Available)
                continue;
            if (output == CDevConfig.OUTPUT.SHARED || Port.Length < 2)
                cfg[i].Group = GroupMask;
            else
                cfg[i].Group = Port[(2 * n < count) ? 0 : 1].Mask;
            n++;
        }
    }

    /// <summary>
    /// Input chosen in the setup menu: the port map of that input and the default oscillators of
    /// the device family.
    /// </summary>
    public void setInput(CDevConfig.INPUT input)
    {
        InputConfig ic = new InputConfig(RuntimeCfg, false);
        int[] n = { ic.getInputNum(0), ic.getInputNum(1), ic.getInputNum(2), ic.getInputNum(3) };
        const int X = 15; // unconnected
        int[] map;
        switch (input)
        {
            case CDevConfig.INPUT.QUATTRO_A:
            case CDevConfig.INPUT.QUATTRO_C:
                map = new int[] { n[0], n[1], n[2], n[3], X, X, X, X }; break;
            case CDevConfig.INPUT.QUATTRO_B:
            case CDevConfig.INPUT.QUATTRO_D:
                map = new int[] { X, X, X, X, n[0], n[1], n[2], n[3] }; break;
            case CDevConfig.INPUT.WIDEBAND_ABCD:
                map = new int[] { n[0], n[1], n[0], n[1], n[0], n[1], n[0], n[1] }; break;
            case CDevConfig.INPUT.WIDEBAND_AB:
            case CDevConfig.INPUT.WIDEBAND_CD:
                map = new int[] { n[0], n[1], n[0], n[1], n[2], n[3], n[2], n[3] }; break;
            case CDevConfig.INPUT.WIDEBAND_A:
            case CDevConfig.INPUT.WIDEBAND_C:
                map = new int[] { n[0], n[1], n[0], n[1], X, X, X, X }; break;
            case CDevConfig.INPUT.WIDEBAND_B:
            case CDevConfig.INPUT.WIDEBAND_D:
                map = new int[] { X, X, X, X, n[0], n[1], n[0], n[1] }; break;
            default:
                map = new int[] { n[0], n[1], n[2], n[3], n[0], n[1], n[2], n[3] }; break;
        }
        m_config.Input = input;
        m_config.InputMap = map;

        DevInput lofs = CVersion.Instance().getDefLOFs(RuntimeCfg, CDevConfig.isWideBand(input));
        if (lofs != null)
            LOFs = lofs;
    }

    public void setLegacy()
    {
        m_config.Legacy = !m_config.Legacy;
    }

    public void setRemap()
    {
        m_config.Remap = !m_config.Remap;
    }

    public void setDlnb()
    {
        m_config.Dlnb = !m_config.Dlnb;
    }

    /// <summary>
    /// Oscillators as the LO dialog edits them: set top box LOs (the raw 9751 marks the hybrid
    /// layout) from the range, input LOs from LOFs.
    /// </summary>
    public LOFConfig LOFConfiguration
    {
        get
        {
            LOFConfig lc = new LOFConfig();
            LO stb = m_range.Lo;
            lc.stbALOFLo = stb.getLow();
            lc.stbALOFHi = stb.getHigh();
            lc.stbBLOFLo = lc.stbALOFLo;
            lc.stbBLOFHi = stb.getHigh();
            lc.inputALOFLo = LOFs.LoA.getLow();
            lc.inputALOFHi = LOFs.LoA.getHigh();
            lc.inputBLOFLo = LOFs.LoB.getLow();
            lc.inputBLOFHi = LOFs.LoB.getHigh();
            lc.widebandMode = m_config.isWideBand();
            lc.satCD = m_config.isSatCD();
            lc.advanced = Module1.ADVANCED_MODE;
            return lc;
        }
        set
        {
            Range = new CRange(CBand.Ku(), new LO(value.rawStbALOFLo, value.stbALOFHi));
            LOFs = new DevInput(new LO(value.inputALOFLo, value.inputALOFHi), new LO(value.inputBLOFLo, value.inputBLOFHi));
        }
    }

    public InputConfig getInputConfig()
    {
        InputConfig ic = new InputConfig(RuntimeCfg, m_config.isHybrid());
        ic.inputMap = (int[])m_config.InputMap.Clone();
        ic.satCD = m_config.isSatCD();
        ic.satGroup = m_config.SatGroup;
        ic.widebandMode = m_config.isWideBand();
        ic.advanced = Module1.ADVANCED_MODE;
        return ic;
    }

    public void setInputConfig(InputConfig ic)
    {
        m_config.InputMap = ic.inputMap;
        m_config.updateInput();
    }

    // multi-chip items: one configuration written to each chip in turn ------

    public uint getOutputChipNumber()
    {
        return m_outputChip;
    }

    public void setOutputChipNumber(uint chip)
    {
        m_outputChip = chip;
    }

    /// <summary>
    /// Output pins of the chip being configured on the picture; pt[0] holds the picture origin.
    /// </summary>
    public void updateOutputOffset(Point[] pt)
    {
        int x = pt[0].X, y = pt[0].Y, chip = (int)m_outputChip;
        switch (m_item)
        {
            case 5620:
                pt[0] = new Point(x + 338, y + 124 + chip * 70);
                pt[1] = new Point(x + 314, y + 124 + chip * 70);
                break;
            case 5457:
            case 5458:
                pt[0] = new Point(x + 334, y + 120 + chip * 60);
                pt[1] = new Point(x + 334, y + 150 + chip * 60);
                break;
        }
    }

    // checks -----------------------------------------------------------------

    public bool Errors { get { return m_errors; } }
    public bool Warnings { get { return m_warnings; } }

    /// <summary>
    /// Checks every available channel of the current mode (a change to one channel can affect the
    /// others, so changed only tells what triggered it; null checks all) and sets Errors/Warnings.
    /// </summary>
    public void checkConfig(DB_DEV_Config changed)
    {
        m_errors = false;
        m_warnings = false;
        CDevChannel.Config config = CurrentChannelConfig;
        DB_DEV_Config[] list = new DB_DEV_Config[config.cfg.Length];
        int count = 0;
        for (int i = 0; i < config.cfg.Length; i++)
            if (config.cfg[i].Available)
                list[count++] = config.cfg[i];
        Array.Resize<DB_DEV_Config>(ref list, count);
        for (int i = 0; i < list.Length; i++)
        {
            list[i].Errors = null;
            list[i].Warnings = null;
            checkConfig(list, i);
            m_errors |= (list[i].Errors != null);
            m_warnings |= (list[i].Warnings != null);
        }
    }

    /// <summary>
    /// Rules for channel index against the channels before it: the whole band inside the output
    /// range, no overlap with a channel sharing an output (error), and at least UbGapMin between
    /// the two (warning).
    /// </summary>
    protected virtual void checkConfig(DB_DEV_Config[] cfg, int index)
    {
        DB_DEV_Config c = cfg[index];
        decimal half = c.Bandwidth / 2m;
        if (c.Frequency - half < m_outFreqMin || c.Frequency + half > m_outFreqMax)
        {
            c.Errors = "Out of range (the user band must stay between " + m_outFreqMin + " and " + m_outFreqMax + " MHz)";
            return;
        }
        for (int i = 0; i < index; ++i)
        {
            DB_DEV_Config old = cfg[i];
            if ((c.Group & old.Group) == 0)
                continue;
            decimal gap = Math.Abs(c.Frequency - old.Frequency) - (c.Bandwidth + old.Bandwidth) / 2m;
            if (gap < 0)
            {
                c.Errors = "Overlap with Channel " + (i + 1).ToString();
                return;
            }
            if (gap < UbGapMin)
                c.Warnings = "Too close to Channel " + (i + 1).ToString() + " (keep at least " + UbGapMin + "MHz between 2 User Bands)";
        }
    }
}

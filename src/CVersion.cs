/*
 * Keeps the catalogue of supported devices in one shared instance and identifies a device against
 * it. The device is identified either by querying the programmer or from a configuration image
 * taken from a .txt, .bin or .dsq file or from a byte array. Registering an entry also stores its
 * default oscillator pairs and builds its factory database. Identification marks entries whose
 * version matches in all but the low byte, keeps those the registry product mask enables, and
 * narrows ties to one by hardware default. The matched device then takes the image.
 */
using PRIRIRO;
using System;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class CVersion {
    /// <summary>
    /// Created on the first Instance call and reused afterwards; getDescription reaches the
    /// catalogue through it.
    /// </summary>
    static CVersion m_instance = null;
    public static CVersion Instance() {
        if (m_instance == null) m_instance = new CVersion();
        return m_instance;
    }

    public CDbMapFile m_crcMap;
    ResourceManager m_resources;
    ResourceManager m_oem;

    /// <summary>
    /// m_devices and m_outputs share the catalogue index; m_count counts add calls and sizes the
    /// work buffer in Devices.
    /// </summary>
    CDevice[] m_devices;
    int m_count;
    CLoader m_loader;

    /// <summary>
    /// Read once when the instance is built, so later registry changes are not seen.
    /// </summary>
    uint m_productMask;

    /// <summary>
    /// Keyed by a configuration version with the low byte cleared for the standard pair, or set to
    /// 1 for the wideband pair.
    /// </summary>
    readonly Dictionary<uint, LOFs> m_LOFsMap;
    readonly Dictionary<ushort, ushort> m_baseItemsMap;
    // outputs of each catalogue entry, for its factory database
    int[] m_outputs;

    /// <summary>
    /// The device catalogue. The index of an entry is its product bit in the licence mask
    /// (Module1.isActiveProduct); 8 to 15 stay empty (the OEM byte of the mask). The configuration
    /// version is [chip family][OEM][model][database version]; identification uses its top 24
    /// bits.
    /// </summary>
    private CVersion()
    {
        m_loader = new CLoader();
        m_oem = new ResourceManager("PRIRIRO.lornerex", typeof(CVersion).Assembly);
        m_crcMap = new CDbMapFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbcrc.txt"));
        m_LOFsMap = new Dictionary<uint, LOFs>();
        m_baseItemsMap = new Dictionary<ushort, ushort>();
        m_productMask = getProductMask();
        m_devices = new CDevice[152];
        m_outputs = new int[152];

        const uint BCM_FW = 0x26000000;
        add(0,  new CDevEntropic(CDevice.TYPE.SWITCH, 5151, 24, 0x14010501), 2);
        add(1,  new CDevMxlLornerex(CDevice.TYPE.SWITCH, 5227, 10, 0x02010701), 1);
        add(2,  new CDevEntropic(CDevice.TYPE.SWITCH, 5412, 24, 0x14010A01), 2);
        add(3,  new CDevEntropic(CDevice.TYPE.SWITCH, 5413, 24, 0x14010B01), 2);
        add(4,  new CDevEntropic(CDevice.TYPE.SWITCH, 5620, 24, 0x14010C01), 2);
        add(5,  new CDevBroadcom(CDevice.TYPE.SWITCH, 5457, BCM_FW, 0x18011001), 2);
        add(6,  new CDevBroadcom(CDevice.TYPE.SWITCH, 5458, BCM_FW, 0x18011101), 2);
        add(7,  new CDevBroadcom(CDevice.TYPE.SWITCH, 6113, BCM_FW, 0x18011401), 2);
        add(16, new CDevBroadcom(CDevice.TYPE.SWITCH, 6114, BCM_FW, 0x18011501), 2);
        add(17, new CDevBroadcom(CDevice.TYPE.LNB, 5772, BCM_FW, 0x18011201), 1);
        add(18, new CDevBroadcom(CDevice.TYPE.LNB, 5997, BCM_FW, 0x18011301), 1);
        add(19, new CDevEntropic(CDevice.TYPE.SWITCH, 6092, 24, 0x14262601), 1);
        add(20, new CDevBroadcom(CDevice.TYPE.LNB, 6093, 0x27000000, 0x18262601), 1);

        // items drawn with the picture layout of another item
        m_baseItemsMap[5772] = 6217;
        m_baseItemsMap[5997] = 6217;
        m_baseItemsMap[6093] = 6217;
    }

    /// <summary>
    /// The oscillator map entries must be written before factory runs. factory reads them through
    /// getDefLOFs, and without them it would get null. Example: a version of 0x14010501 stores
    /// 9750/10600 for both inputs under 0x14010500, and 10400 on all four values under 0x14010501.
    /// </summary>
    private void add(int index, CDevice device, int outputs)
    {
        m_devices[index] = device;
        m_outputs[index] = outputs;
        ++m_count;

        // default oscillators of the family: universal Ku for quattro, 10400 for wideband
        LOFs lofs = default(LOFs);
        lofs.loA.low = lofs.loB.low = 9750;
        lofs.loA.hi = lofs.loB.hi = 10600;
        uint key = device.RuntimeCfg & 0xFFFFFF00;
        m_LOFsMap[key] = lofs;
        lofs.loA.low = lofs.loB.low = lofs.loA.hi = lofs.loB.hi = 10400;
        m_LOFsMap[key + 1] = lofs;

        // The device starts out with its factory database as its runtime database and takes that
        // database's inputs as its oscillators.
        CDBLornerex db = new CDBLornerex(factory(device.RuntimeCfg, outputs));
        device.RuntimeDB = db;
        device.LOFs = db.Input;
    }

    /// <summary>
    /// Factory database of a device: universal LNB on all inputs (quattro), 32 user bands shared
    /// by the outputs, the first 8 EN50494 and all EN50607, 32 MHz wide every 36 MHz from 966 MHz.
    /// </summary>
    private byte[] factory(uint cfg, int outputs)
    {
        CDbLornerexInternal db = new CDbLornerexInternal();
        db.load(new byte[CDbLornerexInternal.SIZE]);
        db.odu_ver = cfg;
        // the chip family of the version decides the group and bandwidth layout
        db.load(db.serialize());

        DevInput lo = getDefLOFs(cfg, false);
        db.odu_stblo = LO.LO_9750_10600();
        db.set_odu_inlo(POSITION.A, lo.LoA);
        db.set_odu_inlo(POSITION.B, lo.LoB);
        // The masks are 3 for a two-output entry and 1 for a one-output entry, and each user band
        // uses the same mask as its group.
        int mask = (outputs > 1) ? 3 : 1;
        db.odu_boot_diseqc_mask = mask;
        db.odu_boot_output_mask = mask;
        db.odu_boot_dac_atten = 15;
        InputConfig ic = new InputConfig(cfg, false);
        int[] ports = new int[8];
        for (int i = 0; i < 8; i++)
            ports[i] = ic.getInputNum(i);
        db.odu_ports = ports;
        db.odu_css_50494 = 0xFF;
        db.odu_css_50607 = unchecked((int)0xFFFFFFFF);
        for (int i = 0; i < CDbLornerexInternal.UB_MAX; i++)
        {
            // User band i starts at 966 + 36*i MHz, so band 2 is at 1038 MHz.
            db.set_odu_ubx_freq(i, 966 + 36 * i);
            db.set_odu_ubx_group(i, mask);
            db.set_odu_ubx_bandwidth(i, 32);
        }
        return db.serialize();
    }

    public DevInput getDefLOFs(uint configVer, bool wideband)
    {
        // Returns null for a family that add never registered.
        uint key = configVer & 0xFFFFFF00;
        if(wideband) ++key;
        LOFs lofs = default(LOFs);
        if(m_LOFsMap.TryGetValue(key, out lofs))
        {
            return new DevInput(
                new LO((int)lofs.loA.low, (int)lofs.loA.hi),
                new LO((int)lofs.loB.low, (int)lofs.loB.hi)
            );
        }
        return null;
    }

    
    /// <summary>
    /// Result of identification. Answer is true when any query got an answer, Devices holds the
    /// matched catalogue entries, and currentDb is set only when an image was read or loaded.
    /// </summary>
    public class Probe {
        public bool    Answer;
        public bool    DebugFW;
        public bool    DMDU;
        public ushort  BundleCRC;
        public uint    Firmware;
        public uint    Configuration;
        public string  FriendlyName;
        public string  SN;
        public string  HWID;
        public CDevice[] Devices;
        public OS      Os;
        public int     Group;
        public byte    Port;
        public byte[]  currentDb;
        public CFrameQueryOEM OemQuery;
        public CFrameGetCustSerial1 SNFrame;

        public Probe() {
            Answer = false;
            DebugFW = false;
            DMDU = false;
            BundleCRC = 0;
            Firmware = 0;
            Configuration = 0;
            FriendlyName = null;
            SN = null;
            HWID = null;
            Devices = null;
            Os = OS.UNKNOWN;
            Group = 0;
            Port = 0;
            OemQuery = null;
            SNFrame = null;
        }
    }

    /// <summary>
    /// Lists only registered entries that the product mask enables, in catalogue order; the buffer
    /// sized by m_count is trimmed to the number found.
    /// </summary>
    public CDevice[] Devices {
        get {
            CDevice[] temp = new CDevice[m_count];
            int count = 0;
            for (int i = 0; i < m_devices.Length; i++) {
                if (m_devices[i] != null)
                if (Module1.isActiveProduct(m_productMask, i)) {
                    temp[count] = m_devices[i];
                    ++count;
                }
            }
            Array.Resize<CDevice>(ref temp, count);
            GC.KeepAlive(this);
            return temp;
        }
    }

    /// <summary>
    /// Reads the configuration area from address 0 at the full database size after the programmer's
    /// power check. Unlike load(CPic, ...), it sets no readSize and does not identify the device.
    /// </summary>
    public byte[] dump(CPic pic, CProgress.CAtom progress) {
        CDeviceReader.Params p = new CDeviceReader.Params();
        p.Progress = progress;

        if(!pic.DevicePowered)
        {
            Module1.showError("The programmer does not seem to be properly powered\nPlease check the power supply");
            GC.KeepAlive(this);
            return null;
        }

        GC.KeepAlive(this);
        return CDeviceReader.Config(pic, 0, CDBLornerex.Size, p);
    }

    public Probe load(CfgFileData cfgFileData)
    {
        // a text file the parser refused
        if (cfgFileData == null)
            return null;
        // The parsed DLNB goes with the image so that the database is built with it, and a fresh
        // zeroed marker starts identification.
        DLNB dlnb = cfgFileData.dlnb;
        uint[] marker = new uint[152];
        byte[] data = cfgFileData.data;
        return load(data, marker, dlnb);
    }

    /// <summary>
    /// Same as a file load with no DLNB data.
    /// </summary>
    public Probe load(byte[] db) {
        uint[] marker = new uint[152];
        return load(db, marker, null);
    }

    public Probe load(CPic pic, CProgress.CAtom progress) {
        // Succeeds only when the programmer answered, exactly one device was identified and a
        // full-size image came back. The image is copied separately into the probe and into the
        // device so each holds its own buffer, and the device's runtime database and oscillators
        // are rebuilt from it.
        Probe probe = this.probe(pic, progress, true);
        if (probe != null && probe.Answer) {
            CDevice[] devices = probe.Devices;
            if (devices.Length == 1) {
                CDevice device = devices[0];
                CDeviceReader.Params p = new CDeviceReader.Params();
                p.Progress = progress;
                // The device limits how much is actually read, while the buffer is always the full
                // CDBLornerex size.
                p.readSize = (int)device.readSize();
                byte[] img = CDeviceReader.Config(pic, 0, CDBLornerex.Size, p);
                if (img != null && img.Length == CDBLornerex.Size) {
                    probe.currentDb = new byte[CDBLornerex.Size];
                    Array.Copy(img, probe.currentDb, CDBLornerex.Size);
                    device.currentDb = new byte[CDBLornerex.Size];
                    Array.Copy(img, device.currentDb, CDBLornerex.Size);
                    CDBLornerex db = new CDBLornerex(img);
                    device.RuntimeDB = db;
                    device.LOFs = db.Input;
                    GC.KeepAlive(this);
                    return probe;
                } else {
                    Module1.showMessage("Command not supported by this device.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
        }
        return null;
    }
    
    public Probe load(string filename) {
        if(filename == null) return null;
        // The loader is chosen by file extension, ignoring case. .bin and .dsq images carry no
        // DLNB data, and any other extension gives null.
        if(filename.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
        {
            CfgFileData cfgFileData = m_loader.load_txt(filename);
            if (cfgFileData == null) return null;
            return this.load(cfgFileData);
        }
        if (filename.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
        {
            byte[] data = m_loader.load_bin(filename);
            uint[] marker = new uint[152];
            return this.load(data, marker, null);
        }
        if (filename.EndsWith(".dsq", StringComparison.InvariantCultureIgnoreCase))
        {
            byte[] data = m_loader.load_dsq(filename);
            uint[] marker = new uint[152];
            return this.load(data, marker, null);
        }
        return null;
    }
    

    /// <summary>
    /// Reads the identity of the connected device (OEM query, software and configuration version;
    /// with full also serial number, friendly name and HWID) and finds it in the catalogue. The
    /// catalogue device found takes the probed firmware, configuration version and identity.
    /// </summary>
    public Probe probe(CPic pic, CProgress.CAtom progress, bool full) {
        // Each query stands on its own: a failed query leaves its default, and any answer sets
        // Answer. The full queries run only after some answer. With no answer, Configuration stays
        // 0, mark marks nothing and Devices ends up empty, so no device is updated.
        Probe probe = new Probe();

        CFrameQueryOEM oem = new CFrameQueryOEM();
        if (ask(pic, oem, progress)) {
            probe.Answer = true;
            probe.OemQuery = oem;
            // bits 4 to 7 of the PIO byte: the outputs the programmer is connected to
            probe.Group = oem.PIO >> 4;
        }
        CFrameGetSwVersion sw = new CFrameGetSwVersion();
        if (ask(pic, sw, progress)) {
            probe.Answer = true;
            probe.Firmware = sw.Version;
        }
        NXPCollection.CFrameGetCfgVersion cfg = new NXPCollection.CFrameGetCfgVersion();
        if (ask(pic, cfg, progress)) {
            probe.Answer = true;
            probe.Configuration = cfg.Version;
        }
        if (full && probe.Answer) {
            CFrameGetCustSerial1 sn = new CFrameGetCustSerial1();
            if (ask(pic, sn, progress)) {
                probe.SNFrame = sn;
                probe.SN = sn.Formated;
            }
            MyCommLib.CFrameFriendlyName name = new MyCommLib.CFrameFriendlyName();
            if (ask(pic, name, progress))
                probe.FriendlyName = name.Ascii;
            CFrameGetCustFactory1 hwid = new CFrameGetCustFactory1();
            if (ask(pic, hwid, progress))
                probe.HWID = hwid.Ascii;
        }

        // Uses both the firmware and the configuration version here, while image loads pass
        // firmware 0.
        probe.Os = Module1.getOsFromVersions(probe.Firmware, probe.Configuration);
        probe.Devices = findBestDevice(mark(init_marker(), probe.Configuration), probe.Configuration);
        if (probe.Devices.Length == 1) {
            CDevice device = probe.Devices[0];
            device.RuntimeFw = probe.Firmware;
            device.ProdCfg = probe.Configuration;
            device.OemQuery = probe.OemQuery;
            if (full) {
                device.SNFrame = probe.SNFrame;
                device.SN = probe.SN;
                device.HWID = probe.HWID;
                // the LNB family operated by the DMDU keeps its CW tone setup in program memory
                if ((byte)(probe.Configuration >> 8) == 38)
                    device.cwSetup = CDeviceReader.ReadDmduProgCWToneSetup(pic, probe.Configuration);
            }
            // DMDU is copied only from a single identified device; otherwise it stays false.
            probe.DMDU = device.DMDU;
        }
        GC.KeepAlive(this);
        return probe;
    }

    private static bool ask(CPic pic, CFilter frame, CProgress.CAtom progress) {
        // True only when the programmer returned bytes and the frame accepted them with a result
        // of 0.
        byte[] answer = pic.send_frame(frame, progress);
        return answer != null && frame.onAnswer(answer) == 0;
    }

    /// <summary>
    /// Marks the catalogue entries of the family of the configuration version cfg.
    /// </summary>
    private uint[] mark(uint[] marker, uint cfg) {
        // Compares each entry's ProdCfg with cfg above the low byte, so an entry whose ProdCfg is
        // 0x14010501 is marked for cfg 0x14010503. A cfg of 0 marks nothing, and every mark is 1,
        // so all matches tie.
        for (int i = 0; i < m_devices.Length && i < marker.Length; i++) {
            CDevice device = m_devices[i];
            if (device != null && cfg != 0 && ((device.ProdCfg ^ cfg) >> 8) == 0)
                marker[i] = 1;
        }
        return marker;
    }

    /// <summary>
    /// A configuration image (448 bytes, from a file or the programmer) with the catalogue device
    /// it belongs to; that device is configured from it. Null when data is not an image.
    /// </summary>
    public Probe load(byte[] data, uint[] marker, DLNB dlnb) {
        // Only images of exactly the database size are accepted. The device match uses the version
        // stored in the image, and Os is derived from that version with firmware 0.
        if (data == null || data.Length != CDBLornerex.Size)
            return null;
        CDBLornerex db = (dlnb != null) ? new CDBLornerex(data, dlnb) : new CDBLornerex(data);
        Probe probe = new Probe();
        probe.Configuration = db.Version;
        probe.Os = Module1.getOsFromVersions(0, db.Version);
        probe.currentDb = new byte[CDBLornerex.Size];
        Array.Copy(data, probe.currentDb, CDBLornerex.Size);
        probe.Devices = findBestDevice(mark(marker, db.Version), db.Version);
        if (probe.Devices.Length == 1) {
            CDevice device = probe.Devices[0];
            device.currentDb = new byte[CDBLornerex.Size];
            Array.Copy(data, device.currentDb, CDBLornerex.Size);
            device.RuntimeDB = db;
            device.LOFs = db.Input;
        }
        GC.KeepAlive(this);
        return probe;
    }

    /// <summary>
    /// The licensed catalogue entries with the highest mark.
    /// </summary>
    public CDevice[] findBestDevices(uint[] marker) {
        // The first pass finds the highest mark among licensed entries and the second collects
        // every entry holding it. When nothing is marked the result is empty.
        uint best = 0;
        for (int i = 0; i < m_devices.Length && i < marker.Length; i++)
            if (m_devices[i] != null && Module1.isActiveProduct(m_productMask, i) && marker[i] > best)
                best = marker[i];
        List<CDevice> list = new List<CDevice>();
        if (best != 0)
            for (int i = 0; i < m_devices.Length && i < marker.Length; i++)
                if (m_devices[i] != null && Module1.isActiveProduct(m_productMask, i) && marker[i] == best)
                    list.Add(m_devices[i]);
        return list.ToArray();
    }

    /// <summary>
    /// The item whose picture layout an item uses; the item itself when it has its own.
    /// </summary>
    public ushort findBaseItem(ushort item) {
        ushort baseItem;
        return m_baseItemsMap.TryGetValue(item, out baseItem) ? baseItem : item;
    }

    /// <summary>
    /// A database of one configuration version can be converted for a device of the other when
    /// both are of the same chip family (same database layout).
    /// </summary>
    public static bool isCompatibleDevice(uint cfg, uint prodCfg) {
        OS os = Module1.getOsFromVersions(0, cfg);
        return os != OS.UNKNOWN && os == Module1.getOsFromVersions(0, prodCfg);
    }

    /// <summary>
    /// A value of the program's registry key (HKEY_CURRENT_USER\Software\Lornerex\PRIRIRO), 0 when
    /// absent. Read only.
    /// </summary>
    public static uint getRegKeyValue(string name) {
        try {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Lornerex\\PRIRIRO")) {
                object value = (key != null) ? key.GetValue(name) : null;
                if (value is int)
                    return (uint)(int)value;
                if (value is long)
                    return (uint)(long)value;
            }
        } catch (Exception) {
        }
        return 0;
    }

    /// <summary>
    /// The probed device with its factory database, for a file-based factory reset.
    /// </summary>
    public CDevice loadFactory(Probe probe) {
        // Needs exactly one device in the probe, found in the catalogue by reference. Its factory
        // image is built from its ProdCfg and its registered output count and replaces its runtime
        // database.
        if (probe == null || probe.Devices == null || probe.Devices.Length != 1)
            return null;
        CDevice device = probe.Devices[0];
        int index = Array.IndexOf(m_devices, device);
        if (index < 0)
            return null;
        CDBLornerex db = new CDBLornerex(factory(device.ProdCfg, m_outputs[index]));
        device.RuntimeDB = db;
        device.LOFs = db.Input;
        GC.KeepAlive(this);
        return device;
    }

    /// <summary>
    /// Text for a configuration version (the comment of [ODU_VER] in a .txt file).
    /// </summary>
    public static string getDescription(uint version) {
        // Falls back to fixed text when no catalogue entry matches the version.
        CDevice device = Instance().findDevice(version);
        if (device == null)
            return "unknown device";
        return "item " + device.Item + ", " + device.Os;
    }

    /// <summary>
    /// Activation of further products. No key can be verified by this program, so every key is
    /// refused and nothing is stored.
    /// </summary>
    public bool setActivationKey(string key) {
        Module1.showError("The activation key could not be verified");
        return false;
    }

    /// <summary>
    /// Takes the first entry in catalogue order whose RuntimeCfg matches cfgVersion above the low
    /// byte, whatever the product mask; returns null when none matches.
    /// </summary>
    public CDevice findDevice(uint cfgVersion) {
        int i = 0;
        for (; i<m_devices.Length; ++i) {
            CDevice device = m_devices[i];
            if (device != null) {
                if ((device.RuntimeCfg ^ cfgVersion) >> 8 == 0) break;
            }
        }
        if (i>=m_devices.Length) GC.KeepAlive(this);
        return (i<m_devices.Length)? m_devices[i] : null;
    }

    [System.Runtime.CompilerServices.IndexerName("Device")]
    CDevice this[int item] {
        get {
            // Returns the first entry whose Item equals item, ignoring the product mask, or null
            // when none does.
            for (int i = 0, length = m_devices.Length; i < length; ++i) {
                CDevice device = m_devices[i];
                if (device != null) if (device.Item == item) return m_devices[i];
            }
            return null;
        }
    }

    public static uint getProductMask() {
        // Gives 0 when the registry value is absent or unreadable, and that 0 is then passed to
        // Module1.isActiveProduct as the mask.
        return CVersion.getRegKeyValue("mask");
    }

    public static bool checkFullVersion() {
        // Sets both global flags only when the registry value equals this constant; otherwise the
        // flags are left unchanged.
        if (CVersion.getRegKeyValue("dec") == 0xDEC0DEA7) {
            Module1.FULL_VERSION = true;
            Module1.ADVANCED_MODE = true;
            return true;
        }
        return false;
    }

    public static uint[] init_marker() {
        // One zeroed slot for each catalogue index, matching the 152 slots of m_devices.
        uint[] marker = new uint[152];
        return marker;
    }

    public CDevice[] findBestDevice(uint[] marker, uint version) 
    {
        // The result holds at most one entry. With several candidates, the top byte of version is
        // the hardware id (0x14010501 gives 0x14). The first candidate that Module1 reports as
        // default for that id wins, and otherwise the first candidate is kept.
        CDevice[] list = this.findBestDevices(marker);
        if (list.Length > 1) 
        {
            int count = list.Length;
            byte hw_id = (byte)(version >> 24);
            CDevice the_one = list[0];
            
            for (int i = 0; i < count; ++i) 
            {
                if(Module1.IsDefaultDeviceForHardware((ushort)list[i].Item, hw_id))
                {
                    the_one = list[i];
                    break;
                }
            }

            list = new CDevice[1];
            list[0] = the_one;
        }

        GC.KeepAlive(this);
        return list;
    }

    public object getItemImage(int item) {
        // The resource name is the decimal item number, such as "5151"; GetObject returns null
        // when no such resource exists.
        return m_oem.GetObject(""+item);
    }

    public void generatUpdate(string path) 
    {
        // Does nothing when path does not exist or the resources carry no UPDATE_FOLDER name.
        // Otherwise the folder is deleted with its contents and recreated. Each .txt in path
        // becomes a .bin with the same base name inside it and adds one serialized index record.
        // cfg.bin then gets the CRC32 of the index, its length and the index itself. Any exception
        // shows an error, and files written up to that point stay.
        try 
        {
            DirectoryInfo root = new DirectoryInfo(path);
            if(root.Exists)
            {
                string UPDATE_FOLDER;

                UPDATE_FOLDER = (string)m_oem.GetObject("UPDATE_FOLDER");
                if (UPDATE_FOLDER != null)
                {

                    Update update = new Update();
                    ByteBuffer indexer = new ByteBuffer(0);
                    path = path + "\\" + UPDATE_FOLDER;

                    DirectoryInfo New = new DirectoryInfo(path);
                    if(New.Exists)
                        New.Delete(true);
                    root.CreateSubdirectory(UPDATE_FOLDER);

                    FileInfo[] files = root.GetFiles("*.txt");
                    for (int i = 0; i < files.Length; ++i)
                    {
                        FileInfo file = files[i];
                        CfgFileData data = m_loader.load_txt(file.FullName);
                        // Replaces the last three characters, so "a.txt" becomes "a.bin".
                        string bin = file.Name.Substring(0, file.Name.Length - 3) + "bin";
                        update.File = bin;
                        if (data != null)
                        {
                            byte[] buff = data.data;
                            if (buff != null)
                            {
                                // Files whose image is not exactly CDBLornerex.Size are skipped
                                // silently and get no index entry.
                                if (buff.Length == CDBLornerex.Size)
                                {
                                    CDBLornerex db = new CDBLornerex(buff);
                                    if (db != null)
                                    {
                                        update.CRC32 = db.CRC32;
                                        update.Version = db.Version;
                                        update.Name = db.Name;
                                        indexer.PushBack(update.serialize());
                                        string savePath = path + "\\" + update.File;
                                        db.ToBinFile(null, savePath);
                                    }
                                }
                            }
                        }
                    }

                    CSerializer indexObj = new CSerializer();
                    // The CRC32 and the byte length of the records come first, followed by the
                    // records.
                    indexObj.put(Module1.crc32((byte[])indexer));
                    indexObj.put((uint)indexer.Length);
                    indexObj.append((byte[])indexer);
                    BinaryWriter writer = new BinaryWriter(File.Open(path + "\\cfg.bin", FileMode.Create));
                    writer.Write((byte[])indexObj);
                    writer.Close();
                }
            }
        }
        catch (Exception) 
        {
            Module1.showError("Operation failed");
        }
        GC.KeepAlive(this);
    }
}

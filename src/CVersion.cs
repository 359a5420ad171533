using PRIRIRO;
using System;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class CVersion {
    static CVersion m_instance = null;
    public static CVersion Instance() {
        if (m_instance == null) m_instance = new CVersion();
        return m_instance;
    }

    public CDbMapFile m_crcMap;
    ResourceManager m_resources;
    ResourceManager m_oem;

    CDevice[] m_devices;
    int m_count;
    CLoader m_loader;

    uint m_productMask;

    readonly Dictionary<uint, LOFs> m_LOFsMap;
    readonly Dictionary<ushort, ushort> m_baseItemsMap;

    public DevInput getDefLOFs(uint configVer, bool wideband)
    {
        // Clearing the low byte makes every configuration version in one family share a key, so
        // 0x12345678 and 0x123456AB both look up 0x12345600.
        uint key = configVer & 0xFFFFFF00;
        // Wideband variants are stored under the family key plus one, so the same family can hold
        // two LO sets.
        if(wideband) ++key;
        LOFs lofs = default(LOFs);
        if(m_LOFsMap.TryGetValue(key, out lofs))
        {
            return new DevInput(
                new LO((int)lofs.loA.low, (int)lofs.loA.hi),
                new LO((int)lofs.loB.low, (int)lofs.loB.hi)
            );
        }
        // Null means no default LO set is known for this family and band, and callers must handle
        // it.
        return null;
    }

    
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

    public CDevice[] Devices {
        get {
            // Sized to m_count and trimmed below, so m_count must never be smaller than the number
            // of non-null entries, or the write into temp overflows.
            CDevice[] temp = new CDevice[m_count];
            int count = 0;
            for (int i = 0; i < m_devices.Length; i++) {
                if (m_devices[i] != null)
                if (Module1.isActiveProduct(m_productMask, i)) {
                    temp[count] = m_devices[i];
                    ++count;
                }
            }
            // Shrinks the result to the devices that passed the mask, so an empty mask yields a
            // zero-length array rather than null.
            Array.Resize<CDevice>(ref temp, count);
            GC.KeepAlive(this);
            return temp;
        }
    }

    public byte[] dump(CPic pic, CProgress.CAtom progress) {
        CDeviceReader.Params p = new CDeviceReader.Params();
        p.Progress = progress;

        // Reading from an unpowered programmer cannot succeed, so the read is refused up front.
        if(!pic.DevicePowered)
        {
            Module1.amr("The programmer does not seem to be properly powered\nPlease check the power supply");
            GC.KeepAlive(this);
            return null;
        }

        GC.KeepAlive(this);
        return CDeviceReader.Config(pic, 0, CDBLornerex.Size, p);
    }

    public Probe load(CfgFileData cfgFileData)
    {
        DLNB dlnb = cfgFileData.dlnb;
        uint[] marker = new uint[152];
        byte[] data = cfgFileData.data;
        return load(data, marker, dlnb);
    }

    public Probe load(byte[] db) {
        uint[] marker = new uint[152];
        return load(db, marker, null);
    }

    /// <summary>
    /// Only a probe that answered and matched exactly one device is read back; zero or several
    /// candidates return null.
    /// </summary>
    public Probe load(CPic pic, CProgress.CAtom progress) {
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
                // A short or missing image is treated as the device not supporting the read.
                if (img != null && img.Length == CDBLornerex.Size) {
                    // The probe and the device each get their own copy, so changing one later
                    // leaves the other unchanged.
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
                    Module1.ams("Command not supported by this device.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
        }
        return null;
    }
    
    public Probe load(string filename) {
        if(filename == null) return null;
        // The file type is chosen only by extension, ignoring case; any other extension returns
        // null.
        if(filename.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
        {
            CLoader loader = m_loader;
            return this.load(((CLoader)loader).load_txt(filename));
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
    

    public CDevice findDevice(uint cfgVersion) {
        int i = 0;
        for (; i<m_devices.Length; ++i) {
            CDevice device = m_devices[i];
            if (device != null) {
                // Matches when the two versions differ only in the low byte, the same family rule
                // used by getDefLOFs.
                if ((device.RuntimeCfg ^ cfgVersion) >> 8 == 0) break;
            }
        }
        // Returns the first matching entry in array order, or null when none matches.
        if (i>=m_devices.Length) GC.KeepAlive(this);
        return (i<m_devices.Length)? m_devices[i] : null;
    }

    [System.Runtime.CompilerServices.IndexerName("Device")]
    CDevice this[int item] {
        get {
            for (int i = 0, length = m_devices.Length; i < length; ++i) {
                CDevice device = m_devices[i];
                if (device != null) if (device.Item == item) return m_devices[i];
            }
            return null;
        }
    }

    public static uint getProductMask() {
        return CVersion.getRegKeyValue("mask");
    }

    public static bool checkFullVersion() {
        // Full and advanced mode are turned on only when the registry value equals this exact
        // constant.
        if (CVersion.getRegKeyValue("dec") == 0xDEC0DEA7) {
            Module1.FULL_VERSION = true;
            Module1.ADVANCED_MODE = true;
            return true;
        }
        return false;
    }

    public static uint[] init_marker() {
        uint[] marker = new uint[152];
        return marker;
    }

    /// <summary>
    /// When several devices match the marker, only one is kept, so the result never holds more than
    /// one entry.
    /// </summary>
    public CDevice[] findBestDevice(uint[] marker, uint version) 
    {
        CDevice[] list = this.findBestDevices(marker);
        if (list.Length > 1) 
        {
            int count = list.Length;
            // The top byte of the version selects the hardware for the default-device check.
            byte hw_id = (byte)(version >> 24);
            // If no listed device is the default for this hardware, the first candidate is used.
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
        return m_oem.GetObject(""+item);
    }

    public void generatUpdate(string path) 
    {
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
                    // The update folder name comes from the OEM resources, and without it nothing
                    // is generated.
                    path = path + "\\" + UPDATE_FOLDER;

                    DirectoryInfo New = new DirectoryInfo(path);
                    // Any earlier update folder is deleted with all its contents so that stale
                    // .bin files never stay beside the new index.
                    if(New.Exists)
                        New.Delete(true);
                    root.CreateSubdirectory(UPDATE_FOLDER);

                    FileInfo[] files = root.GetFiles("*.txt");
                    for (int i = 0; i < files.Length; ++i)
                    {
                        FileInfo file = files[i];
                        CLoader loader = m_loader;
                        CfgFileData data = loader.load_txt(file.FullName);
                        // Swaps the "txt" extension for "bin", keeping the dot, so "a.txt" becomes
                        // "a.bin".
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

                    // Index layout is the CRC32 of the entries, then their byte length, then the
                    // entries themselves.
                    CSerializer indexObj = new CSerializer();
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
            // Any I/O or parse failure aborts the whole generation with a single message, so the
            // folder may be left partly written.
            Module1.amr("Operation failed");
        }
        GC.KeepAlive(this);
    }
}

/*
 * Runs xUnit checks on the device model and configuration database against a temporary folder and
 * the product mask of the CVersion instance, which is widened through reflection. Each test builds
 * a catalogue device with its factory configuration, then changes its mode, outputs, input or
 * channel list. It writes the result as a .bin, .txt or .dsq file and loads it back through
 * CVersion.load, or runs checkConfig on it. The constructor saves the mask and Dispose restores
 * it, so a test that narrows the mask leaves the others unaffected.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The device model and the configuration database: a configuration created for a catalogue
/// device, setup changes written to the database, the channel checks, and the configuration files.
/// </summary>
public class DeviceModelTests : IDisposable
{
    /// <summary>
    /// Tests change the private mask of this object, so the constructor keeps its old value for
    /// Dispose to put back.
    /// </summary>
    private readonly CVersion m_version = CVersion.Instance();
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so every test object gets its own folder
    /// and files never clash.
    /// </summary>
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));
    private readonly FieldInfo m_mask = typeof(CVersion).GetField("m_productMask", BindingFlags.NonPublic | BindingFlags.Instance);
    private readonly object m_savedMask;

    /// <summary>
    /// xUnit builds a new object for each test, so this setup runs before every test and Dispose
    /// runs after it.
    /// </summary>
    public DeviceModelTests()
    {
        // the licence mask, set by the test: every catalogue entry
        m_savedMask = m_mask.GetValue(m_version);
        m_mask.SetValue(m_version, 0x001F00FFu);
        Directory.CreateDirectory(m_dir);
    }

    public void Dispose()
    {
        // Restores the mask first, so a test that failed partway still hands the original licence
        // to the next one; the folder is then deleted with everything in it.
        m_mask.SetValue(m_version, m_savedMask);
        Directory.Delete(m_dir, true);
    }

    /// <summary>
    /// A catalogue device with its factory configuration (DEV_SELECT, factory reset by file).
    /// </summary>
    private CDevice Factory(int item)
    {
        CVersion.Probe probe = new CVersion.Probe();
        // First throws if the item is absent, which is the case for a device the current mask
        // leaves out.
        probe.Devices = new[] { m_version.Devices.First(d => d.Item == item) };
        return m_version.loadFactory(probe);
    }

    /// <summary>
    /// Leaves only the given channels (frequency, bandwidth) of the current mode, all on output 1.
    /// </summary>
    private static DB_DEV_Config[] Channels(CDevice dev, params int[] freqBw)
    {
        // Works on the live array of the current mode, so the returned entries are the device's
        // own configuration, not a copy.
        DB_DEV_Config[] cfg = dev.CurrentChannelConfig.cfg;
        foreach (DB_DEV_Config c in cfg)
            c.Available = false;
        // Values are read in pairs, and a trailing odd value is ignored: five values give two
        // channels. Entries past the last pair stay unavailable.
        for (int i = 0; i < freqBw.Length / 2; i++)
        {
            cfg[i].Available = true;
            cfg[i].Group = 1;
            cfg[i].Frequency = freqBw[2 * i];
            cfg[i].Bandwidth = freqBw[2 * i + 1];
        }
        return cfg;
    }

    private CDevice Reload(CDevice dev, string ext)
    {
        // Only the three known extensions write a file, and load then reads it back; the test
        // fails unless exactly one device comes out.
        string path = Path.Combine(m_dir, "cfg" + ext);
        if (ext == ".bin") dev.RuntimeDB.ToBinFile(dev, path);
        if (ext == ".txt") dev.RuntimeDB.ToTxtFile(dev, path);
        if (ext == ".dsq") dev.RuntimeDB.ToDsqFile(dev, path);
        CVersion.Probe probe = m_version.load(path);
        Assert.NotNull(probe);
        return Assert.Single(probe.Devices);
    }

    [Fact]
    public void CatalogueDeviceComesWithAConfiguration()
    {
        CDevice dev = Factory(5412);
        Assert.Equal(OS.ENTROPIC, dev.Os);
        Assert.Equal(CDevChannel.MODE.DYNAMIC, dev.Config.Mode);
        Assert.Equal(CDevConfig.OUTPUT.SHARED, dev.Config.Output);
        Assert.Equal(CDevConfig.INPUT.QUATTRO_ABCD, dev.Config.Input);
        Assert.Equal(2, dev.Port.Length);
        Assert.Equal(32, dev.getItemsCount(3));
        Assert.Equal(950, dev.Range.OutFreqMin);
        // The first channel entry is expected to share the device's range object, not a copy of
        // it.
        Assert.Same(dev.Range, dev.CurrentChannelConfig.cfg[0].Range);
        dev.checkConfig(null);
        Assert.False(dev.Errors);
        Assert.False(dev.Warnings);
    }

    [Fact]
    public void StaticIndependentLegacyInputAndDlnbFollowIntoTheDatabase()
    {
        CDevice dev = Factory(5457);
        dev.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.SHARED);
        Channels(dev, 1100, 36, 1300, 36, 1500, 36, 1700, 36);
        // The four channels were all set on output 1 while shared; after the switch to independent
        // outputs, the reload is expected to count two under 1 and two under 2.
        dev.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.INDEPENDENT);
        dev.setInput(CDevConfig.INPUT.QUATTRO_A);
        dev.setLegacy();
        dev.setDlnb();

        CDevice back = Reload(dev, ".bin");
        Assert.Equal(CDevChannel.MODE.FIXED, back.Config.Mode);
        Assert.Equal(CDevConfig.OUTPUT.INDEPENDENT, back.Config.Output);
        Assert.Equal(CDevConfig.INPUT.QUATTRO_A, back.Config.Input);
        Assert.True(back.Config.Legacy);
        Assert.True(back.Config.Dlnb);
        Assert.Equal(2, back.getItemsCount(1));
        Assert.Equal(2, back.getItemsCount(2));
        Assert.Equal(1300m, back.Channel.Fixed.cfg[1].Frequency);

        // back to unicable: the fixed-stacking boot flag goes with it
        back.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.SHARED);
        // Parses the raw database bytes of the reloaded device, so the boot flag is read as it is
        // stored in the image.
        var image = new CDbLornerexInternal();
        image.load(Reload(back, ".bin").currentDb);
        Assert.False(image.odu_boot_fixed_css);
    }

    [Fact]
    public void RemapIsWrittenAsTheStreamMap()
    {
        CDevice dev = Factory(5457);
        dev.setRemap();
        // The map is set directly after remap is turned on, and must come back as the same
        // unsigned value.
        dev.Channel.Dynamic.map = 0x00F0;
        CDevice back = Reload(dev, ".bin");
        Assert.True(back.Config.Remap);
        Assert.Equal(0x00F0u, back.Channel.Dynamic.map);
    }

    [Fact]
    public void ChannelChecksFlagTheBadEntry()
    {
        CDevice bcm = Factory(5457);
        // band edge outside 300..2347 MHz
        DB_DEV_Config[] cfg = Channels(bcm, 1000, 20, 2340, 20);
        bcm.checkConfig(cfg[1]);
        Assert.True(bcm.Errors);
        Assert.Null(cfg[0].Errors);
        Assert.StartsWith("Out of range", cfg[1].Errors);
        // overlap is an error, less than the guard band a warning
        cfg = Channels(bcm, 1000, 20, 1010, 20, 1100, 20, 1122, 20);
        bcm.checkConfig(null);
        Assert.Equal("Overlap with Channel 1", cfg[1].Errors);
        Assert.Null(cfg[2].Errors);
        Assert.NotNull(cfg[3].Warnings);
        // channels on different outputs do not meet
        cfg[1].Group = 2;
        bcm.checkConfig(null);
        Assert.Null(cfg[1].Errors);

        CDevice ent = Factory(5412);
        // Entropic: 34 MHz between user bands, at most four bandwidths
        cfg = Channels(ent, 1000, 10, 1020, 10);
        ent.checkConfig(null);
        Assert.False(ent.Errors);
        Assert.True(ent.Warnings);
        Assert.Contains("34MHz", cfg[1].Warnings);
        // The widths 10, 12, 14 and 16 are four distinct values; the fifth channel reuses 10 and
        // passes, while 18 on the sixth would be a fifth value and is flagged.
        cfg = Channels(ent, 1000, 10, 1100, 12, 1200, 14, 1300, 16, 1400, 10, 1500, 18);
        ent.checkConfig(null);
        Assert.Null(cfg[4].Errors);
        Assert.Contains("maximum 4", cfg[5].Errors);
        Assert.True(ent.Errors);
    }

    [Fact]
    public void ConfigurationFilesLoadBackWithTheSameValues()
    {
        CDevice dev = Factory(5412);
        Channels(dev, 1210, 36, 1420, 36, 1680, 20);
        dev.CurrentChannelConfig.cfg[1].Pin = 7;
        dev.CurrentChannelConfig.cfg[2].Group = 2;
        dev.setInput(CDevConfig.INPUT.WIDEBAND_AB);

        foreach (string ext in new[] { ".bin", ".txt", ".dsq" })
        {
            CDevice back = Reload(dev, ext);
            // The .bin written on the first pass is the reference, so the .txt and .dsq files must
            // load back to the same database bytes.
            Assert.Equal(File.ReadAllBytes(Path.Combine(m_dir, "cfg.bin")), back.currentDb);
            DB_DEV_Config[] cfg = back.Channel.Dynamic.cfg;
            Assert.Equal(3, back.getItemsCount(3));
            Assert.Equal(1420m, cfg[1].Frequency);
            Assert.Equal(7, cfg[1].Pin);
            Assert.Equal(20, cfg[2].Bandwidth);
            Assert.Equal(2, cfg[2].Group);
            // setOutput was never called here; the test expects independent output after the
            // reload, with channel 3 placed on output 2 above.
            Assert.Equal(CDevConfig.OUTPUT.INDEPENDENT, back.Config.Output);
            Assert.Equal(CDevConfig.INPUT.WIDEBAND_AB, back.Config.Input);
            Assert.Equal(10400, back.LOFs.LoA.getLow());
        }
    }

    [Fact]
    public void DlnbFileCarriesTheStaticUserBands()
    {
        CDevice dev = Factory(5997);
        dev.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.SHARED);
        DB_DEV_Config[] cfg = Channels(dev, 1210, 36, 1420, 24);
        cfg[1].Polarization = POLARIZATION.HORIZONTAL;
        cfg[1].Transponder = 12188;
        string bin = Path.Combine(m_dir, "cfg.bin"), lnb = Path.Combine(m_dir, "cfg.lnb");
        dev.RuntimeDB.ToBinFile(dev, bin);
        DLNB dlnb = new DLNB();
        dlnb.sid = 5;
        dlnb.ubid = 9;
        // The bytes of the .bin database are packed into the .lnb file together with the sid and
        // ubid values set just above.
        ParseLib.genDlnbFile(lnb, dlnb, File.ReadAllBytes(bin));

        CRequest req = CRequestParser.Dlnb(CProbeFilter.load(lnb));
        Assert.NotNull(req);
        var frames = new System.Collections.Generic.List<CFilter>();
        // The request's filters form a chain linked by Next, which ends at null.
        for (CFilter f = req.Filter; f != null; f = f.Next)
            frames.Add(f);
        // Expected: one request frame, one configuration frame for each of the two user bands
        // (Packets is 2), then a commit frame.
        Assert.Equal(4, frames.Count);
        CFrameDlnbCfgRequest head = Assert.IsType<CFrameDlnbCfgRequest>(frames[0]);
        Assert.Equal(9, head.Version);
        Assert.Equal(2, head.Packets);
        CFrameDlnbConfig ub = Assert.IsType<CFrameDlnbConfig>(frames[2]);
        Assert.Equal(1, ub.UB);
        Assert.Equal(1420, ub.OutputFreq);
        Assert.Equal(24, ub.Bandwidth);
        Assert.Equal(POLARIZATION.HORIZONTAL, ub.Polarization);
        Assert.Equal(BAND.HIGH, ub.Band);
        Assert.Contains("-12188-H", ub.getTuneProps(0));
        Assert.IsType<CFrameDlnbCommit>(frames[3]);
    }

    [Fact]
    public void DeviceOutsideTheLicenceIsNotOffered()
    {
        string path = Path.Combine(m_dir, "cfg.bin");
        Factory(5412).RuntimeDB.ToBinFile(null, path);
        m_mask.SetValue(m_version, 0x001F00FBu); // all but bit 2, item 5412
        Assert.DoesNotContain(m_version.Devices, d => d.Item == 5412);
        // The file still loads, but its device is dropped, so the probe comes back empty instead
        // of null.
        Assert.Empty(m_version.load(path).Devices);
        // no activation key can be verified: refused, the mask stays
        Module1.MessageHook = (text, buttons) => DialogResult.OK;
        try { Assert.False(m_version.setActivationKey("1234-5678-9ABC")); }
        finally { Module1.MessageHook = null; }
        Assert.Equal(0x001F00FBu, m_mask.GetValue(m_version));
    }

    [Fact]
    public void MalformedTextFileIsRefused()
    {
        CDevice dev = Factory(5412);
        string path = Path.Combine(m_dir, "cfg.txt");
        dev.RuntimeDB.ToTxtFile(dev, path);
        string good = File.ReadAllText(path);

        // Three separate faults, each expected to make load return null: a stray line inside a
        // section, a non-numeric value and an unknown section header.
        File.WriteAllText(path, good.Replace("[ODU_BAND]", "[ODU_BAND]\nthis is no setting"));
        Assert.Null(m_version.load(path));
        File.WriteAllText(path, good.Replace("dac_atten=15", "dac_atten=fifteen"));
        Assert.Null(m_version.load(path));
        File.WriteAllText(path, good.Replace("[ODU_VER]", "[ODU_XYZ]"));
        Assert.Null(m_version.load(path));
    }
}

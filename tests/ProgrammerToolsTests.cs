/*
 * Drives the programmer-side features end to end: each test posts requests to a real CWorker
 * through a CIPC, or lets a screen post them, then checks what the simulated programmer and device
 * hold or report. The constructor resets the simulator, swaps in a product mask through
 * reflection, starts the worker and runs a detection that must find USB. Dispose stops the worker
 * and undoes the link and mask changes, so every test starts from the state this pair sets up. run
 * posts a request chain and blocks on its last Done, while ctl and click reach designer fields and
 * raise Click by reflection, so screens work without being shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PRIRIRO;
using PRIRIRO.GUI;
using Xunit;

/// <summary>
/// Programmer screen, programmer firmware update, device update, Bluetooth and MQTT links: requests
/// go to a real CWorker on the simulated programmer (stubs/), screens are driven through their own
/// handlers without being shown.
/// </summary>
public class ProgrammerToolsTests : IDisposable
{
    private readonly CIPC m_ipc;
    private readonly CWorker m_worker;
    /// <summary>
    /// Holds every ProgrammerInfo the worker's Detection event reports, in arrival order. The
    /// worker fills it from its own thread, and the handler and the reads lock the list.
    /// </summary>
    private readonly List<ProgrammerInfo> m_detections = new List<ProgrammerInfo>();
    /// <summary>
    /// Reaches a private field of CVersion by reflection. The constructor overwrites it and Dispose
    /// writes m_savedMask back, so the test's mask does not outlast the test.
    /// </summary>
    private readonly FieldInfo m_mask = typeof(CVersion).GetField("m_productMask", BindingFlags.NonPublic | BindingFlags.Instance);
    private readonly object m_savedMask;

    public ProgrammerToolsTests()
    {
        SimProgrammer.Instance.Reset();
        // the licence's product mask decides which catalogue devices a probe finds
        m_savedMask = m_mask.GetValue(CVersion.Instance());
        m_mask.SetValue(CVersion.Instance(), 0x001F00FFu);
        m_ipc = new CIPC();
        m_worker = new CWorker(m_ipc);
        m_worker.Detection += pi => { lock (m_detections) m_detections.Add(pi); };
        m_worker.Start();
        // The detection must report USB, so every test starts with the simulated programmer found
        // over USB.
        run(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        Assert.True(detected(IFACE.USB));
    }

    public void Dispose()
    {
        m_worker.Stop();
        // Waits at most 300 × 10 ms = 3 s for the worker thread to end, then goes on either way.
        for (int i = 0; i < 300 && !m_worker.Stopped(); i++)
            Thread.Sleep(10);
        // Drops any Bluetooth or MQTT link a test left open, so no link outlasts the test.
        SimBleAdapter.Instance.loseConnection();
        MqttManager.disconnect(true);
        m_mask.SetValue(CVersion.Instance(), m_savedMask);
    }

    // Posts the request (or chain) and waits for the Done of its last request.
    private CRequest run(CRequest req)
    {
        // The wait is hooked on the chain's tail, and the tail is what run returns, so callers
        // read results from it and not from req.
        CRequest last = req;
        while (last.Next != null)
            last = last.Next;
        var done = new ManualResetEvent(false);
        Action<CRequest> previous = last.Done;
        // The request's own Done still runs first, then the event is set. The 30-second timeout
        // turns a lost answer into a failed assertion instead of a hang.
        last.Done = r => { previous?.Invoke(r); done.Set(); };
        m_ipc.post(req);
        Assert.True(done.WaitOne(30000), "no answer to " + req);
        return last;
    }

    private bool detected(IFACE iface)
    {
        lock (m_detections)
        {
            // The last report for the interface wins, so a connect followed by a loss reads as not
            // detected; null reports are skipped.
            ProgrammerInfo pi = m_detections.LastOrDefault(d => d != null && d.iface == iface);
            return pi != null && pi.detected;
        }
    }

    private static bool waitFor(Func<bool> condition)
    {
        // Polls up to 300 × 50 ms, about 15 s, then evaluates the condition once more, so a
        // condition that turns true during the last sleep still passes.
        for (int i = 0; i < 300 && !condition(); i++)
            Thread.Sleep(50);
        return condition();
    }

    private static T ctl<T>(object owner, string name)
    {
        // Walks up the base types because GetField with NonPublic does not return private fields
        // declared on a base class. A name found nowhere throws ArgumentException carrying that
        // name.
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null)
                return (T)f.GetValue(owner);
        }
        throw new ArgumentException(name);
    }

    // What a mouse click does: the control raises its Click event.
    private static void click(object owner, string button)
    {
        // OnClick is protected on Control, so it is invoked by reflection. This raises Click with
        // no mouse input and no visible window.
        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(ctl<Control>(owner, button), new object[] { EventArgs.Empty });
    }

    private CTabProgrammer programmerTab()
    {
        var tab = new CTabProgrammer();
        // Because run blocks until the answer, each click that raises Request returns only after
        // the worker has handled the request, and checks made right after it see the result.
        tab.Request += (s, r) => run(r);
        return tab;
    }

    private CVersion.Probe probe()
    {
        // A probe without an answer fails here, so later steps can use the firmware, configuration
        // and OS it reports.
        CVersion.Probe p = run(new CRequest(CRequest.TYPE.DEVICE_PROBE)).Probe;
        Assert.True(p != null && p.Answer);
        return p;
    }

    // A .dsq writing one program sector (LZ, mode 5) at address, marked with the device's versions.
    private static string dsq(int address, byte[] sector, CVersion.Probe p)
    {
        byte[] lz = Module1.CompressLZ(sector);
        var text = new StringBuilder();
        // The file starts with a comment line carrying the device's own firmware and configuration
        // versions. Then come 7F 05 with a 24-bit big-endian address, 7F 10 lines of at most 32 LZ
        // bytes, and 7F 20 with the packed length. For 0x5000 the first frame is 7F 05 00 50 00.
        text.AppendLine("; FW " + CStringConverter.firmware(p.Firmware, '.') + " ; DB " + CStringConverter.firmware(p.Configuration, '.'));
        text.AppendLine(hex(new byte[] { 0x7F, 0x05, (byte)(address >> 16), (byte)(address >> 8), (byte)address }));
        for (int i = 0; i < lz.Length; i += 32)
            text.AppendLine(hex(new byte[] { 0x7F, 0x10 }.Concat(lz.Skip(i).Take(32)).ToArray()));
        text.AppendLine(hex(new byte[] { 0x7F, 0x20, (byte)(lz.Length >> 16), (byte)(lz.Length >> 8), (byte)lz.Length }));
        // The name depends only on the address, so two calls with the same address write the same
        // file.
        string path = Path.Combine(Path.GetTempPath(), "programmer-test-" + address.ToString("X") + ".dsq");
        File.WriteAllText(path, text.ToString());
        return path;
    }

    private static string hex(byte[] data)
    {
        return string.Join(" ", data.Select(b => b.ToString("X2")));
    }

    private static byte[] sectorPattern()
    {
        // Builds 600 patterned bytes (0 to 250, repeating) followed by erased 0xFF, a sector that
        // CompressLZ packs into one write.
        byte[] sector = Enumerable.Repeat((byte)0xFF, 4096).ToArray();
        for (int i = 0; i < 600; i++)
            sector[i] = (byte)(i * 7 % 251);
        return sector;
    }

    [Fact]
    public void StatusAppliedOnTheScreenIsWhatTheProgrammerReportsAfterwards()
    {
        var tab = programmerTab();
        ctl<RadioButton>(tab, "radioButton16").Checked = true;   // 18 V
        ctl<RadioButton>(tab, "radioButton17").Checked = true;   // 22 kHz on
        ctl<RadioButton>(tab, "radioButton20").Checked = true;   // loop off
        ctl<RadioButton>(tab, "scanSwitchBtn").Checked = true;
        ctl<NumericUpDown>(tab, "autoStandbyNumericUpDown").Value = 30;
        // Apply posts the status, and a new tab then reads it back, so the checks see what the
        // programmer stored and not the first tab's controls.
        click(tab, "statusApplyBtn");

        var fresh = programmerTab();
        click(fresh, "statusReadBtn");
        Assert.True(ctl<RadioButton>(fresh, "radioButton16").Checked);
        Assert.True(ctl<RadioButton>(fresh, "radioButton17").Checked);
        Assert.True(ctl<RadioButton>(fresh, "radioButton20").Checked);
        Assert.True(ctl<RadioButton>(fresh, "scanSwitchBtn").Checked);
        Assert.Equal(30, ctl<NumericUpDown>(fresh, "autoStandbyNumericUpDown").Value);
        // The read also fills label58 with a value in volts.
        Assert.EndsWith(" V", ctl<Label>(fresh, "label58").Text);
    }

    [Fact]
    public void TimingsAppliedOnTheScreenAreReadBackFromTheProgrammer()
    {
        var tab = programmerTab();
        string[] boxes = { "numericUpDown19", "numericUpDown15", "numericUpDown22", "numericUpDown21", "numericUpDown20" };
        // The values differ in each box, so a read that mixed the boxes up would fail the final
        // array comparison.
        decimal[] values = { 20, 21, 22, 300, 25 };
        for (int i = 0; i < boxes.Length; i++)
            ctl<NumericUpDown>(tab, boxes[i]).Value = values[i];
        click(tab, "button19");          // apply
        click(tab, "button15");          // default values, on the screen only
        // 15 is the default on the screen, while the programmer still holds 20, as the read that
        // follows shows.
        Assert.Equal(15, ctl<NumericUpDown>(tab, boxes[0]).Value);
        click(tab, "button14");          // programmer's values
        Assert.Equal(values, boxes.Select(b => ctl<NumericUpDown>(tab, b).Value).ToArray());
    }

    [Fact]
    public void RestoringProgrammerDefaultsResetsStatusTimingsAndStoredFrames()
    {
        // Moves every setting away from its default first (18 V, scan-switch button, 10-minute
        // standby, timings of 30, a stored reset frame), so each check after setDefault can tell a
        // reset value from an untouched one.
        var sta = new CPic.Status(CPic.CFG.CFG_SET_18V, true, false);
        sta.btnFunction = CPic.BtnFunction.SCAN_SWITCH;
        sta.autoStandbyMin = 10;
        run(new CRequest(CRequest.TYPE.PROGRAMMER_STATUS) { Status = sta });
        run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS) { Timings = new uint[] { 30, 30, 30, 300, 30 } });
        run(new CRequest(CRequest.TYPE.PROGRAMMER_SEND_FRAME) { Filter = new CFrameReset() });

        programmerTab().setDefault();

        CPic.Status now = run(new CRequest(CRequest.TYPE.PROGRAMMER_STATUS)).Status;
        Assert.Equal(CPic.CFG.CFG_SET_13V, now.sta_voltage);
        Assert.False(now.sta_22kHz || now.sta_loop);
        Assert.Equal(CPic.BtnFunction.ON_THE_GO, now.btnFunction);
        Assert.Equal(-1, now.autoStandbyMin);
        Assert.Equal(CTabProgrammer.Default_Timings, run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS)).Timings);
        // A separate CPic opens the driver to read the EEPROM directly; a length of 0 shows the
        // stored reset frame is gone.
        var pic = new CPic();
        Assert.True(pic.initDriver());
        pic.read_firmware();
        Assert.Equal(0, pic.Eeprom.Length);   // no frames stored
    }

    [Fact]
    public void FirmwareUpdateWithTheBundledImageEndsWithTheProgrammerReportingItsVersion()
    {
        // The simulator must not already report 588, or the check after the update would pass
        // without any update.
        Assert.NotEqual(588, SimProgrammer.Instance.Firmware);
        // Only detections that arrive from the update onward are left to match.
        m_detections.Clear();
        run(new CFwUpdateRequest(new CResource().getFwFile()));
        // the bundled image carries 588 (2.76) in its version word
        Assert.Contains(m_detections, pi => pi != null && pi.iface == IFACE.USB && pi.detected && pi.firmware == 588);
    }

    [Fact]
    public void DsqUpdateWritesTheSectorAndASecondPassFindsItsCrcAndSkipsTheWrite()
    {
        CVersion.Probe p = probe();
        byte[] sector = sectorPattern();
        string path = dsq(0x5000, sector, p);

        var tab = new tab_update();
        tab.onRequest += (s, r) => m_ipc.post(r);
        ctl<RichTextBox>(tab, "fileNameTextBox").Text = path;
        tab.onTabVisibleChanged(true);                       // reads the file's versions
        ctl<CheckBox>(tab, "crcCheckBox").Checked = true;
        click(tab, "updateButton");
        RichTextBox status = ctl<RichTextBox>(tab, "statusTextBox");
        // The status box turns green on success and red on failure. Waiting for either, then
        // requiring green, gives a clear failure instead of a timeout.
        Assert.True(waitFor(() => status.BackColor == System.Drawing.Color.LimeGreen || status.BackColor == System.Drawing.Color.Red));
        Assert.Equal(System.Drawing.Color.LimeGreen, status.BackColor);   // PASSED
        // Flash returns the sector as the device now holds it, compared byte for byte with what
        // was packed.
        Assert.Equal(sector, SimProgrammer.Instance.Device.Flash(0x5000, 4096));

        CRequest again = CProbeFilter.load(path);
        // The second pass loads the same file and lets getSectorsCRC put a CSectorCrcChecker on
        // the sector's request. After the run the checker's Next stays null, because the device's
        // CRC already matched and no write was chained.
        new CSectorInfoList(p.Os).getSectorsCRC(again);
        CRequest write = again.Next;                         // the sector's chain, after the list head
        Assert.IsType<PRIRIRO.CSectorCrcChecker>(write.Filter);
        Assert.Equal(0, run(again).ResultCode);
        Assert.Null(write.Filter.Next);                      // the flash already holds it: no write
    }

    [Fact]
    public void UpdateNotCoveringAWholeBlockOfTheDeviceLayoutIsRefused()
    {
        CVersion.Probe p = probe();
        CMemory layout = CMemory.Layout(p.Os);
        // At 0x5000 the single sector is a whole block of this OS's layout and is accepted; at
        // 0x8000 the same sector is only part of a block.
        Assert.True(layout.accept(CProbeFilter.load(dsq(0x5000, sectorPattern(), p))));
        // one sector of the 15-sector firmware block
        Assert.False(layout.accept(CProbeFilter.load(dsq(0x8000, sectorPattern(), p))));
    }

    [Fact]
    public void DsqStoredInTheProgrammerIsReadBackFromItsEeprom()
    {
        string file = dsq(0x5000, sectorPattern(), probe());
        // The expected EEPROM contents are the file's frames, each a length byte followed by its
        // bytes, in file order.
        var data = new List<byte>();                         // the frames as [length][bytes] records
        using (var f = new CDiseqcFile(file))
        {
            for (byte[] line = f.readLine(); line != null; line = f.readLine())
            {
                data.Add((byte)line.Length);
                data.AddRange(line);
            }
        }
        // Debug > Store DSQ in programmer, past its file dialog
        ShellTests.withMainWindow((form, worker) =>
            typeof(Form1).GetMethod("storeDsqFileInProgrammer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { file }));

        var pic = new CPic();
        Assert.True(pic.initDriver());
        pic.read_firmware();
        CPic.CEeprom ee = pic.Eeprom;                        // first byte: number of 256-byte blocks
        // The count byte and the records fill whole 256-byte blocks; for 300 data bytes this gives
        // (301 >> 8) + 1 = 2.
        Assert.Equal(((data.Count + 1) >> 8) + 1, ee.Length);
        var back = new List<byte>();
        // Reads pieces of at most 32 bytes, the last one shorter, until as many bytes as were
        // written have come back.
        while (back.Count < data.Count)
            back.AddRange(ee.read(Math.Min(32, data.Count - back.Count)));
        Assert.Equal(data, back);
    }

    [Fact]
    public void BluetoothScanConnectLoadThenLinkLossFallsBackToUsb()
    {
        uint found = 0;
        // The delegate receives the number of devices the scan finds, and it is unregistered right
        // after the scan. One device must be found, named as the simulated programmer, at index 0.
        int token = BLEDriver.registerDelegate(n => found = n);
        run(new CBTRequest(CRequest.BT_CMD.BT_SCAN_START));
        BLEDriver.unregisterDelegate(token);
        Assert.Equal(1u, found);
        Assert.Equal(SimProgrammer.Instance.Name, Module1.BleGetName(Module1.GetBleScanner(), 0));

        // Connecting by the scanned address must produce a Bluetooth detection.
        run(new CBTRequest(Module1.BleGetAddress(Module1.GetBleScanner(), 0u)));
        Assert.True(detected(IFACE.BLUETOOTH));
        SimProgrammer.Instance.unplug();                     // only the Bluetooth link is left
        try
        {
            // With USB unplugged the load can only go over Bluetooth. The finally block plugs USB
            // back in even if the load fails.
            CVersion.Probe load = run(new CRequest(CRequest.TYPE.DEVICE_LOAD)).Probe;
            Assert.True(load != null && load.Answer);
            Assert.Equal(SimProgrammer.Instance.Device.Config, load.currentDb);
        }
        finally
        {
            SimProgrammer.Instance.plug();
        }

        m_detections.Clear();
        // Losing the link must make the worker fall back to USB by itself: a USB detection
        // arrives, Bluetooth reads as not detected, and a probe works again.
        Assert.True(SimBleAdapter.Instance.loseConnection());
        Assert.True(waitFor(() => detected(IFACE.USB)));
        Assert.False(detected(IFACE.BLUETOOTH));
        probe();
    }

    [Fact]
    public void MqttDialogTakesOnlyAnIdTheRemoteSideKnowsThenProbeLoadFramesAndLogGoThroughIt()
    {
        // the start's detection reports MQTT too: that is what offers it in the Interface menu
        Assert.True(waitFor(() => { lock (m_detections) return m_detections.Any(pi => pi != null && pi.iface == IFACE.MQTT); }));
        var boxes = new List<string>();
        // Every message box is answered OK and its text recorded, so the dialog's error lands in
        // boxes instead of blocking.
        Module1.MessageHook = (text, buttons) => { boxes.Add(text); return DialogResult.OK; };
        try
        {
            ShellTests.onUi(() =>
            {
                using (var dlg = new MqttSelectDevDlg(m_worker))
                {
                    dlg.Show();
                    ctl<TextBox>(dlg, "brokerTextBox").Text = "localhost";
                    ctl<TextBox>(dlg, "devIdTextBox").Text = "NOT-MY-PROGRAMMER";
                    click(dlg, "okBtn");
                    Assert.True(ShellTests.waitFor(() => boxes.Count == 1), "no error for a refused id");
                    Assert.Contains("NOT-MY-PROGRAMMER", boxes[0]);
                    // A refused id leaves the dialog open with no result and no MQTT detection, so
                    // another id can be tried.
                    Assert.True(dlg.Visible && dlg.DialogResult == DialogResult.None);
                    Assert.False(detected(IFACE.MQTT));

                    // The simulated programmer's name is the id the remote side knows.
                    ctl<TextBox>(dlg, "devIdTextBox").Text = SimProgrammer.Instance.Name;
                    click(dlg, "okBtn");
                    Assert.True(ShellTests.waitFor(() => dlg.DialogResult == DialogResult.OK), "not connected");
                }
            });
        }
        finally
        {
            // The hook is cleared even when an assertion fails, so later tests see real message
            // boxes again.
            Module1.MessageHook = null;
        }
        Assert.True(detected(IFACE.MQTT));
        Assert.Equal(SimProgrammer.Instance.Name, MqttManager.getActiveUID());

        // A later programmer detection (Cancel in the dialog asks for one) reports the live link
        // last, so the window's title and menu stay on MQTT.
        run(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        // After the detection and a LIST, the last report must be the live MQTT link and not USB.
        run(new CRequest(CRequest.TYPE.LIST));
        lock (m_detections) Assert.True(m_detections.Last().iface == IFACE.MQTT && m_detections.Last().detected);

        CVersion.Probe p = probe();
        // Load, a raw reset frame and the logger read all go through MQTT; the log must equal the
        // device's sector at LOG_ADDRESS.
        Assert.Equal(SimProgrammer.Instance.Device.Config, run(new CRequest(CRequest.TYPE.DEVICE_LOAD)).Probe.currentDb);
        Assert.Equal(0, run(new CRequest(new CFrameReset())).ResultCode);
        CRequest log = run(new CRequest(CRequest.TYPE.SELFTEST_LOGGER) { Probe = p });
        Assert.Equal(SimProgrammer.Instance.Device.Flash(SimDevice.LOG_ADDRESS, 4096), log.sectorData);

        // Disconnecting clears the active id.
        run(new CMQTTRequest(CRequest.MQTT_CMD.MQTT_DISCONNECT));
        Assert.Null(MqttManager.getActiveUID());
    }
}

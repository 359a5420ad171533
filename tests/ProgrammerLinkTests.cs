/*
 * Runs each programmer link job end to end. Requests go through a CIPC to a started CWorker, which
 * talks to the SimProgrammer singleton and its SimDevice. The test waits for the Done callback on
 * the last request of the chain, then reads the results from the request objects. The constructor
 * resets the simulator, forces the CVersion product mask to 1 through reflection and sends message
 * box texts into m_messages; Dispose stops the worker, resets the simulator and restores both.
 * Most tests call Detect before posting device jobs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The programmer link jobs, each posted to a real CWorker (with its real CPic) that talks to the
/// simulated programmer and device of stubs/.
/// </summary>
[Collection("SimProgrammer")]
public class ProgrammerLinkTests : IDisposable
{
    private readonly CIPC m_ipc = new CIPC();
    private readonly CWorker m_worker;
    private readonly SimDevice m_device;
    /// <summary>
    /// A private CVersion field reached by reflection. Its value is saved in m_savedMask and
    /// restored in Dispose.
    /// </summary>
    private readonly FieldInfo m_mask = typeof(CVersion).GetField("m_productMask", BindingFlags.NonPublic | BindingFlags.Instance);
    private readonly object m_savedMask;
    /// <summary>
    /// Locked on every append, so the hook and Run's timeout message can use it from different
    /// threads.
    /// </summary>
    private readonly StringBuilder m_messages = new StringBuilder();

    /// <summary>
    /// A console for the worker that only records the text written to it, under a lock. This lets
    /// the sniffer test poll Text while the worker writes.
    /// </summary>
    private class TestConsole : CConsole
    {
        private readonly StringBuilder m_text = new StringBuilder();
        public string Text { get { lock (m_text) return m_text.ToString(); } }
        public void write(string str) { lock (m_text) m_text.Append(str); }
        public void writeline(string str) { lock (m_text) m_text.AppendLine(str); }
        public void clear() { }
        public void disconnect() { }
    }

    public ProgrammerLinkTests()
    {
        SimProgrammer.Instance.Reset();
        m_device = SimProgrammer.Instance.Device;
        // The product mask of a licence offering item 5151 (catalogue bit 0), set in test code only.
        m_savedMask = m_mask.GetValue(CVersion.Instance());
        m_mask.SetValue(CVersion.Instance(), 1u);
        // A message box would wait for a click nobody gives: its text is kept instead.
        Module1.MessageHook = (text, buttons) => { lock (m_messages) m_messages.AppendLine(text); return DialogResult.OK; };
        m_worker = new CWorker(m_ipc);
        m_worker.Start();
    }

    public void Dispose()
    {
        m_worker.Stop();
        // Waits up to 200 × 50 ms = 10 s for the worker to stop before the simulator is reset. If
        // the worker has not stopped by then, teardown goes on anyway.
        for (int i = 0; i < 200 && !m_worker.Stopped(); i++)
            Thread.Sleep(50);
        SimProgrammer.Instance.Reset();
        m_mask.SetValue(CVersion.Instance(), m_savedMask);
        Module1.MessageHook = null;
    }

    private CRequest Run(CRequest req)
    {
        // Only the last request in the Next chain gets the Done callback. Run then waits up to 60
        // s, and on a timeout the assertion message shows the request and any message box texts.
        // Results are read from req's own fields, so req itself is returned.
        CRequest last = req;
        while (last.Next != null)
            last = last.Next;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            last.Done = r => done.Set();
            m_ipc.post(req);
            Assert.True(done.Wait(60000), "not done: " + req + " " + m_messages);
        }
        return req;
    }

    private ProgrammerInfo Detect()
    {
        ProgrammerInfo usb = null;
        // Keeps only a detected programmer on the USB interface; other reports and nulls are
        // ignored, and usb stays null if none arrives. The handler is removed after the run, so
        // later detections do not change the result.
        CWorker.DetectionEventHandler handler = pi => { if (pi != null && pi.iface == IFACE.USB) usb = pi; };
        m_worker.Detection += handler;
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        m_worker.Detection -= handler;
        return usb;
    }

    private static CRequest Prog(CRequest frames)
    {
        // Places the frames between entering and leaving programming mode, as three requests
        // inside one request built from an array.
        return new CRequest(new[] { new CRequest(CRequest.TYPE.PROGRAMMER_ENTER_PROG), frames, new CRequest(CRequest.TYPE.PROGRAMMER_LEAVE_PROG) });
    }

    [Fact]
    public void DetectionReportsTheProgrammerAndRaisesLowTimings()
    {
        ProgrammerInfo info = Detect();
        Assert.True(info.detected);
        Assert.Equal(600, info.firmware);
        Assert.Equal("Mar 14 2023 10:21:07", info.buildDate);

        // After a new detection, the values 1, 1 and 1 come back as 15, 100 comes back as 150, and
        // 20 is kept. A timings request with no Timings set gets them filled in.
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS) { Timings = new uint[] { 1, 20, 1, 100, 1 } });
        Detect();
        Assert.Equal(new uint[] { 15, 20, 15, 150, 15 }, Run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS)).Timings);
    }

    [Fact]
    public void ProbeIdentifiesTheDevice()
    {
        Detect();
        CVersion.Probe probe = Run(new CRequest(CRequest.TYPE.DEVICE_PROBE)).Probe;
        Assert.True(probe.Answer);
        Assert.Equal(SimDevice.FIRMWARE, probe.Firmware);
        Assert.Equal(SimDevice.CONFIG_VERSION, probe.Configuration);
        Assert.Equal(OS.ENTROPIC, probe.Os);
        // With the product mask set to 1, the probe lists exactly one device, item 5151.
        Assert.Equal(5151, Assert.Single(probe.Devices).Item);
        Assert.StartsWith(SimDevice.NAME, probe.FriendlyName);
    }

    [Fact]
    public void LoadReadsTheConfigurationIntoTheDevice()
    {
        Detect();
        CDevice device = Assert.Single(Run(new CRequest(CRequest.TYPE.DEVICE_LOAD)).Probe.Devices);
        Assert.Equal(m_device.Config, device.currentDb);
        Assert.NotNull(device.RuntimeDB);
    }

    [Fact]
    public void WrittenConfigurationIsReadBack()
    {
        Detect();
        CDevice device = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD)).Probe.Devices[0];
        CRequest dsq = device.ToDsq("WRITTEN");
        // The configuration image is taken from the dsq chain before it is sent. The read-back
        // must match it byte for byte, including the name.
        byte[] image = CRequestParser.Config(dsq);
        // A ResultCode of 0 on dsq means the chain ran without error.
        Run(Prog(dsq));
        Assert.Equal(0, dsq.ResultCode);

        byte[] back = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD)).Probe.currentDb;
        Assert.Equal(image, back);
        Assert.Equal("WRITTEN", new CDBLornerex(back).Name);
    }

    [Fact]
    public void DumpWritesTheConfigurationToAFile()
    {
        Detect();
        string file = Path.GetTempFileName();
        // The dump writes the device's configuration bytes unchanged to the file named in
        // Filename.
        Run(new CRequest(CRequest.TYPE.DEVICE_DUMP) { Filename = file });
        Assert.Equal(m_device.Config, File.ReadAllBytes(file));
        File.Delete(file);
    }

    [Fact]
    public void SectorIsWrittenReadToAFileAndCleared()
    {
        Detect();
        const int address = 0x30000;
        // Each byte is i / 16, so the 4096-byte sector holds the values 0 to 255, each repeated 16
        // times.
        byte[] data = Enumerable.Range(0, 4096).Select(i => (byte)(i / 16)).ToArray();
        string input = Path.GetTempFileName() + ".bin";
        string output = Path.GetTempFileName();
        File.WriteAllBytes(input, data);
        byte[] enterWriteLz = { 0x7F, 0x05, 0x03, 0x00, 0x00 };

        // The enter-write frame is recognised from raw bytes and passed as Filter. The sector data
        // comes from the .bin file and lands at 0x30000 in the simulated flash.
        Run(new CRequest(CRequest.TYPE.DEVICE_WRITE_SECTOR) { Filter = CProbeFilter.find(enterWriteLz, false), Filename = input });
        Assert.Equal(data, m_device.Flash(address, 4096));

        CFrameReadSector read = new CFrameReadSector();
        read.Offset = address;
        // Reading one sector from offset 0x30000 into a file must give back the written data.
        Run(new CRequest(CRequest.TYPE.DEVICE_READ_SECTOR) { Filter = read, Filename = output, numOfSectors = 1 });
        Assert.Equal(data, File.ReadAllBytes(output));

        // When this short block is given as sectorData instead of a file, all 4096 bytes of the
        // sector are left at 0xFF.
        Run(new CRequest(CRequest.TYPE.DEVICE_WRITE_SECTOR) { Filter = CProbeFilter.find(enterWriteLz, false), sectorData = new byte[] { 0x00, 0xFF, 0x00, 0x9F, 0x7F, 0x01 }, numOfSectors = 1 });
        Assert.All(m_device.Flash(address, 4096), b => Assert.Equal(0xFF, b));
        File.Delete(input);
        File.Delete(output);
    }

    [Fact]
    public void FramesStoredInTheProgrammerLoadBack()
    {
        Detect();
        CDevice device = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD)).Probe.Devices[0];
        CRequest dsq = device.ToDsq("STORED");
        // Only the dsq's filter chain is stored in the programmer. PROGRAMMER_LOAD reads it back
        // into the probe's currentDb, which must equal the image the chain carries.
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_SEND_FRAME) { Filter = dsq.Filter });

        CVersion.Probe loaded = Run(new CRequest(CRequest.TYPE.PROGRAMMER_LOAD)).Probe;
        Assert.Equal("STORED", new CDBLornerex(loaded.currentDb).Name);
        Assert.Equal(CRequestParser.Config(dsq), loaded.currentDb);
    }

    [Fact]
    public void ResetRestartsTheDeviceOrPowerCyclesIt()
    {
        Detect();
        // Boots counts device starts in the simulator, so each reset is checked as one more start.
        int boots = m_device.Boots;
        Assert.Equal(0, Run(new CRequest(CRequest.TYPE.DEVICE_RESET)).ResultCode);
        Assert.Equal(boots + 1, m_device.Boots);

        // Without an answer to the reset frame the programmer switches the supply off and on.
        SimProgrammer.Instance.DeviceAnswers = false;
        // DeviceAnswers stays false for the rest of this test. The next test's constructor and
        // this test's Dispose both reset the simulator.
        Run(new CRequest(CRequest.TYPE.DEVICE_RESET));
        Assert.Equal(boots + 2, m_device.Boots);
    }

    [Fact]
    public void SnifferReportsBusFramesUntilStopped()
    {
        Detect();
        TestConsole console = new TestConsole();
        m_worker.console_add(console);
        // The sniffer runs until it is broken. The bus frame is injected every 50 ms, up to 100
        // times, until the console shows it as a TX line. Break then ends the sniffer, and Done
        // must follow within 10 s.
        CRequest sniffer = new CRequest(CRequest.TYPE.SNIFFER_TASK, true);
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            sniffer.Done = r => done.Set();
            m_ipc.post(sniffer);
            for (int i = 0; i < 100 && !console.Text.Contains("[TX] E0 10 38 F0"); i++)
            {
                SimProgrammer.Instance.BusFrame(new byte[] { 0xE0, 0x10, 0x38, 0xF0 });
                Thread.Sleep(50);
            }
            Assert.Contains("[TX] E0 10 38 F0", console.Text);
            sniffer.Break();
            Assert.True(done.Wait(10000));
        }
        // Passing null removes the test console from the worker.
        m_worker.console_add(null);
    }

    [Fact]
    public void FrameWithoutDeviceAnswerSetsResultCode()
    {
        Detect();
        SimProgrammer.Instance.DeviceAnswers = false;
        // With no device answer, a single frame ends with a nonzero ResultCode.
        Assert.NotEqual(0, Run(new CRequest(new CFrameGetTemperature())).ResultCode);
        // After a failure the chain resumes once at the request that continues on error, then
        // goes on to the last one with the failure's code.
        CRequest last = new CRequest(new CFrameGetTemperature());
        Run(new CRequest(new[] { new CRequest(new CFrameGetTemperature()), new CRequest(new CFrameGetTemperature(), true), last }));
        Assert.NotEqual(0, last.ResultCode);
        SimProgrammer.Instance.DeviceAnswers = true;
        // Once the device answers again, the same frame ends with 0.
        Assert.Equal(0, Run(new CRequest(new CFrameGetTemperature())).ResultCode);
    }
}

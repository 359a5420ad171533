/*
 * Runs scripts, the Self-Test tab, the logger window and the console against the simulated
 * programmer, with a real CWorker behind a CIPC. Screens and direct calls alike go through post,
 * which hooks the tail of each chain and counts open chains in m_pending. Wait pumps the message
 * loop until that count is zero, because screen callbacks come back through the UI thread and may
 * post further requests. The constructor resets the simulator, swaps the product mask, routes
 * message boxes into m_messages and runs a detection; Dispose undoes these. Private state of the
 * screens is reached with the call and field reflection helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Scripts, the Self-Test tab, the logger and the console, driven through the program's own
/// classes and a real CWorker on the simulated programmer and device of stubs/.
/// </summary>
[Collection("SimProgrammer")]
public class SelfTestTests : IDisposable
{
    private readonly CIPC m_ipc = new CIPC();
    private readonly CWorker m_worker;
    /// <summary>
    /// Counts posted chains whose tail has not yet called Done. It changes through Interlocked on
    /// the worker's thread and is read with Volatile.Read in Wait.
    /// </summary>
    private int m_pending;
    private readonly object m_mask;
    private static readonly FieldInfo MASK = typeof(CVersion).GetField("m_productMask", BindingFlags.NonPublic | BindingFlags.Instance);
    /// <summary>
    /// Holds the texts of every message box in order; the hook adds under a lock.
    /// </summary>
    private readonly List<string> m_messages = new List<string>();

    public SelfTestTests()
    {
        SimProgrammer.Instance.Reset();
        // the test's own product mask (the licence leaves it empty on this machine)
        m_mask = MASK.GetValue(CVersion.Instance());
        MASK.SetValue(CVersion.Instance(), 0x001F00FFu);
        m_worker = new CWorker(m_ipc);
        m_worker.Start();
        // Message boxes return OK at once and are recorded, so a script's completed or aborted box
        // becomes something to assert on.
        Module1.MessageHook = (text, buttons) => { lock (m_messages) m_messages.Add(text); return DialogResult.OK; };
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
    }

    public void Dispose()
    {
        m_worker.Stop();
        // Waits up to 200 × 50 ms = 10 s for the worker to stop.
        for (int i = 0; i < 200 && !m_worker.Stopped(); i++)
            Thread.Sleep(50);
        Module1.MessageHook = null;
        MASK.SetValue(CVersion.Instance(), m_mask);
        // Resets again, so the next test does not start from this test's flash.
        SimProgrammer.Instance.Reset();
    }

    // What a screen's Request event does in Form1 (post to the worker), counting the chains
    // not done yet.
    private void post(object sender, CRequest req)
    {
        CRequest last = req;
        while (last.Next != null)
            last = last.Next;
        Action<CRequest> done = last.Done;
        // Counts up before posting; if Done could run first, the count would dip below zero and
        // Wait could return early.
        Interlocked.Increment(ref m_pending);
        // The request's own Done runs before the decrement, so a request it posts through post is
        // counted before this chain leaves the count.
        last.Done = r => { if (done != null) done(r); Interlocked.Decrement(ref m_pending); };
        m_ipc.post(req);
    }

    // Screens marshal their callbacks to the UI thread, so this one pumps while it waits, also
    // for the requests those callbacks post.
    private void Wait()
    {
        // Waits at most 6000 × 10 ms, about 60 s. DoEvents runs the callbacks that screens send to
        // this thread, which may post more chains and keep the count above zero.
        for (int i = 0; i < 6000 && Volatile.Read(ref m_pending) != 0; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        // A chain still open after the wait fails the test here.
        Assert.Equal(0, Volatile.Read(ref m_pending));
        // One more pass handles UI messages queued by the last Done.
        Application.DoEvents();
    }

    private CRequest Run(CRequest req)
    {
        // Unlike ProgrammerToolsTests' run, this returns the head of the chain.
        post(this, req);
        Wait();
        return req;
    }

    private static object call(object o, string method, params object[] args)
    {
        // Only non-public instance members declared on the object's own type are found.
        return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    private static object field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    // A sector written through the program's own sector write (LZ), as the Debug menu does it.
    private void WriteSector(int address, byte[] data)
    {
        // The data goes through a temporary file because DEVICE_WRITE_SECTOR takes a file name.
        // The 7F 05 frame with the 24-bit address selects the filter; 0x30000 gives 7F 05 03 00
        // 00.
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, data);
        byte[] enter = { 0x7F, 0x05, (byte)(address >> 16), (byte)(address >> 8), (byte)address };
        Run(new CRequest(CRequest.TYPE.DEVICE_WRITE_SECTOR) { Filter = CProbeFilter.find(enter, false), Filename = file });
        File.Delete(file);
        // The write is checked against the simulated flash before the test relies on it.
        Assert.Equal(data, SimProgrammer.Instance.Device.Flash(address, data.Length));
    }

    private static string Script(params string[] lines)
    {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, lines);
        return file;
    }

    //////////////////////////////////////////////////////////////////////////
    // Scripts (Debug > Run script)

    [Fact]
    public void ScriptRunsItsBlocksQueriesTheDeviceAndEchoesToItsFile()
    {
        string output = Path.GetTempFileName();
        // $i counts to 3 in the repeat block and $n to 2 in the while block, so only the first if
        // echoes "loops 3 2". diseqc and db leave their answers in $return. Text after ';' is a
        // comment.
        string script = Script(
            "file " + output,
            "$i = 0",
            "repeat 3",
            "  $i = $i + 1",
            "end",
            "$n = 0",
            "while $n < 2 ; loops twice",
            "  $n = $n + 1",
            "end",
            "if $i == 3",
            "  echo loops $i $n",
            "end",
            "if $i != 3",
            "  echo wrong",
            "end",
            "diseqc 0x7D 0x08 ; frequency of UB2",
            "echo ub2 $return",
            "db load",
            "db frequency 1 1",
            "echo db $return");
        Run(new CRequest(CRequest.TYPE.SCRIPT) { Filename = script });

        string text = File.ReadAllText(output);
        Assert.Contains("loops 3 2", text);
        Assert.DoesNotContain("wrong", text);
        Assert.Contains("ub2 1420", text);
        Assert.Contains("db 1210", text);
        // Exactly one message box shows that nothing was reported along the way.
        Assert.Equal(new[] { "Script completed" }, m_messages);
        File.Delete(script);
        File.Delete(output);
    }

    [Fact]
    public void ScriptWithABadLineReportsTheLineAndAborts()
    {
        string output = Path.GetTempFileName();
        // The output file is deleted first, so its absence afterwards shows that not even the
        // first echo ran and the script was rejected before any line executed.
        File.Delete(output);
        string script = Script("file " + output, "echo before", "bogus 1 2", "echo after");
        Run(new CRequest(CRequest.TYPE.SCRIPT) { Filename = script });

        Assert.Equal(2, m_messages.Count);
        // The report names the script file and the 1-based number of the bad line.
        Assert.Equal("File " + script + "\nInvalid request at line 3", m_messages[0]);
        Assert.Equal("Script aborted", m_messages[1]);
        Assert.False(File.Exists(output)); // nothing ran
        File.Delete(script);
    }

    [Fact]
    public void FileLinesSwitchTheLogWhenReachedAndExitAndDumpMayRepeat()
    {
        string first = Path.GetTempFileName(), second = Path.GetTempFileName();
        // A file line with an unreachable path does not abort the script, and echoes while it is
        // current reach neither log. dump writes the variables, so "$a = 7" lands in second. The
        // exit inside the false if is skipped, the last exit ends the run, and "never" is not
        // reached.
        string script = Script(
            "file " + first,
            "echo one",
            "dump",
            "file /nonexistent/dir/log.txt",
            "echo lost",
            "file " + second,
            "$a = 7",
            "dump",
            "if $a == 0",
            "  exit",
            "end",
            "echo two",
            "exit",
            "echo never");
        Run(new CRequest(CRequest.TYPE.SCRIPT) { Filename = script });

        string one = File.ReadAllText(first), two = File.ReadAllText(second);
        Assert.Contains("one", one);
        Assert.DoesNotContain("lost", one + two);
        Assert.Contains("$a = 7", two);
        Assert.Contains("two", two);
        Assert.DoesNotContain("never", two);
        File.Delete(script);
        File.Delete(first);
        File.Delete(second);
    }

    //////////////////////////////////////////////////////////////////////////
    // Self-Test tab

    // The tab's controls as the designer would give them to Form1.
    private CTabDevSelftest Tab(Form form)
    {
        // Fills every Data control the tab uses, with the ranges the tests need; the spectrum
        // defaults to 1200 samples from 950 to 2150.
        CTabDevSelftest.Data d = new CTabDevSelftest.Data();
        d.panel = new Panel { Dock = DockStyle.Fill };
        d.plot = new Panel { Size = new System.Drawing.Size(600, 300) };
        d.modeBurnIn = new RadioButton();
        d.modeLTL = new RadioButton();
        d.modeSpectrum = new RadioButton();
        d.burnInRun.panel = new Panel();
        d.burnInRun.delay = new CheckBox();
        d.burnInRun.halt = new CheckBox();
        d.burnInRun.pattern_all = new RadioButton();
        d.burnInRun.pattern_seq = new RadioButton();
        d.burnInRun.duration = new NumericUpDown { Minimum = 1, Maximum = 2044 };
        d.burnInRun.errors = new NumericUpDown { Maximum = 7 };
        d.burnInRun.start = new Button();
        d.burnInRun.stop = new Button();
        d.burnInStatus.panel = new Panel();
        d.ltlStatus.panel = new Panel();
        d.ltlStatus.hours = new Label();
        d.ltlStatus.reboot = new Label();
        d.ltlStatus.Tmin = new Label();
        d.ltlStatus.Tmax = new Label();
        d.ltlStatus.update = new Button();
        CTabDevSelftest.Data.SpectrumRun s = d.spectrumRun;
        s.panel = new Panel();
        s.freq_start = new NumericUpDown { Maximum = 4095, Value = 950 };
        s.freq_stop = new NumericUpDown { Maximum = 4095, Value = 2150 };
        s.samples = new NumericUpDown { Minimum = 16, Maximum = 4096, Value = 1200 };
        s.FFT = new NumericUpDown { Maximum = 100, Value = 1 };
        s.wideband = new CheckBox();
        s.band = new GroupBox();
        s.sat_A = new RadioButton { Checked = true };
        s.sat_B = new RadioButton();
        s.sat_C = new RadioButton();
        s.sat_D = new RadioButton();
        s.vertical = new RadioButton { Checked = true };
        s.horizontal = new RadioButton();
        s.low = new RadioButton { Checked = true };
        s.high = new RadioButton();
        s.start = new Button();
        d.display.panel = new Panel();
        foreach (CTabDevSelftest.Data.Display.Scale scale in new[] { d.display.Xscale, d.display.Yscale })
        {
            // Setting fields through the foreach variable compiles only because Scale is a class,
            // so the changes land in Xscale and Yscale themselves.
            scale.axis = new CheckBox { Checked = true };
            scale.autoscale = new CheckBox { Checked = true };
            scale.origin = new NumericUpDown();
            scale.graduation = new NumericUpDown();
            scale.step = new NumericUpDown();
            scale.min = new NumericUpDown();
            scale.max = new NumericUpDown();
        }
        d.panel.Controls.Add(d.plot);
        form.Controls.Add(d.panel);
        CTabDevSelftest tab = new CTabDevSelftest(new CResource(), d);
        tab.Request += post;
        // Showing the form creates the controls' window handles, so calls sent to them from other
        // threads can run.
        form.Show();
        return tab;
    }

    private static readonly byte[] BURN_IN_HEADER = { 0x01, 0x01, 0x00, 0x0A, 0x01, 0x01, 0x00, 0x0A }; // set, run, 10 min

    private static byte[] burnInRecord(int samples)
    {
        // Each sample is a temperature byte and then a flag byte, with 0xFE at the third sample
        // marking the reboot. With 10 samples the temperatures run 30 to 39.
        List<byte> data = new List<byte>(BURN_IN_HEADER);
        for (int i = 0; i < samples; i++)
        {
            data.Add((byte)(30 + i));               // temperature
            data.Add((byte)(i == 2 ? 0xFE : 0xFF)); // one reboot at the third sample
        }
        return data.ToArray();
    }

    [Fact]
    public void BurnInReadFillsThePlotAndExportsItsCsv()
    {
        ShellTests.onUi(() =>
        {
            WriteSector(0x1000, burnInRecord(10)); // Entropic burn in block
            using (Form form = new Form())
            {
                CTabDevSelftest tab = Tab(form);
                CTabDevSelftest.Data data = (CTabDevSelftest.Data)field(tab, "m_data");
                data.modeBurnIn.Checked = true;
                ((PRIRIRO.SelfTestButtons)field(tab, "m_buttons")).read.PerformClick();
                Wait();

                CBurnIn.Samples samples = (CBurnIn)field(tab, "m_burnIn");
                Assert.Equal(10, samples.Count);
                // Sample i has temperature 30 + i, so index 9 reads 39, and samples[2] is 1 for
                // the reboot.
                Assert.Equal(39, samples.get_Temperature(9));
                Assert.Equal(1, samples[2]);
                // The duration comes from the header's 10-minute field.
                Assert.Equal(10, ((CBurnIn.Command)(CBurnIn)field(tab, "m_burnIn")).Duration);

                string csv = Path.GetTempFileName();
                call(tab, "exportBurnIn", csv);
                string[] lines = File.ReadAllLines(csv);
                Assert.Equal(11, lines.Length);
                Assert.Equal("2,32,1", lines[3]);
                File.Delete(csv);
            }
        });
    }

    [Fact]
    public void StartedBurnInReportsItsStatusAndWritesItsSamples()
    {
        ShellTests.onUi(() =>
        {
            using (Form form = new Form())
            {
                CTabDevSelftest tab = Tab(form);
                CTabDevSelftest.Data data = (CTabDevSelftest.Data)field(tab, "m_data");
                data.modeBurnIn.Checked = true;
                data.burnInRun.duration.Value = 5;
                data.burnInRun.start.PerformClick();
                Wait();
                // Advances the simulated device 3 minutes of a 5-minute run. The status then
                // reports 3 minutes, not completed, and a read finds 3 samples.
                SimProgrammer.Instance.Device.Elapse(TimeSpan.FromMinutes(3));
                ((PRIRIRO.BurnInStatusControl)field(tab, "m_burnInStatusCntrl")).updateBtn.PerformClick();
                Wait();

                MyCommLib.CNvramBurnInStatus status = (MyCommLib.CNvramBurnInStatus)field(tab, "m_burnInStatus");
                Assert.True(status.Set && !status.Completed);
                Assert.Equal(3, status.Time);

                ((PRIRIRO.SelfTestButtons)field(tab, "m_buttons")).read.PerformClick();
                Wait();
                CBurnIn.Samples samples = (CBurnIn)field(tab, "m_burnIn");
                Assert.Equal(3, samples.Count);
                Assert.Equal(5, ((CBurnIn.Command)(CBurnIn)field(tab, "m_burnIn")).Duration);
            }
        });
    }

    [Fact]
    public void SavedBurnInFileLoadsBackByDrop()
    {
        ShellTests.onUi(() =>
        {
            string file = Path.GetTempFileName();
            // The record holds four samples plus a trailing 0xFF 0xFF pair. The test expects four
            // samples, so that pair adds none, and the last temperature is 30 + 3.
            File.WriteAllBytes(file, burnInRecord(4).Concat(new byte[] { 0xFF, 0xFF }).ToArray());
            using (Form form = new Form())
            {
                CTabDevSelftest tab = Tab(form);
                ((CTabDevSelftest.Data)field(tab, "m_data")).modeBurnIn.Checked = true;
                DataObject drop = new DataObject(DataFormats.FileDrop, new[] { file });
                // The drop carries the file path as FileDrop data and a null sender, as a drag
                // from the shell would.
                call(tab, "onDragDrop", null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

                CBurnIn.Samples samples = (CBurnIn)field(tab, "m_burnIn");
                Assert.Equal(4, samples.Count);
                Assert.Equal(33, samples.get_Temperature(3));
                // After a load the save button is enabled.
                Assert.True(((PRIRIRO.SelfTestButtons)field(tab, "m_buttons")).save.Enabled);
            }
            File.Delete(file);
        });
    }

    private static byte[] ltlLog(int hours, int samples)
    {
        // hours in the top 18 bits, Tmin code 40 (26 C), Tmax code 50 (46 C)
        List<byte> data = new List<byte> { (byte)(hours >> 10), (byte)(hours >> 2), (byte)((hours << 6) | 20), 50, 0, 0, 0, 0 };
        for (int i = 0; i < samples; i++)
        {
            // The temperature code sits one bit up. Codes 40 to 44 give the 26 to 34 degrees
            // asserted below, 2 degrees per code.
            data.Add((byte)((40 + i) << 1)); // temperature code 40 + i
            data.Add(0x3F);                  // 3 channelizers, no reboot
        }
        return data.ToArray();
    }

    [Fact]
    public void LongTermLogReadFillsThePlotAndExportsItsCsv()
    {
        ShellTests.onUi(() =>
        {
            WriteSector(0x30000, ltlLog(100, 5)); // Entropic LTL block
            using (Form form = new Form())
            {
                CTabDevSelftest tab = Tab(form);
                ((CTabDevSelftest.Data)field(tab, "m_data")).modeLTL.Checked = true;
                ((PRIRIRO.SelfTestButtons)field(tab, "m_buttons")).read.PerformClick();
                Wait();

                // sorted by hours: the erased sectors of the LTL area come after the written one
                CLongTermLog log = ((CLongTermLog[])field(tab, "m_ltl"))[0];
                Assert.Equal(100, log.Hours);
                Assert.Equal(5, log.GetSamples().Count);
                Assert.Equal(26, log.GetSamples().MinTemperature);
                Assert.Equal(34, log.GetSamples().MaxTemperature);

                string csv = Path.GetTempFileName();
                call(tab, "exportLongTermLog", csv);
                string[] lines = File.ReadAllLines(csv);
                Assert.Equal(6, lines.Length);
                // The last of 5 samples is 4 hours after the header's 100. It has code 44, which
                // is 34 degrees, 3 channelizers and no reboot.
                Assert.Equal("104,34,3,0", lines[5]);
                File.Delete(csv);
            }
        });
    }

    [Fact]
    public void LongTermLogFileWithoutAValidHeaderIsNotLoaded()
    {
        ShellTests.onUi(() =>
        {
            string empty = Path.GetTempFileName();
            string shortFile = Path.GetTempFileName();
            File.WriteAllBytes(shortFile, new byte[] { 1, 2, 3 });
            using (Form form = new Form())
            {
                CTabDevSelftest tab = Tab(form);
                ((CTabDevSelftest.Data)field(tab, "m_data")).modeLTL.Checked = true;
                // Neither an empty file nor a 3-byte one, shorter than the 8-byte header, may set
                // m_ltl.
                call(tab, "loadFile", empty);
                call(tab, "loadFile", shortFile);
                Assert.Null(field(tab, "m_ltl"));
            }
            File.Delete(empty);
            File.Delete(shortFile);
        });
    }

    [Fact]
    public void SpectrumReadFillsThePlotAndExportsItsCsv()
    {
        ShellTests.onUi(() =>
        {
            using (Form form = new Form())
            {
                CTabDevSelftest tab = Tab(form);
                CTabDevSelftest.Data data = (CTabDevSelftest.Data)field(tab, "m_data");
                data.modeSpectrum.Checked = true;
                // 16 is the lowest sample count the control allows, which keeps the capture short.
                data.spectrumRun.samples.Value = 16;
                data.spectrumRun.start.PerformClick(); // probe, then the capture run
                Wait();
                ((PRIRIRO.SelfTestButtons)field(tab, "m_buttons")).read.PerformClick();
                Wait();

                CSpectrum.Samples samples = (CSpectrum)field(tab, "m_spectrum");
                Assert.Equal(16, samples.Count);

                string csv = Path.GetTempFileName();
                call(tab, "exportSpectrum", csv);
                string[] lines = File.ReadAllLines(csv);
                // The CSV has a header line plus 16, and the first and last data lines carry the
                // start and stop frequencies, 950 and 2150.
                Assert.Equal(17, lines.Length);
                Assert.Equal("950," + samples[0], lines[1]);
                Assert.Equal("2150," + samples[15], lines[16]);
                File.Delete(csv);
            }
        });
    }

    //////////////////////////////////////////////////////////////////////////
    // Logger and console

    [Fact]
    public void LoggerReadsAndClearsTheDeviceLog()
    {
        ShellTests.onUi(() =>
        {
            // A temperature request gives the device log an entry to show.
            Run(new CRequest(new CFrameGetTemperature())); // logged by the device
            using (Form form = new Form())
            {
                LoggerForm logger = new LoggerForm();
                logger.Dock = DockStyle.Fill;
                form.Controls.Add(logger);
                logger.Request += post;
                form.Show();
                RichTextBox text = (RichTextBox)field(logger, "m_text");

                // openWnd posts a read of the log, and the frame sent for the temperature request
                // appears as a TX line.
                logger.openWnd();
                Wait();
                Assert.True(logger.Visible);
                Assert.Contains("TX0(04): 91 04 5A EF", text.Text);

                ((Button)field(logger, "m_clearLog")).PerformClick();
                // The clear posts a clear and then a read, and both must be answered before the
                // text is checked.
                Wait(); // the clear and the read that follows it
                Assert.DoesNotContain("91 04 5A EF", text.Text);
            }
        });
    }

    [Fact]
    public void ConsoleShowsWhatTheProgrammerLogs()
    {
        ShellTests.onUi(() =>
        {
            using (PRIRIRO.Log console = new PRIRIRO.Log())
            {
                console.Show();
                // The console is attached just before the probe and detached before reading, so
                // later output stays out of the checked text.
                m_worker.console_add(console);
                Run(new CRequest(CRequest.TYPE.DEVICE_PROBE));
                m_worker.console_add(null);
                string text = ((RichTextBox)field(console, "richTextBox1")).Text;
                Assert.Contains("Process request: Device Identification", text);
                Assert.Contains("[DSQ] Answer: A9 06 01", text); // the device's OEM answer
            }
        });
    }

    //////////////////////////////////////////////////////////////////////////

    [Fact]
    public void RleOfARunAtTheEndDoesNotOverrun()
    {
        Assert.Null(CRle.encode(new byte[] { 1, 1, 2 })); // not shorter: written uncompressed
        byte[] data = { 1, 2, 3, 3, 3, 3, 3, 3 };
        // The run of six 3s reaches the last byte, so the encoder must stop at the end of the
        // input, and decoding must give the input back.
        Assert.Equal(data, CRle.decode(CRle.encode(data)));
    }
}

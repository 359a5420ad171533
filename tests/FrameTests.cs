/*
 * Exercises the frame layer. Each test builds a frame object or raw bytes, passes the bytes
 * through CProbeFilter.find to get the matching frame class back, and feeds replies to onAnswer.
 * There 0 means the reply was accepted and -1 that it was rejected, after which the parsed fields
 * are checked. Frame bytes are read from the CPic.Frame send buffer, and properties are set
 * through TypeDescriptor as the frame generator does. Two tests change the process-wide Module1
 * statics FULL_VERSION and MessageHook, and the last one drives the frame generator panel on its
 * own STA thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PRIRIRO;
using Xunit;

/// <summary>
/// Frames built, recognised by CProbeFilter and checking their replies; the frame generator
/// panel driven through its controls.
/// </summary>
public class FrameTests
{
    /// <summary>
    /// The cast to CPic.Frame means a filter that is not a frame throws InvalidCastException rather
    /// than returning null.
    /// </summary>
    private static byte[] bytes(CFilter f) { return ((CPic.Frame)f).send; }
    /// <summary>
    /// Searches the whole control tree below root by name and takes the first match. A missing name
    /// throws IndexOutOfRangeException, and a control of another type throws InvalidCastException.
    /// </summary>
    private static T ctl<T>(Control root, string name) where T : Control { return (T)root.Controls.Find(name, true)[0]; }

    // The frame generator edits properties through TypeDescriptor, like this.
    private static object prop(object f, string name) { return TypeDescriptor.GetProperties(f)[name].GetValue(f); }
    /// <summary>
    /// A name with no property descriptor yields a null descriptor, so both overloads then throw
    /// NullReferenceException instead of failing an assertion.
    /// </summary>
    private static void prop(object f, string name, object v) { TypeDescriptor.GetProperties(f)[name].SetValue(f, v); }

    [Fact]
    public void CrcFrameIsBuiltRecognisedAndChecksItsReply()
    {
        // Here 7 equals 1 + 4 + 2 + 0. A count larger than the buffer gives 0 rather than reading
        // past the data.
        Assert.Equal(7, CCrcFrame.checksum(new byte[] { 1, 4, 2, 0 }, 4));
        Assert.Equal(0, CCrcFrame.checksum(new byte[] { 1, 4 }, 5)); // count past the data

        var get = new CFrameGetTemperature();
        // Typing the same first three bytes into the frame generator, with its crc button, gives
        // EF as the last byte in the last test.
        Assert.Equal(new byte[] { 0x91, 0x04, 0x5A, 0xEF }, bytes(get));
        // With false as the second argument, find returns the specific frame class for these
        // bytes.
        var found = CProbeFilter.find(bytes(get), false);
        Assert.IsType<CFrameGetTemperature>(found);

        // The two replies differ only in their last byte. With 0xA3 the reply is accepted and 42
        // is read as the temperature. With 0xA4 it is rejected and the temperature goes to
        // INVALID_TEMPERATURE, so a failed check does not leave the earlier reading behind.
        Assert.Equal(0, found.onAnswer(new byte[] { 0x74, 0x05, 42, 0, 0xA3 }));
        Assert.Equal(42, ((CFrameGetTemperature)found).Temperature);
        Assert.Equal(-1, found.onAnswer(new byte[] { 0x74, 0x05, 42, 0, 0xA4 }));
        Assert.Equal(CFrameGetTemperature.INVALID_TEMPERATURE, ((CFrameGetTemperature)found).Temperature);

        // a UniFiber reply ends in its CRC, high byte first; its temperature byte is signed
        var dtt = new CUniFiberGetExtDTTStateFrame();
        // Byte 4 holds 0xFB, which is -5 when read as a signed byte. Bytes 10 and 11 stay zero
        // until the CRC over the first ten bytes is written into them.
        byte[] reply = { 0, 0, 8, 1, 0xFB, 0, 0, 0, 0, 0, 0, 0 };
        ushort crc = UIFunctions.checksum(reply, 10);
        reply[10] = (byte)(crc >> 8);
        reply[11] = (byte)crc;
        Assert.Equal(0, dtt.onAnswer(reply));
        Assert.Equal(-5, dtt.Temperature);
    }

    [Fact]
    public void UnicableIFramesAndTheirPinVariantsAreToldApart()
    {
        // The third byte picks the plain form (0x5A) or the PIN form (0x5C, one byte longer). The
        // fourth byte picks off (0x40) or a channel change (0x45). ToString adds (PIN) for the PIN
        // form.
        Assert.Equal("[EN50494] Channel OFF", CProbeFilter.find(new byte[] { 0xE0, 0x00, 0x5A, 0x40, 0x00 }, false).ToString());
        Assert.Equal("[EN50494] Channel Change", CProbeFilter.find(new byte[] { 0xE0, 0x00, 0x5A, 0x45, 0x34 }, false).ToString());
        Assert.Equal("[EN50494] Channel OFF (PIN)", CProbeFilter.find(new byte[] { 0xE0, 0x00, 0x5C, 0x40, 0x00, 0x12 }, false).ToString());
    }

    /// <summary>
    /// Set by onFrequency when the frame raises its Freq event; it holds the user band and the
    /// frequency in MHz.
    /// </summary>
    private int[] m_frequency;
    private void onFrequency(int ub, int mhz) { m_frequency = new[] { ub, mhz }; }

    [Fact]
    public void UnicableIIFrequencyQueryParsesItsReplyAndRejectsAnotherBand()
    {
        // The user band sits in bits 3 and up of the second byte, so 2 << 3 = 16 selects band 2.
        CFilter f = CProbeFilter.find(new byte[] { 0x7D, 2 << 3 }, false);
        Assert.Equal("CFrameUbFreq", f.GetType().Name);
        // The frame class is reached only through reflection here. The private onFrequency is
        // therefore bound to the Freq event with Delegate.CreateDelegate, using the event's own
        // handler type.
        var ev = f.GetType().GetEvent("Freq"); // the status tab's subscription
        ev.AddEventHandler(f, Delegate.CreateDelegate(ev.EventHandlerType, this, GetType().GetMethod("onFrequency", BindingFlags.NonPublic | BindingFlags.Instance)));

        // word 0x44E = 1102, plus the 100 MHz offset
        Assert.Equal(0, f.onAnswer(new byte[] { 0x74, (2 << 3) | 0x04, 0x4E }));
        // The 0x04 in the low three bits of the second byte forms the high part of the word: (4 <<
        // 8) | 0x4E = 1102. The event then reports band 2 and 1202 MHz.
        Assert.Equal(new[] { 2, 1202 }, m_frequency);
        // A reply for band 3 is refused with WRONG_UB_ERROR. A first byte of 0x75, or a reply cut
        // to two bytes, gives -1.
        Assert.Equal(CFilter.WRONG_UB_ERROR, f.onAnswer(new byte[] { 0x74, 3 << 3, 0x4E }));
        Assert.Equal(-1, f.onAnswer(new byte[] { 0x75, 2 << 3, 0x4E }));
        Assert.Equal(-1, f.onAnswer(new byte[] { 0x74, 2 << 3 }));
    }

    [Fact]
    public void UnicableIITuningKeepsTheTransponderWhenTheLoChanges()
    {
        CFilter f = CProbeFilter.find(new byte[] { 0x70, 0x0C, 0x7E, 0x00 }, false);
        prop(f, "Transponder", 11000);
        // The channel word is the low three bits of byte 1 followed by all of byte 2, so 1150 = (4
        // << 8) | 0x7E.
        Assert.Equal(1150, ((bytes(f)[1] & 7) << 8) | bytes(f)[2]); // 11000 - 9750 - 100
        // With the lower LO at 10000, the same transponder gives 11000 - 10000 - 100 = 900.
        // Transponder still reads 11000, so the word is rebuilt from the kept transponder.
        prop(f, "Lo", new LO(10000, 10600));
        Assert.Equal(900, ((bytes(f)[1] & 7) << 8) | bytes(f)[2]);
        Assert.Equal(11000, prop(f, "Transponder"));
    }

    [Fact]
    public void NvramConfigWriteTakesEveryByteOnceAndReadChecksItsReply()
    {
        byte[] db = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
        // Without compression the 40 bytes become a chain: a head frame with zero fields, data
        // frames of up to 16 bytes each, and a tail frame whose last byte holds the total, 40.
        CFilter f = CDeviceWriter.Config(COMPRESSION.COMPRESSION_NONE, db).Filter;
        Assert.Equal(new byte[] { 0x7F, 0x00, 0, 0, 0 }, bytes(f));
        var written = new System.Collections.Generic.List<byte>();
        var chunks = new System.Collections.Generic.List<int>();
        // The loop starts after the head and stops on the frame whose Next is null, which leaves
        // the tail in f for the check after the loop.
        for (f = f.Next; f.Next != null; f = f.Next)
        {
            Assert.Equal(new byte[] { 0x7F, 0x10 }, bytes(f).Take(2));
            Assert.Same(f.GetType(), CProbeFilter.find(bytes(f), false).GetType());
            // getWriteData appends each frame's payload in chain order. The collected list must
            // equal the source exactly once: 16 + 16 + 8 = 40.
            f.getWriteData(written);
            chunks.Add(bytes(f).Length - 2);
        }
        Assert.Equal(new[] { 16, 16, 8 }, chunks);
        Assert.Equal(db, written);
        Assert.Equal(new byte[] { 0x7F, 0x20, 0, 0, 40 }, bytes(f));

        // A read request is accepted with a reply starting 0x74 and rejected with one starting
        // 0x75, whatever the data bytes.
        CFilter read = CProbeFilter.find(new byte[] { 0x7F, 0x11, 0x04 }, false);
        Assert.Equal(0, read.onAnswer(new byte[] { 0x74, 1, 2, 3, 4 }));
        Assert.Equal(-1, read.onAnswer(new byte[] { 0x75, 1, 2, 3, 4 }));
    }

    [Fact]
    public void DiseqcFramesAreBuiltRecognisedAndCheckTheReply()
    {
        // Setting Port changes the last byte; for port 5 it becomes 0xF5.
        var port = new CDiSEqCWriteComPortFrame();
        port.Port = 5;
        Assert.Equal(new byte[] { 0xE0, 0x10, 0x38, 0xF5 }, bytes(port));
        CFilter found = CProbeFilter.find(bytes(port), false);
        // find recognises the bytes as the generic CDiSEqCFrame, not the write class that built
        // them, and its send buffer is identical.
        Assert.IsType<CDiSEqCFrame>(found);
        Assert.Equal(bytes(port), bytes(found));

        CFilter query = CProbeFilter.find(new byte[] { 0xE2, 0x31, 0x60 }, false);
        // This frame expects a reply. A reply of 0xE4 is accepted and 0xE5 is rejected.
        Assert.True(query.requestResponse());
        Assert.Equal(0, query.onAnswer(new byte[] { 0xE4 }));
        Assert.Equal(-1, query.onAnswer(new byte[] { 0xE5 }));
    }

    [Fact]
    public void DlnbFramesCarryACrc8()
    {
        var cfg = new CFrameDlnbConfig();
        cfg.UB = 3;
        cfg.InputFreq = 1300;
        // check verifies the trailing CRC-8 over the built bytes. find rebuilds UB and InputFreq
        // from the same bytes.
        Assert.True(CDlnbFrame.check(bytes(cfg)));
        var found = CProbeFilter.find(bytes(cfg), false) as CFrameDlnbConfig;
        Assert.NotNull(found);
        Assert.Equal(3, found.UB);
        Assert.Equal(1300, found.InputFreq);

        byte[] bad = (byte[])bytes(cfg).Clone();
        // Flipping one bit of byte 2 breaks the CRC. find then returns null rather than a frame
        // with wrong fields.
        bad[2] ^= 1;
        Assert.False(CDlnbFrame.check(bad));
        Assert.Null(CProbeFilter.find(bad, false));
    }

    [Fact]
    public void ResetDatabaseFrameAndItsExtAreBuiltAndRecognised()
    {
        var r = new CLornerexResetDB();
        r.DatabaseID = CLornerexResetDB.Database.DB_1_WIDEBAND;
        r.Sat = CLornerexResetDB.SAT.CD;
        // setSatGroup, DatabaseID and Sat together give the five bytes. find restores Sat from
        // them, and a reply of 0xAE is accepted while 0xAF is rejected.
        r.setSatGroup(2);
        Assert.Equal(new byte[] { 0xA3, 0x05, 0x01, 0x46, 0xEF }, bytes(r));
        var found = CProbeFilter.find(bytes(r), false) as CLornerexResetDB;
        Assert.Equal(CLornerexResetDB.SAT.CD, found.Sat);
        Assert.Equal(0, found.onAnswer(new byte[] { 0xAE }));
        Assert.Equal(-1, found.onAnswer(new byte[] { 0xAF }));

        var ext = new CLornerexResetDBExt();
        ext.OEM = 0xFE;
        // The extended form is seven bytes long and is recognised as its own class,
        // CLornerexResetDBExt.
        Assert.Equal(7, bytes(ext).Length);
        Assert.IsType<CLornerexResetDBExt>(CProbeFilter.find(bytes(ext), false));

        // the 6-byte extended form comes back as a full 7-byte frame
        var six = new byte[] { 0xA3, 0x06, 0x02, 0x03, 0x81, 0 };
        // The checksum is computed over all six bytes while byte 5 is still 0, and then stored in
        // byte 5.
        six[5] = CCrcFrame.checksum(six, 6);
        var upgraded = (CLornerexResetDBExt)CProbeFilter.find(six, false);
        Assert.Equal(CLornerexResetDB.Database.DB_2_FACTORY_TEST, upgraded.DatabaseID);
        Assert.Equal(1, upgraded.Instance);
        // The frame rebuilt to seven bytes carries a valid checksum of its own.
        Assert.True(CCrcFrame.check(bytes(upgraded)));
    }

    [Fact]
    public void FindRecognisesKnownBytesAndLeavesUnknownOnes()
    {
        // The single byte 0x7A is already a complete known frame.
        Assert.Equal("CFrameUbAvail", CProbeFilter.find(new byte[] { 0x7A }, false).GetType().Name);
        Assert.Equal("[SKY] Channel OFF", CProbeFilter.find(new byte[] { 0x80, 0x08, 0x00, 0x00, 25 }, false).ToString());
        // Empty input gives null even when the second argument is true. Unknown bytes give null
        // when it is false.
        Assert.Null(CProbeFilter.find(new byte[0], true));
        Assert.Null(CProbeFilter.find(new byte[] { 0x12, 0x34 }, false));
        // FULL_VERSION is a process-wide static. With it true and the second argument true,
        // unknown bytes come back as a CCustomFrame. It is left true, the same value the load test
        // restores.
        Module1.FULL_VERSION = true;
        Assert.IsType<CCustomFrame>(CProbeFilter.find(new byte[] { 0x12, 0x34 }, true));
    }

    [Fact]
    public void LoadSplitsADsqTextIntoChainsAndRejectsABadLine()
    {
        string path = Path.GetTempFileName();
        try
        {
            // Each line is one frame in hex. Consecutive lines form one chain and a blank line
            // starts the next request, so the three 7F frames form one chain and the A9 frame is a
            // second request.
            string good = "7F 00 00 00 00\n7F 10 01 02\n7F 20 00 00 02\n\nA9 04 5A 07\n";
            File.WriteAllText(path, good);
            // The first request read from the file is list.Next, and the frames of its chain
            // follow through Filter.Next.
            CRequest list = CProbeFilter.load(path);
            CFilter chain = list.Next.Filter;
            Assert.Equal(new byte[] { 0x7F, 0x10, 1, 2 }, bytes(chain.Next));
            Assert.Equal(new byte[] { 0x7F, 0x20, 0, 0, 2 }, bytes(chain.Next.Next));
            Assert.IsType<CFrameQueryOEM>(list.Next.Next.Filter);

            // a burst write that runs to the end of the file
            string burst = BitConverter.ToString(bytes(new CNvramEnterProgWoBurst(0))).Replace('-', ' ');
            File.WriteAllText(path, burst + "\n" + string.Join(" ", Enumerable.Repeat("00", 16)) + "\n");
            Assert.IsType<CNvramWriteBurst>(CProbeFilter.load(path).Next.Filter.Next);

            string shown = null;
            // The hook stands in for the message box and records its text. With FULL_VERSION false
            // an unknown line is not accepted, so the whole load returns null and the message
            // names the line.
            Module1.MessageHook = (text, buttons) => { shown = text; return DialogResult.OK; };
            Module1.FULL_VERSION = false;
            File.WriteAllText(path, good + "12 34\n");
            Assert.Null(CProbeFilter.load(path));
            Assert.Equal("Invalid command: 12 34 ", shown);
        }
        finally
        {
            // Clears the hook and sets FULL_VERSION back to true even when an assertion fails.
            Module1.MessageHook = null;
            Module1.FULL_VERSION = true;
            File.Delete(path);
        }
    }

    [Fact]
    public void FrameGeneratorSendsTheChosenFrameAndATypedOne()
    {
        Exception failure = null;
        // The panel is built and driven on this dedicated thread, which is set to STA before
        // Start. Exceptions are caught there and rethrown after Join, so a failure inside the
        // thread reaches the test.
        var ui = new Thread(() =>
        {
            try
            {
                using (var form = new Form { ClientSize = new System.Drawing.Size(1184, 761) })
                {
                    var panel = new FrameGenPanel();
                    form.Controls.Add(panel);
                    form.Show();
                    // onLoad fills the frame list, and the Request handler keeps the last request
                    // the panel raises.
                    panel.onLoad();
                    CRequest sent = null;
                    panel.Request += (s, r) => sent = r;

                    var frames = ctl<ListBox>(panel, "frames");
                    Assert.NotEmpty(frames.Items);
                    ctl<Button>(panel, "send").PerformClick();
                    // Clicking send without changes sends the selected list item itself as the
                    // request's filter.
                    Assert.Same(frames.SelectedItem, sent.Filter);

                    // In manual mode the frame comes from typed bytes. Setting sendBytes to 4
                    // gives four text boxes in sendBuffer.
                    ctl<CheckBox>(panel, "manual").Checked = true;
                    ctl<NumericUpDown>(panel, "sendBytes").Value = 4;
                    var boxes = ctl<FlowLayoutPanel>(panel, "sendBuffer").Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = "91"; boxes[1].Text = "04"; boxes[2].Text = "5A"; boxes[3].Text = "00";
                    // crc fills the last box. The finished bytes match the temperature query, so
                    // the send that follows is recognised as CFrameGetTemperature.
                    ctl<Button>(panel, "crc").PerformClick();
                    Assert.Equal("EF", boxes[3].Text);
                    ctl<Button>(panel, "send").PerformClick();
                    Assert.IsType<CFrameGetTemperature>(sent.Filter);
                }
            }
            catch (Exception e) { failure = e; }
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        ui.Join();
        // Rethrows the thread's exception as the inner exception, so the test fails with it.
        if (failure != null) throw new Exception("frame generator", failure);
    }
}

/*
 * Drives a programmer device through one CMicroChip link. It switches supply voltage, tone and
 * loop, reads voltages, firmware and timings, builds framed commands, and reads or writes a
 * byte-addressed store through the nested CEeprom. Status and Frame carry device state and command
 * descriptions, and CFG lists the configuration commands. enterProgMode runs burst_init before
 * setting m_progMode, and leaveProgMode clears it before burst_term, so both send their commands.
 * Terminal mode and the frame buffer use memory from CPicAloc, which leaveTerminalMode and
 * Dispose(true) release. Over Bluetooth, each framed command carries a rolling message number that
 * receiveXHeader matches on reply.
 */
using System;
using System.Diagnostics;
using System.Threading;

using System.Runtime.InteropServices;

public partial class CPic : IDisposable
{
    /// <summary>
    /// Set to 64 in the constructor and used as the allocation size of m_xFrameBuffer.
    /// </summary>
    public uint XFRAME_BUF_SIZE;

    public partial class CEeprom: IFile
    {
        public static int NB_FRAMES_MAX = 128;
        public static int SIZE = 7168;

        CProgress.CAtom m_progress;
        int m_pos;
        int m_length;

        private CPic m_driver;
        /// <summary>
        /// Store address that the next write sequence starts at; each public write method sets it
        /// before writing.
        /// </summary>
        int m_addr;
        /// <summary>
        /// Reads one byte as the record count. If that read returns null, Length stays 0 and
        /// readLine returns null at once.
        /// </summary>
        public CEeprom(CPic driver)
        {
            m_driver = driver;
            m_addr = 0;
            Position = 0;
            Length = 0;

            byte[] buffer = read(1);
            if (buffer != null)
            {
                Length = buffer[0];
            }
        }

        public CProgress.CAtom Progress
        {
            set
            {
                m_progress = value;
            }
            get
            {
                return m_progress;
            }
        }
        public virtual int Position
        {
            set
            {
                m_pos = value;
            }

            get
            {
                return m_pos;
            }
        }
        public virtual int Length
        {
            set
            {
                m_length = value;
            }
            get
            {
                return m_length;
            }

        }

        /// <summary>
        /// The parameterless read always returns null; records are read with readLine.
        /// </summary>
        public virtual byte[] read()
        {
            return null;
        }
        /// <summary>
        /// Each record is a length byte followed by that many bytes. Position counts records, so
        /// with Length 4 the second successful call reports 50 percent. It returns null once
        /// Position reaches Length or when either read fails.
        /// </summary>
        public virtual byte[] readLine()
        {
            if (Position >= Length)
            {
                return null;
            }
            byte[] buffer = read(1);
            if (buffer == null)
            {
                return null;
            }

            buffer = read(buffer[0]);
            if (buffer == null)
            {
                return null;
            }
            Position++;
            if (m_progress != null)
                m_progress.Percent = (uint)((Position * 100) / Length);
            return buffer;
        }
        public virtual void close()
        {
        }

        /// <summary>
        /// Layout: a count byte, then for each frame its length byte and send bytes, then a 0
        /// terminator. The (byte) casts keep only the low 8 bits, so 256 frames would be stored as
        /// count 0.
        /// </summary>
        public void write(Frame[] data)
        {
            uint i;

            m_addr = 0;
            byte[] buffer = new byte[1];
            buffer[0] = (byte)data.Length;
            write(buffer);

            for (i = 0; i < data.Length; i++)
            {
                buffer[0] = (byte)data[i].send.Length;
                write(buffer);
                write(data[i].send);
                if (m_progress != null)
                    m_progress.Percent = (uint)(((i + 1) * 100) / data.Length);
            }
            buffer[0] = 0;
            write(buffer);
        }
        public int write(ushort adr, byte[] data)
        {
            m_addr = adr;
            return write(data);
        }

        /// <summary>
        /// The serial number is 16 bytes at 0x1C08. Position and Length are reset, so record
        /// counting no longer reflects the store's own count byte.
        /// </summary>
        public byte[] readSerialNumber()
        {
            m_addr = 0x1C08;
            Position = 0;
            Length = 17;
            return read(16);
        }
        /// <summary>
        /// Overwrites the first 8 serial bytes with 'A' through 'H', keeps the last 8, and writes
        /// all 16 back to the same address. Nothing is written if the read fails or does not return
        /// exactly 16 bytes.
        /// </summary>
        public void writeSerialNumber()
        {
            int i;
            byte[] serial_num = readSerialNumber();
            if ((serial_num != null) && (serial_num.Length == 16))
            {
                m_addr = 0x1C08;
                Position = 0;
                Length = 16;
                for (i = 0;i<8;i++)
                {
                    serial_num[i] = (byte)('A' + i);
                }
                 
                write(serial_num);
            }
        }
        public void writePartition(byte[] data, ushort adr)
        {
            uint totalBytes = 0;
            byte[] buffer;
            uint bytesInBlock;
            uint size = (uint)data.Length;

            // With size 300, (301 >> 8) + 1 gives 2 blocks, so totalBlockSize is 0x200.
            uint blocks = ((size + 1) >> 8) + 1; // Once more 1 for the base address
            uint totalBlockSize = blocks * 0x100;

            m_addr = adr;

            buffer = new byte[1];
            buffer[0] = 128;
            buffer[0] = (byte)blocks;
            write(buffer);

            if (size > 0)
            {
                byte[] local;
                do
                {
                    // The first chunk is 31 bytes, so together with the count byte the first write
                    // sequence holds 32 bytes. Later chunks are 32 bytes, and the last is clipped:
                    // size 70 gives chunks of 31, 32 and 7.
                    if (totalBytes != 0)
                    {
                        bytesInBlock = 32;
                    }
                    else
                    {
                        bytesInBlock = 31;
                    }

                    if ((bytesInBlock + totalBytes) > size)
                    {
                        bytesInBlock = (uint)(size - totalBytes);
                    }

                    local = new byte[bytesInBlock];
                    Array.Copy(data, totalBytes, local, 0, bytesInBlock);
                    write(local);
                    totalBytes = bytesInBlock + totalBytes;
                    if (m_progress != null)
                        m_progress.Step = totalBytes;

                } while (totalBytes < size);
            }

            // The ushort cast wraps, so the end marker is written only if adr + totalBlockSize
            // stays below 0x1BFB after wrapping. For example 0x1B00 + 0x200 = 0x1D00 skips it.
            adr = (ushort)(adr + totalBlockSize);
            if (adr < 0x1BFB)
            {
                buffer = new byte[4];
                buffer[0] = 0xFF;
                buffer[1] = 0xFF;
                buffer[2] = 0xFF;
                buffer[3] = 0xFF;
                m_addr = adr;
                write(buffer);
            }

            buffer = new byte[1];
            buffer[0] = 0x01;
            // Written last, after the data and the optional 0xFF marker.
            m_addr = 0x1CC0;
            write(buffer);
        }
    }
    public class Status
    {

        public CFG sta_voltage;

        public bool sta_22kHz;
        public bool sta_loop;
        public double[] voltages;
        public BtnFunction btnFunction;
        public int autoStandbyMin;
        /// <summary>
        /// Only the three voltage settings are kept; tone or loop values, or any other CFG, become
        /// INVALID.
        /// </summary>
        public Status(CFG _voltage, [MarshalAs(UnmanagedType.U1)] bool _22kHz, [MarshalAs(UnmanagedType.U1)] bool _loop)
        {
            btnFunction = BtnFunction.ON_THE_GO;
            autoStandbyMin = -2;
            switch (_voltage)
            {
                case CFG.CFG_SET_0V:
                case CFG.CFG_SET_13V:
                case CFG.CFG_SET_18V:
                    sta_voltage = _voltage;
                    break;
                default:
                    sta_voltage = CFG.INVALID;
                    break;
            }
            sta_22kHz = _22kHz;
            sta_loop = _loop;
            voltages = null;
        }
        public Status([MarshalAs(UnmanagedType.U1)] bool _18V,
                [MarshalAs(UnmanagedType.U1)] bool _22kHz,
                [MarshalAs(UnmanagedType.U1)] bool _loop, double[] _voltages)
        {
            btnFunction = BtnFunction.ON_THE_GO;
            autoStandbyMin = -2;
            // The 18V flag wins. Otherwise a second reading below 11.0 selects 0V, for example 0.4
            // gives 0V. Null voltages default to 13V. When voltages is given, it needs at least 2
            // entries.
            if (_18V)
            {
                sta_voltage = CFG.CFG_SET_18V;
            }
            else if ((_voltages != null) && _voltages[1] < 11.0) // < 11 => 0V 
            {
                sta_voltage = CFG.CFG_SET_0V;
            }
            else
            {
                sta_voltage = CFG.CFG_SET_13V;
            }
            sta_22kHz = _22kHz;
            sta_loop = _loop;
            voltages = _voltages;
        }
        /// <summary>
        /// Produces one line per field, with unknown voltage shown as '?' and each reading to two
        /// decimals, such as "voltage[0]: 12.34V".
        /// </summary>
        public override string ToString()
        {
            string str = "Voltage   : ";
            switch(sta_voltage)
            {
                case CFG.CFG_SET_0V:
                    str += "0V";
                    break;
                case CFG.CFG_SET_13V:
                    str += "13V";
                    break;
                case CFG.CFG_SET_18V:
                    str += "18V";
                    break;
                default:
                    str += '?';
                    break;
            }
            str += ("\n22 kHz    : " + (sta_22kHz ? "ON" : "OFF"));
            str += ("\nLNB loop  : " + (sta_loop ? "ON" : "OFF"));
            int i = 0;
            var voltages = this.voltages;
            while (voltages != null && i < voltages.Length)
            {
                str += ("\nvoltage[" + i + "]: " + voltages[i].ToString("F2") + "V");
                i++;
            }
            return str;
        }
    }

    public class Frame
    {
        public string name;
        public byte[] send;
        public int receive;
        public bool init;
        public bool term;
        public bool toggle;
        public bool retry;
        public uint sleep;
        /// <summary>
        /// genDsqCommand uses this as the gap only when sleep is 0.
        /// </summary>
        public uint timeout100ms;
        public uint timeout; // timeout for next repeated frame in seconds
        /// <summary>
        /// Allocates a zeroed send buffer of the given length; toggle and retry start true.
        /// </summary>
        public Frame(int send, int receive)
        {
            name = "";
            this.send = new byte[send];
            this.receive = receive;
            init = false;
            term = false;
            toggle = true;
            retry = true;
            sleep = 0;
            timeout100ms = 0;
            timeout = 0;
        }
    }
    public enum CFG
    {
        INVALID = 0,
        CFG_SET_0V,
        CFG_SET_13V,
        CFG_SET_18V,
        CFG_SET_22kHz_ON,
        CFG_SET_22kHz_OFF,
        CFG_SET_LNB_LOOP_ON,
        CFG_SET_LNB_LOOP_OFF
    }
    CMicroChip m_driver;
    /// <summary>
    /// Compared in receiveTimeout and readVoltage to pick the reply format and voltage scale;
    /// starts at 0.
    /// </summary>
    private ushort m_firmware;
    /// <summary>
    /// Timings saved by timing_set for timing_restore; null when no override is active.
    /// </summary>
    uint[] m_timings;
    uint m_dsqTimeout;
    uint m_totalDsq1GapTime;
    uint m_totalDsq2GapTime;
    bool m_progMode;

    bool m_terminalMode;
    bool m_terminalCompression;
    unsafe byte* m_terminalBuffer;
    /// <summary>
    /// Next write position inside m_terminalBuffer for inflated terminal output.
    /// </summary>
    unsafe byte* m_terminalWritePtr;
    unsafe byte* m_inputlBuffer;
    uint m_inputWritePos;
    uint m_inputReadPos;
    /// <summary>
    /// stop sets it; volatile makes that write visible to other threads without locking.
    /// </summary>
    volatile bool m_stopped;
    /// <summary>
    /// Rolling frame number kept in 1..0xBF by genDsqCommand and matched by receiveXHeader.
    /// </summary>
    byte m_msgNumber;
    unsafe byte* m_xFrameBuffer;

    public enum BtnFunction
    {
        ON_THE_GO = 0,
        SCAN_SWITCH = 1
    }

    public unsafe CPic()
    {
        XFRAME_BUF_SIZE = 64;
        m_driver = new CMicroChip();
        m_firmware = 0;
        m_totalDsq1GapTime = 8;
        m_totalDsq2GapTime = 8;
        m_progMode = false;
        m_stopped = false;
        m_msgNumber = 1;
        // Clears the shared console target, so the singleton holds no console until the Console
        // setter runs.
        DsqConsole.getInstance().set(null);
        m_xFrameBuffer = (byte*)CPicAloc(XFRAME_BUF_SIZE);
        GC.KeepAlive(this);
    }

    private unsafe void freeBuffers()
    {
        // This also frees the terminal buffers. Nulling the pointer makes a repeated call skip
        // CPicFree.
        leaveTerminalMode();
        if (m_xFrameBuffer != null)
        {
            CPicFree(m_xFrameBuffer);
            m_xFrameBuffer = null;
        }
        GC.KeepAlive(this);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Memory from CPicAloc is released only on Dispose(true).
        if (disposing)
        {
            freeBuffers();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool initDriver()
    {
        return m_driver.init();
    }
    public void closeDriver([MarshalAs(UnmanagedType.U1)] bool del)
    {
        m_driver.close();
        if (del)
        {
            m_driver.Dispose();
        }
    }
    public void stop()
    {
        m_stopped = true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool openBluetooth(ulong adr)
    {
        return m_driver.openBluetooth(adr);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool closeBluetooth()
    {
        return m_driver.closeBluetooth();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool useXFrame()
    {
        return m_driver.useXFrame();
    }
    public uint Dll
    {
        get
        {
            // Reports 0 while the Bluetooth link is in use.
            return m_driver.useXFrame() ? 0 : m_driver.usbDriverVersion();
        }
    }

    public CConsole Console
    {
        set
        {
            DsqConsole.getInstance().set(value);
        }
    }
    public bool DevicePowered
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // Only a first reading below 6.0 means unpowered; if voltages cannot be read, the
            // device counts as powered.
            double[] voltages = read_voltages();
            if ((voltages != null))
            {
                if (voltages[0] < 6.0)
                return false;
            }
            return true;
        }
    }
    public CEeprom Eeprom
    {
        get
        {
            // Each access builds a new CEeprom, which reads its count byte from the device right
            // away.
            return new CEeprom(this);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool checkLNBPower([MarshalAs(UnmanagedType.U1)]bool set)
    {
        double[] voltages = read_voltages();
        // Needs at least three readings and a first reading of 10.0 or more; anything less returns
        // false without sending commands.
        if (voltages!= null && (voltages.Length >= 3) && (voltages[0] >= 10.0))
        {
            if (voltages[1] >= 10.0)
            {
                return true;
            }
            // Sends 13V only when asked. If send_cmd returns nonzero, it waits 3 s and rechecks
            // with set false, so the recursion goes at most one level deep.
            if (set && (send_cmd(CFG.CFG_SET_13V, true) != 0))
            {
                Thread.Sleep(3000);
                GC.KeepAlive(this);
                return checkLNBPower(false);
            }
        }
        GC.KeepAlive(this);
        return false;
    }
    public void enterProgMode(uint gapTimeMs)
    {
        burst_init();
        // Timing slot 3 becomes 7930, and every slot below gapTimeMs is raised to it.
        timing_set(7930, gapTimeMs);
        read_firmware();
        m_progMode = true;
    }

    public void leaveProgMode()
    {
        // Cleared before burst_term, which skips its commands while m_progMode is true.
        m_progMode = false;
        timing_restore();
        burst_term();
    }

    public ProgrammerInfo getInfo([MarshalAs(UnmanagedType.U1)] bool bt)
    {
        ProgrammerInfo info = m_driver.getInfo(bt);
        if (info != null && info.detected)
        {
            // Firmware is queried only when the link reports a detected device.
            ushort firmware = read_firmware();
            info.firmware = firmware;
            if (firmware > 0x248) // 584
            {
                info.buildDate = read_build();
            }
        }
        return info;
    }
    /////////// Terminal
    public unsafe void enterTerminalMode([MarshalAs(UnmanagedType.U1)]bool cmpr)
    {
        System.Console.WriteLine("Enter Terminal Mode");

        m_terminalMode = true;
        m_terminalCompression = cmpr;
        // Buffers are reused across entries, but the write pointer is reset each time. The input
        // positions reset only when the input buffer is first allocated.
        if (m_terminalBuffer == null)
        {
            m_terminalBuffer = (byte*)CPicAloc(512);
        }
        m_terminalWritePtr = m_terminalBuffer;
        if (m_inputlBuffer == null)
        {
            m_inputlBuffer = (byte*)CPicAloc(64);
            m_inputWritePos = 0;
            m_inputReadPos = 0;
        }
        GC.KeepAlive(this);

    }

    public unsafe void leaveTerminalMode()
    {
        System.Console.WriteLine("Leave Terminal Mode");
        m_terminalMode = false;
        byte* buffer = m_terminalBuffer;
        // The null checks let this run when nothing is allocated, as freeBuffers does on every
        // dispose.
        if (buffer != null)
        {
            CPicFree(buffer);
            m_terminalBuffer = null;
        }
        buffer = m_inputlBuffer;
        if (buffer != null)
        {
            CPicFree(buffer);
            m_inputlBuffer = null;
        }
        GC.KeepAlive(this);

    }
    public void onIdle()
    {
        // Only the Bluetooth link gets a ping when idle.
        if (m_driver.useXFrame())
        {
            ping();
        }
    }

    public void reset_device()
    {
        // Order: loop off, 0V, a 500 ms pause, then 13V and loop on.
        send_cmd(CFG.CFG_SET_LNB_LOOP_OFF, false);
        send_cmd(CFG.CFG_SET_0V, false);
        Thread.Sleep(500);
        send_cmd(CFG.CFG_SET_13V, false);
        send_cmd(CFG.CFG_SET_LNB_LOOP_ON, false);
        GC.KeepAlive(this);
    }

    public byte[] send_frame(Frame frame)
    {
        return send_frame(frame, null);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool send_bytes(uint[] data)
    {
        // Always returns false.
        return false;
    }

    public unsafe int receiveTimeout(byte* pBuffer, int size, int timeoutSec, CProgress.CAtom progress)
    {
        int bytes_read = 0;
        int totalMs;
        Stopwatch stopwatch;
        int toRead = size;
        uint tStep = (progress != null) ? progress.Step : 0;

        stopwatch = new Stopwatch();
        stopwatch.Start();

        // Firmware above 563 prefixes replies with a length byte, clipped to size - 1. With size
        // 10 and a prefix of 20, 9 bytes are requested. The prefix is kept in the buffer and
        // counted in the result.
        if ((m_firmware > 563) && (size > 0))
        {
            if (m_driver.read(pBuffer, 1) == 1)
            {
                toRead = pBuffer[0];
                if (toRead > size - 1)
                {
                    toRead = size - 1;
                }
                pBuffer++;
                bytes_read = 1;
            }
        }

        do
        {
            int got = m_driver.read(pBuffer, (uint)toRead);
            bytes_read = got + bytes_read;
            // Any payload data, or an empty payload, ends the wait. A timeout of 0 makes a single attempt.
            if ((got > 0) || (toRead == 0) || (timeoutSec == 0))
            {
                break;
            }
            // Despite its name, totalMs holds whole seconds, so the loop retries until timeoutSec
            // seconds pass, and progress advances by one step per second.
            totalMs = (int)(stopwatch.ElapsedMilliseconds / 1000);
            if (progress != null)
                progress.Step = (uint)totalMs + tStep;
        }
        while (totalMs < timeoutSec);

        return bytes_read;
    }
    public void wait_frame(Frame frame, CProgress.CAtom progress)
    {
        uint remain;
        uint tStep = (progress != null) ? progress.Step : 0;

        // Sleeps one second per unit of timeout. With timeout 3 and base step B, progress reports
        // B+2, B+3 and B+4.
        for (remain = 0; remain < frame.timeout; remain++)
        {
            Thread.Sleep(1000);
            if (progress != null)
                progress.Step = tStep + remain + 2;
        }

        // Zeroed so the same frame does not wait again.
        frame.timeout = 0;
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool timing_set(int ms, uint gapTimeMs)
    {
        int num_timings;
        string f;
        int j;

        if (m_timings != null)
        {
            f = "Overidding previous Timings !!!";
            DsqConsole.getInstance().writeLog(f);
        }

        // The freshly read timings replace any earlier saved set as the restore point, which the
        // log line warns about.
        uint[] u = read_timings();
        m_timings = u;

        // If reading fails, m_timings is left null, so timing_restore sends nothing.
        if (u == null)
        {
            return false;
        }
        num_timings = u.Length;
        uint[] new_timings = new uint[num_timings];
        j = 0;
        // With gapTimeMs 4 and timings {2, 10, 3, 100}, the copy becomes {4, 10, 4, ms}. Slot 3 is
        // then overwritten, so at least four timings are needed.
        while (j < num_timings)
        {
            new_timings[j] = m_timings[j];
            if (new_timings[j] < gapTimeMs)
            {
                new_timings[j] = gapTimeMs;
            }
            j++;
        }

        new_timings[3] = (uint)ms;
        f = "[Prog] Set timeout to " + ms;
        DsqConsole.getInstance().writeLog(f);
        send_timings(new_timings);
        return true;
    }

    public void timing_restore()
    {
        uint[] old_timings = m_timings;
        if (old_timings != null)
        {
            send_timings(old_timings);
        }
        // Cleared even when nothing was saved, so a later timing_set does not log an override.
        m_timings = null;
    }
    public void burst_init()
    {
        if (!m_progMode)
        {
            string s;
            s = "[PROG] Burst init";
            DsqConsole.getInstance().writeLog(s);
            // Skipped in programming mode; enterProgMode calls it before setting the flag.
            send_cmd(CFG.CFG_SET_18V, false);
            send_cmd(CFG.CFG_SET_LNB_LOOP_OFF, false);
        }
    }

    public void burst_term()
    {
        if (!m_progMode)
        {
            Stopwatch stopwatch = new Stopwatch();
            string s;
            long tdif;
            stopwatch.Start();
            send_cmd(CFG.CFG_SET_LNB_LOOP_ON, false);
            send_cmd(CFG.CFG_SET_13V, false);

            s = "[PROG] Burst term";
            DsqConsole.getInstance().writeLog(s);

            ping();

            stopwatch.Stop();
            tdif = stopwatch.ElapsedMilliseconds;
            // Pads the whole termination to at least 40 ms: 25 ms elapsed adds a 15 ms sleep.
            if (tdif < 40)
            {
                Thread.Sleep((int)(40 - tdif));
            }

        }
        GC.KeepAlive(this);
    }
    public void setDsqTimeout()
    {
        read_timings();
        // timing_set stores the previous timings, so a later timing_restore also undoes this
        // change.
        if ((m_dsqTimeout < 250) && (timing_set(250, 4)))
        {
            m_dsqTimeout = 250;
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool startSniffer()
    {
        return startSniffer(false);
    }

    unsafe byte[] proccessTerminalBuffer(byte* buffer, uint readBytes)
    {
        if (readBytes != 0)
        {
            // Writes a terminator at buffer[readBytes], so the caller's buffer must hold readBytes
            // + 1 bytes.
            buffer[readBytes] = 0;
            byte* start = m_terminalBuffer;
            byte* terminal = m_terminalWritePtr;
            byte* ptr;
            byte* start_ptr = terminal;
            ptr = start + 256;
            uint dlen;

            dlen = (uint)(terminal - start);
            if (m_terminalCompression)
            {
                byte[] res;
                // Inflates into the terminal buffer, passing the current fill offset and the
                // 512-byte capacity. The result is the newly produced bytes, copied out from the
                // old write position. If inflation yields nothing, it falls through to return
                // null.
                int ilen = CPicInflate(buffer, readBytes, start, dlen, 512);
                if (ilen > 0)
                {

                    res = new byte[ilen];
                    int i;
                    for(i=0;i<ilen;i++)
                    {
                        res[i] = start_ptr[i];
                    }
                    terminal += ilen;
                    m_terminalWritePtr = terminal;
                    // Clean terminal buffer
                    if (terminal > ptr)
                    {
                        int rem = (int)(terminal - ptr);
                        start = m_terminalBuffer;
                        memmove(start, start + rem, (uint)((terminal - start) - rem));
                        m_terminalWritePtr -= rem;
                    }
                    GC.KeepAlive(this);
                    return res;

                }
            }
            else
            {
                byte[] res = new byte[readBytes];
                uint i;
                for (i = 0; i < readBytes; i++)
                {
                    res[i] = *(buffer + i);
                }
                GC.KeepAlive(this);
                return res;
            }
        }
        GC.KeepAlive(this);
        return null;
    }
    unsafe byte genDsqCommand(Frame frame, byte* xFrame)
    {
        byte DsqLength, DsqCommand, DsqCheck = 0; // Initialize
        int count;
        uint gapMs;
        DsqCheck = 0;
        DsqLength = (byte)(frame.send.Length);
        // Both candidate gaps are truncated to a byte, so sleep 30 gives 300 and then 44.
        gapMs = (byte)(frame.sleep * 10);
        if (gapMs == 0)
        {
            uint t = frame.timeout100ms;
            if (t > 0)
            {
                gapMs = (byte)t;
            }
        }
        // 0x08 marks a frame that expects a reply. 0x04 adds toggle, but only outside programming
        // mode.
        DsqCommand = frame.receive == 0 ? DsqCheck : (byte)0x08;

        if (frame.toggle && !m_progMode)
        {
            DsqCommand |= 0x04;
        }
        if (gapMs > 2)
            gapMs -= 1;

        // A gap long enough for the reply: receive 10 gives (135 + 98) / 100 = 2. A gap of 0 stays
        // 0 and is not raised.
        uint min_frame_tmms = ((uint)(frame.receive * 13500) / 1000 + 98) / 100;

        if ((gapMs != 0) && (gapMs < min_frame_tmms))
        {
            gapMs = min_frame_tmms;
        }
        // Layout: [0] 0xC5, [1] message number, [2] payload length + 4, [3..6] 0x4C, command,
        // 0xDE, gap, then the send bytes and a checksum. The caller's buffer needs send.Length + 8
        // bytes.
        xFrame[3] = 0x4C;
        xFrame[4] = DsqCommand;
        xFrame[5] = 0xDE;
        xFrame[6] = (byte)gapMs;
        count = 0;
        while (count < DsqLength)
        {
            xFrame[7 + count] = frame.send[count];
            count++;
        }

        DsqLength = (byte)(DsqLength + 4);

        byte x = (byte)(m_msgNumber + 1);
        m_msgNumber = x;
        // Increments first and wraps from 0xC0 to 1, so numbers run 1..0xBF and 0 is never used.
        if (x >= 0xC0)
        {
            m_msgNumber = 0x01;
        }
        xFrame[0] = 0xC5;
        xFrame[1] = m_msgNumber;
        xFrame[2] = DsqLength;

        DsqLength = (byte)(DsqLength + 3);
        // compute the checksum
        xFrame[DsqLength] = Crc(xFrame, DsqLength);
        GC.KeepAlive(this);
        // With 3 send bytes, [2] holds 7, the checksum sits at index 10, and 11 is returned.
        return (byte)(DsqLength + 1);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe bool sendCommand(void* cmd, int len)
    {
        if (m_driver.useXFrame())
        {
            return sendXFrameCommand((byte*)cmd, len);
        }
        // On USB, a write result of 0 means success.
        return m_driver.write(cmd, (uint)len) == 0;
    }
    unsafe int readCommand(void* pData, uint len)
    {
        if (m_driver.useXFrame())
        {
            return receiveXData((byte*)pData, (int)len);
        }
        else
        {
            return m_driver.read(pData, len);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe bool receiveXHeader(byte* hdr, uint timeoutMs)
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        while (true)
        {
            int size;
            size = m_driver.read(hdr, 3);
            // With timeoutMs 0 there is no time limit, and the loop reads until a matching header
            // arrives.
            if ((size <= 0) && (timeoutMs != 0))
            {
                if (stopwatch.ElapsedMilliseconds >= timeoutMs)
                {
                    break;
                }
            }
            else if (size == 3)
            {
                if (hdr[0] == 0xC5)
                {

                    // A matching header stays in hdr for the caller, which reads the payload next.
                    if (hdr[1] == m_msgNumber)
                    {
                        return true;

                    }
                    else
                    {
                        // A reply for another message number is drained into m_xFrameBuffer. Its
                        // length is the low 6 bits, capped at 32, plus 1: 0x47 drains 8 bytes.
                        // Partial headers, or headers that do not start with 0xC5, are dropped.
                        byte len = (byte)(hdr[2] & 0x3F);
                        if (len > 32)
                        {
                            len = 32;
                        }

                        m_driver.read(m_xFrameBuffer, (uint)(len + 1));
                    }
                }
            }
        }
        return false;
    }
    unsafe double readVoltage(byte* pBuffer)
    {
        // The reading is a little-endian 16-bit value scaled by 6/1024. A raw 512 gives 3.0, then
        // 9.9 V with the 3.3 factor or 15 V with 5.0. The 3.3 factor applies to firmware 513..553
        // and 557 upward.
        double voltage = (double)((pBuffer[1] << 8) | (pBuffer[0] << 0)) * 6.0 /
                                1024.0;
        if ((m_firmware > 512) && ((m_firmware < 554) || (m_firmware >= 557)))
        {
            voltage = voltage * 3.3f;
        }
        else
        {
            voltage = voltage * 5.0;
        }
        return voltage;
    }
    void writeLog(string msg)
    {
        DsqConsole.getInstance().writeLog(msg);
    }
}

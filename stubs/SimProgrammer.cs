// Stand-in for the programmer hardware and the outdoor unit behind it: ONE simulated programmer
// box, reached by the USB driver (stubs/UsbDriver.cs), Bluetooth, MQTT and bootloader stand-ins,
// with a simulated device (SimDevice) on its DiSEqC bus. The programmer decodes the command bytes
// CPic defines (CPic.CMD_*), keeps its own state (firmware, build, timings, LNB voltage, 22 kHz,
// loop, button function, automatic standby, EEPROM) and passes DiSEqC frames to the device, which
// answers from its own state: what is read back is what was written.
using System;
using System.Collections.Generic;
using System.Text;

public class SimProgrammer
{
    public static readonly SimProgrammer Instance = new SimProgrammer();

    private readonly object m_lock = new object();
    private readonly Queue<byte> m_usbOut = new Queue<byte>();
    private readonly Queue<byte> m_bleOut = new Queue<byte>();
    private readonly List<byte> m_sniffed = new List<byte>();
    private byte m_bleMsg;
    private ushort[] m_timings;
    private int m_lnb;
    private bool m_22kHz;
    private bool m_loop;
    private byte m_button;
    private byte m_standby;
    private byte[] m_eeprom;
    private int m_mode; // 0 commands, 1 sniffer, 2 terminal

    private SimProgrammer()
    {
        Reset();
    }

    public ushort Firmware { get; set; }
    public bool InBootloader { get; set; }
    public string Name { get { return "SIM-PROGRAMMER"; } }
    public ulong BleAddress { get { return 0x0000A0B1C2D3E4F5; } }
    public bool Plugged { get; private set; }
    /// <summary>
    /// False: the device answers no DiSEqC frame (as when it is not connected).
    /// </summary>
    public bool DeviceAnswers { get; set; }
    public SimDevice Device { get; private set; }

    /// <summary>
    /// Programmer and device back to their first state.
    /// </summary>
    public void Reset()
    {
        lock (m_lock)
        {
            Firmware = 600;
            InBootloader = false;
            Plugged = true;
            DeviceAnswers = true;
            m_timings = new ushort[] { 15, 15, 15, 150, 15 };
            m_lnb = 13;
            m_22kHz = false;
            m_loop = true;
            m_button = 0;
            m_standby = 0xFF;
            m_eeprom = new byte[0x1D00];
            Encoding.ASCII.GetBytes("SIMPROG000000001").CopyTo(m_eeprom, 0x1C08);
            m_mode = 0;
            m_sniffed.Clear();
            m_usbOut.Clear();
            m_bleOut.Clear();
            Device = new SimDevice();
        }
    }

    public void plug()
    {
        lock (m_lock) Plugged = true;
        Module1.swinProgramNotify(true);
    }

    public void unplug()
    {
        lock (m_lock)
        {
            Plugged = false;
            m_usbOut.Clear();
        }
        Module1.swinProgramNotify(false);
    }

    /// <summary>
    /// One USB command, or one Bluetooth xFrame (C5, message number, length, command, Crc). False
    /// when the programmer cannot be reached that way.
    /// </summary>
    public bool Write(IFACE iface, byte[] data)
    {
        lock (m_lock)
        {
            if (iface == IFACE.USB)
            {
                if (!Plugged)
                    return false;
                byte[] reply = command(data);
                if (reply != null)
                    enqueue(m_usbOut, (data[0] == CPic.CMD_FIRMWARE || Firmware <= 563) ? reply : withLength(reply));
                return true;
            }
            if (data.Length < 4 || data[0] != 0xC5 || data[2] + 4 != data.Length || crc(data, data.Length - 1) != data[data.Length - 1])
                return true;
            m_bleMsg = data[1];
            byte[] body = new byte[data[2]];
            Array.Copy(data, 3, body, 0, body.Length);
            byte[] answer = command(body);
            if (answer != null)
                enqueue(m_bleOut, xFrame(answer));
            return true;
        }
    }

    /// <summary>
    /// What the programmer sends back (replies, then sniffer or terminal packets); 0 = nothing.
    /// </summary>
    public int Read(IFACE iface, byte[] buf, int len)
    {
        lock (m_lock)
        {
            Queue<byte> queue = (iface == IFACE.USB) ? m_usbOut : m_bleOut;
            if (iface == IFACE.USB && !Plugged)
                return 0;
            if (queue.Count == 0)
            {
                byte[] packet = (m_mode == 1) ? sniffPacket() : (m_mode == 2) ? Device.terminalPacket(60) : null;
                if (packet != null)
                    enqueue(queue, (iface == IFACE.USB) ? withLength(packet) : xFrame(packet));
            }
            int n = 0;
            while (n < len && queue.Count > 0)
                buf[n++] = queue.Dequeue();
            return n;
        }
    }

    public int Purge(IFACE iface)
    {
        lock (m_lock)
        {
            Queue<byte> queue = (iface == IFACE.USB) ? m_usbOut : m_bleOut;
            int n = queue.Count;
            queue.Clear();
            return n;
        }
    }

    /// <summary>
    /// A frame another master puts on the DiSEqC bus: the device gets it, the sniffer sees it.
    /// </summary>
    public void BusFrame(byte[] frame)
    {
        lock (m_lock) bus(frame);
    }

    private byte[] command(byte[] c)
    {
        if (InBootloader || c.Length == 0)
            return null;
        switch (c[0])
        {
            case CPic.CMD_FIRMWARE:
                return new byte[] { (byte)Firmware, (byte)(Firmware >> 8) };
            case CPic.CMD_BUILD:
                return Encoding.ASCII.GetBytes("Mar 14 2023 10:21:07");
            case CPic.CMD_GET_TIMINGS:
                return words(m_timings);
            case CPic.CMD_SET_TIMINGS:
                m_timings = new ushort[(c.Length - 1) / 2];
                for (int i = 0; i < m_timings.Length; i++)
                    m_timings[i] = (ushort)(c[1 + 2 * i] | (c[2 + 2 * i] << 8));
                return new byte[] { 1 };
            case CPic.CMD_STATUS:
                return new byte[] { (byte)((m_lnb == 18 ? 1 : 0) | (m_22kHz ? 2 : 0) | (m_loop ? 4 : 0)), m_button, m_standby };
            case CPic.CMD_VOLTAGES:
                return words(new ushort[] { raw(19.5), raw(m_lnb), raw(m_loop ? m_lnb : 0), raw(4.1) });
            case CPic.CMD_CFG:
                configure((CPic.CFG)c[1]);
                return (c.Length > 2 && c[2] == 1) ? new byte[] { 1 } : null;
            case CPic.CMD_PING:
                return new byte[] { 1 };
            case CPic.CMD_BOOTLOADER:
                InBootloader = true;
                return new byte[] { 1 };
            case CPic.CMD_RESET:
                // The restart cuts the LNB supply, so the device restarts too.
                configure(CPic.CFG.CFG_SET_0V);
                configure(CPic.CFG.CFG_SET_13V);
                m_22kHz = false;
                m_loop = true;
                m_mode = 0;
                return null;
            case CPic.CMD_BREAK:
                m_mode = 0;
                m_sniffed.Clear();
                return null;
            case CPic.CMD_STANDBY:
                m_standby = c[1];
                return new byte[] { 1 };
            case CPic.CMD_BUTTON:
                m_button = c[1];
                return new byte[] { 1 };
            case CPic.CMD_SNIFFER:
                m_mode = (c[1] == 1) ? 2 : 1;
                return new byte[] { 1 };
            case CPic.CMD_EE_READ:
            {
                int adr = (c[1] << 8) | c[2];
                if (adr + c[3] > m_eeprom.Length)
                    return null;
                byte[] data = new byte[c[3]];
                Array.Copy(m_eeprom, adr, data, 0, data.Length);
                return data;
            }
            case CPic.CMD_EE_WRITE:
            {
                int adr = (c[1] << 8) | c[2];
                if (adr + c[3] > m_eeprom.Length || c.Length != 4 + c[3])
                    return null;
                Array.Copy(c, 4, m_eeprom, adr, c[3]);
                return new byte[] { 1 };
            }
            case CPic.CMD_DSQ:
            {
                byte[] frame = new byte[c.Length - 4];
                Array.Copy(c, 4, frame, 0, frame.Length);
                byte[] answer = bus(frame);
                return ((c[1] & 0x08) != 0 && answer != null) ? answer : new byte[0];
            }
        }
        return null;
    }

    private void configure(CPic.CFG cfg)
    {
        int lnb = m_lnb;
        switch (cfg)
        {
            case CPic.CFG.CFG_SET_0V: lnb = 0; break;
            case CPic.CFG.CFG_SET_13V: lnb = 13; break;
            case CPic.CFG.CFG_SET_18V: lnb = 18; break;
            case CPic.CFG.CFG_SET_22kHz_ON: m_22kHz = true; break;
            case CPic.CFG.CFG_SET_22kHz_OFF: m_22kHz = false; break;
            case CPic.CFG.CFG_SET_LNB_LOOP_ON: m_loop = true; break;
            case CPic.CFG.CFG_SET_LNB_LOOP_OFF: m_loop = false; break;
        }
        // The device is fed by the LNB output: it starts again when the supply comes back.
        if (m_lnb < 10 && lnb >= 10)
            Device.boot();
        m_lnb = lnb;
    }

    private byte[] bus(byte[] frame)
    {
        byte[] answer = (DeviceAnswers && m_lnb >= 10) ? Device.Frame(frame) : null;
        if (m_mode == 1)
        {
            record(0, frame);
            if (answer != null && answer.Length > 0)
                record(1, answer);
        }
        return answer;
    }

    private void record(byte direction, byte[] frame)
    {
        m_sniffed.Add(direction);
        m_sniffed.Add((byte)frame.Length);
        m_sniffed.AddRange(frame);
    }

    /// <summary>
    /// Whole sniffer records [0 TX / 1 RX, length, bytes], at most 62 bytes per packet.
    /// </summary>
    private byte[] sniffPacket()
    {
        int n = 0;
        while (n < m_sniffed.Count && n + 2 + m_sniffed[n + 1] <= 62)
            n += 2 + m_sniffed[n + 1];
        if (n == 0)
            return null;
        byte[] packet = m_sniffed.GetRange(0, n).ToArray();
        m_sniffed.RemoveRange(0, n);
        return packet;
    }

    private ushort raw(double volts)
    {
        // The inverse of CPic.readVoltage.
        double factor = (Firmware > 512 && (Firmware < 554 || Firmware >= 557)) ? 3.3 : 5.0;
        return (ushort)Math.Round(volts * 1024.0 / (6.0 * factor));
    }

    private static byte[] words(ushort[] values)
    {
        byte[] data = new byte[2 * values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            data[2 * i] = (byte)values[i];
            data[2 * i + 1] = (byte)(values[i] >> 8);
        }
        return data;
    }

    private static byte[] withLength(byte[] reply)
    {
        byte[] data = new byte[reply.Length + 1];
        data[0] = (byte)reply.Length;
        reply.CopyTo(data, 1);
        return data;
    }

    private byte[] xFrame(byte[] payload)
    {
        byte[] data = new byte[payload.Length + 4];
        data[0] = 0xC5;
        data[1] = m_bleMsg;
        data[2] = (byte)payload.Length;
        payload.CopyTo(data, 3);
        data[data.Length - 1] = crc(data, data.Length - 1);
        return data;
    }

    private static unsafe byte crc(byte[] data, int len)
    {
        fixed (byte* p = data)
            return CPic.Crc(p, (byte)len);
    }

    private static void enqueue(Queue<byte> queue, byte[] data)
    {
        foreach (byte b in data)
            queue.Enqueue(b);
    }
}

/// <summary>
/// The simulated outdoor unit: catalogue item 5151 (Entropic). Its identity is set here only.
/// </summary>
public class SimDevice
{
    public const uint FIRMWARE = 264;
    public const uint CONFIG_VERSION = 0x14010501;
    public const byte OEM = 0x01;
    public const byte PIO = 0x10;                 // on output 1 (output group mask in bits 4..7)
    public const string NAME = "SIM-5151";
    public const string HWID = "SIM5151-HW-00001";  // 16 bytes
    public const int LOG_ADDRESS = 0x17000;       // the log sector of Entropic firmware >= 263
    public const int BURNIN_ADDRESS = 0x1000;     // the burn in sector (CMemory.Layout(OS.IOS))

    private byte[] m_config;
    private byte[] m_serial1 = { (byte)'N', 0, 23, 11, 0, 0, 0x30, 0x39 };
    private byte[] m_serial2 = { (byte)'N', 0, 23, 11, 0, 0, 0x30, 0x3A };
    private readonly Dictionary<int, byte[]> m_flash = new Dictionary<int, byte[]>();
    private byte m_resetCode = 0xFF;
    private sbyte m_temperature = 38;
    private int m_logPos;
    private DateTime m_logTime;
    private TimeSpan m_clock;      // how far the device's clock runs ahead of this machine's
    private readonly DateTime m_made = DateTime.Now;

    // Burn in: the run's header [status, flags, duration hi, lo] (status bit 0 set, 1 completed,
    // 2 failed, 7 waiting for the next boot), when it started, minutes sampled, reboots.
    private byte[] m_burnIn = new byte[4];
    private DateTime m_burnInStart;
    private int m_burnInSamples;
    private int m_burnInReboots;   // since the last sample
    private int m_burnInErrors;    // during the run

    // Until the next boot.
    private int m_mode;        // NVRAM area entered (sub-command), -1 none
    private bool m_burst;
    private int m_address;
    private List<byte> m_write;
    private byte[] m_read;
    private int m_readPos;
    private uint m_inUse;
    private int[] m_switches;
    private bool m_terminal;
    private bool m_compress;
    private List<byte> m_uart;
    private List<byte> m_history;
    private byte[] m_run;      // the last spectrum run [b2, f1/f2, samples]
    private byte[] m_capture;  // its levels

    public SimDevice()
    {
        m_config = factoryConfig();
        boot();
    }

    /// <summary>
    /// The 448-byte configuration database (a copy).
    /// </summary>
    public byte[] Config
    {
        get { return (byte[])m_config.Clone(); }
    }

    public byte[] Flash(int address, int length)
    {
        byte[] data = new byte[length];
        for (int i = 0; i < length; i++)
        {
            byte[] sector;
            data[i] = m_flash.TryGetValue((address + i) >> 12, out sector) ? sector[(address + i) & 0xFFF] : (byte)0xFF;
        }
        return data;
    }

    /// <summary>
    /// How often the device has started (power-up, reset frame).
    /// </summary>
    public int Boots { get; private set; }

    /// <summary>
    /// Time passes for the device: its clock (burn in, running hours) moves on.
    /// </summary>
    public void Elapse(TimeSpan time)
    {
        m_clock += time;
    }

    internal void boot()
    {
        Boots++;
        // A running burn in counts the reboot (too many fail it); one set for the next boot starts now.
        burnIn();
        if ((m_burnIn[0] & 0x87) == 0x01)
        {
            m_burnInReboots++;
            if (++m_burnInErrors > (m_burnIn[1] >> 5))
            {
                sample();
                m_burnIn[0] |= 0x04;
                writeBurnIn();
            }
        }
        else if ((m_burnIn[0] & 0x81) == 0x81)
        {
            m_burnIn[0] &= 0x7F;
            m_burnInStart = now();
            writeBurnIn();
        }
        m_mode = -1;
        m_burst = false;
        m_write = null;
        m_read = null;
        m_inUse = 0;
        m_switches = new int[32];
        m_terminal = false;
        m_uart = new List<byte>();
        m_history = new List<byte>();
        m_run = null;
        m_capture = null;
    }

    /// <summary>
    /// One DiSEqC frame; the answer, or null for none.
    /// </summary>
    public byte[] Frame(byte[] f)
    {
        if (f == null || f.Length == 0)
            return null;
        burnIn();
        if (m_terminal && f[0] != 0xFE && f[0] != 0xBA)
        {
            // Typed text for the device's console, which echoes the line.
            m_uart.AddRange(f);
            m_uart.AddRange(Encoding.ASCII.GetBytes("\r\n"));
            return null;
        }
        if (f[0] != 0x7F && !(m_burst && m_write != null))
            log(0, f);
        byte[] answer = this.answer(f);
        if (answer != null && f[0] != 0x7F && !(m_burst && m_write != null))
            log(1, answer);
        return answer;
    }

    private byte[] answer(byte[] f)
    {
        // Burst writes: raw 16 or 32 byte blocks until the confirm.
        if (m_burst && m_write != null && (f.Length == 16 || f.Length == 32))
        {
            m_write.AddRange(f);
            return null;
        }
        switch (f[0])
        {
            case 0x7F:
                return nvram(f);
            case 0x7A:
                return mask((uint)word(11));
            case 0x7B:
            {
                uint pins = 0;
                for (int i = 0; i < 32; i++)
                    if (((word(16 + i) >> 24) & 0xFF) != 0)
                        pins |= 1u << i;
                return mask(pins);
            }
            case 0x7C:
                return mask(m_inUse);
            case 0x7D:
            {
                int ub = (f[1] >> 3) & 0x1F;
                int w = (word(16 + ub) & 0x3FFF) / 8 + 300 - 100;
                return new byte[] { 0x74, (byte)((ub << 3) | ((w >> 8) & 7)), (byte)w };
            }
            case 0x7E:
                return new byte[] { 0x74, (byte)(f[1] & 0xF8), (byte)m_switches[(f[1] >> 3) & 0x1F] };
            case 0x81:
            {
                int ub = (f[1] >> 3) & 0x1F;
                return new byte[] { 0x74, (byte)(ub << 3), (byte)bandwidth(ub) };
            }
            case 0x70:
            case 0x71:
                // EN50607 channel change: UB in bits 7..3 of byte 1, tuning word 0 switches off.
                if (f.Length >= 4)
                    tune((f[1] >> 3) & 0x1F, (((f[1] & 7) << 8) | f[2]) != 0);
                return null;
            case 0xE0:
            case 0xE1:
            case 0xE2:
            case 0xE3:
                // EN50494 channel change E0 10 5A: UB in bits 7..5 of byte 3.
                if (f.Length >= 5 && f[2] == 0x5A)
                    tune(f[3] >> 5, (((f[3] & 3) << 8) | f[4]) != 0);
                return ((f[0] & 2) != 0) ? new byte[] { 0xE4 } : null;
            case 0xFE:
                m_terminal = false;
                return Encoding.ASCII.GetBytes("Bye");
        }
        return CCrcFrame.check(f) ? crcCommand(f) : null;
    }

    private byte[] crcCommand(byte[] f)
    {
        byte[] ack = { 0xAE };
        switch (f[0])
        {
            case 0xA9:
                return reply(0xA9, new byte[] { OEM, m_resetCode, PIO });
            case 0xB0:
                return reply(0xB0, bigEndian(FIRMWARE));
            case 0xA0:
                return reply(0xA0, bigEndian((uint)word(0)));
            case 0xB1:
                return reply(0xB1, m_serial1);
            case 0xB2:
                return reply(0xB2, m_serial2);
            case 0xB3:
            case 0xB4:
                if (f.Length != 11)
                    return null;
                byte[] serial = new byte[8];
                Array.Copy(f, 2, serial, 0, 8);
                if (f[0] == 0xB3) m_serial1 = serial; else m_serial2 = serial;
                return ack;
            case 0xBF:
            {
                byte[] name = new byte[12];
                Array.Copy(m_config, 4, name, 0, 12);
                return reply(0xBF, name);
            }
            case 0x95:
                return reply(0x95, Encoding.ASCII.GetBytes(HWID));
            case 0x91:
                return reply(0x91, new byte[] { (byte)m_temperature });
            case 0xA1:
                return new byte[] { (byte)'t', (byte)m_temperature };
            case 0xAA:
                if (f.Length != 7 || f[2] != 0xDE || f[3] != 0xAD || f[4] != 0xBE || f[5] != 0xEF)
                    return null;
                boot();
                return ack;
            case 0xB6:
                if (f.Length != 7 || f[2] != 0x5A)
                    return null;
                if (f[3] != 0 || f[4] != 0xFF || f[5] != 0xFF)
                    return reply(0xB6, new byte[] { runBurnIn(f[3], f[4], f[5]) });
                // Clear log: 5A 00 FF FF.
                m_flash.Remove(LOG_ADDRESS >> 12);
                m_logPos = 0;
                return ack;
            case 0xB7:
                return reply(0xB7, new byte[] { m_burnIn[0], (byte)(m_burnInErrors >> 8), (byte)m_burnInErrors,
                    (byte)(m_burnInSamples >> 8), (byte)m_burnInSamples });
            case 0xB8:
            {
                // Reboots, running hours, lowest and highest temperature (2 degree steps from -54).
                int hours = (int)(now() - m_made).TotalHours;
                byte t = (byte)((m_temperature + 54) / 2);
                return reply(0xB8, new byte[] { (byte)(Boots >> 16), (byte)(Boots >> 8), (byte)Boots,
                    (byte)(hours >> 16), (byte)(hours >> 8), (byte)hours, t, t });
            }
            case 0xA8:
                return reply(0xA8, bigEndian(Module1.crc32(Flash(f[2] << 12, 4096))));
            case 0xA3:
                // Reset to the factory database; the reset code reports what was asked for.
                if (f.Length != 5 && f.Length != 7)
                    return null;
                m_config = factoryConfig();
                m_resetCode = (byte)(f[3] | new byte[] { 0, 0x10, 0x80, 0x90 }[f[2] & 3]);
                return ack;
            case 0xBA:
                // UART routing: route 1 (UART) opens the console, bit 3 compresses its output.
                if (f.Length != 6 || f[2] != 0x5A || f[4] != 0xAA)
                    return null;
                m_terminal = (f[3] & 7) == 1;
                m_compress = (f[3] & 8) != 0;
                m_history.Clear();
                return null;
        }
        return null;
    }

    private byte[] nvram(byte[] f)
    {
        if (f.Length < 2)
            return null;
        int address = (f.Length >= 5) ? ((f[2] << 16) | (f[3] << 8) | f[4]) : 0;
        switch (f[1])
        {
            case 0x00: // personalisation write
            case 0x04: // personalisation write, RLE
            case 0x02: // program write
            case 0x05: // program write, LZ
                m_mode = f[1];
                m_burst = f.Length == 6 && f[5] == 0xAA;
                m_address = address;
                m_write = new List<byte>();
                return null;
            case 0x01: // personalisation read
                m_mode = 1;
                m_read = new byte[Math.Max(0, m_config.Length - address)];
                Array.Copy(m_config, Math.Min(address, m_config.Length), m_read, 0, m_read.Length);
                m_readPos = 0;
                return null;
            case 0x03: // program read
                m_mode = 3;
                m_address = address;
                m_readPos = 0;
                return null;
            case 0x06: // program read, LZ: one sector
                m_mode = 6;
                m_read = lz(Flash(address, 4096));
                m_readPos = 0;
                return null;
            case 0x07: // spectrum: run [b2, f1/f2, samples], capture area [80|mask], run again [A0|mask]
                if (f.Length == 7)
                {
                    m_run = new byte[5];
                    Array.Copy(f, 2, m_run, 0, 5);
                    m_capture = capture();
                    return new byte[] { 0x74 };
                }
                if (f.Length != 3 || m_capture == null)
                    return null;
                m_mode = 7;
                m_readPos = 0;
                if ((f[2] & 0xF0) == 0x80)
                {
                    m_read = ((f[2] & 7) != 0) ? lz(m_capture) : m_capture;
                    return ((f[2] & 7) != 0) ? new byte[] { 0xAE } : null;
                }
                if ((f[2] & 0xF0) == 0xA0)
                {
                    // The new capture as its difference to the last one; the start comes with the answer.
                    byte[] again = capture();
                    byte[] diff = new byte[again.Length];
                    for (int i = 0; i < diff.Length; i++)
                        diff[i] = (byte)(again[i] - m_capture[i]);
                    m_capture = again;
                    m_read = lz(diff);
                    m_readPos = Math.Min(32, m_read.Length);
                    byte[] first = new byte[m_readPos];
                    Array.Copy(m_read, first, first.Length);
                    return first;
                }
                return null;
            case 0x10: // write
                if (m_write != null)
                    for (int i = 2; i < f.Length; i++)
                        m_write.Add(f[i]);
                return null;
            case 0x11: // read
            {
                if (f.Length < 3)
                    return null;
                byte[] data;
                if (m_mode == 3)
                {
                    data = Flash(m_address + m_readPos, f[2]);
                }
                else if ((m_mode == 1 || m_mode == 6 || m_mode == 7) && m_read != null)
                {
                    data = new byte[Math.Min(f[2], m_read.Length - m_readPos)];
                    Array.Copy(m_read, m_readPos, data, 0, data.Length);
                }
                else
                {
                    return null;
                }
                m_readPos += data.Length;
                byte[] answer = new byte[data.Length + 1];
                answer[0] = 0x74;
                data.CopyTo(answer, 1);
                return answer;
            }
            case 0x20: // confirm
            case 0x21: // confirm with CRC
                return new byte[] { 0x74, (byte)(confirm((f.Length >= 5) ? address : 0) ? 1 : 0) };
            case 0x08: // CW OTA
            case 0x3A: // enable boot update
                return new byte[] { 0x74, 0x01 };
        }
        return null;
    }

    /// <summary>
    /// Stores what was written since the area was entered; length is what the confirm announces.
    /// </summary>
    private bool confirm(int length)
    {
        if (m_write == null)
            return false;
        byte[] data = m_write.ToArray();
        int mode = m_mode;
        m_write = null;
        m_mode = -1;
        m_burst = false;
        switch (mode)
        {
            case 0x00:
            case 0x04:
                if (data.Length != length)
                    return false;
                if (mode == 0x04)
                    data = CRle.decode(data);
                if (data == null || m_address + data.Length > m_config.Length)
                    return false;
                Array.Copy(data, 0, m_config, m_address, data.Length);
                return true;
            case 0x02:
                if (data.Length != length)
                    return false;
                for (int s = m_address >> 12; s <= (m_address + data.Length - 1) >> 12; s++)
                    m_flash.Remove(s);
                writeFlash(m_address, data);
                return true;
            case 0x05:
            {
                // An LZ token stream of one sector; a shorter file fills the start of it.
                byte[] sector = new byte[4096];
                for (int i = 0; i < sector.Length; i++)
                    sector[i] = 0xFF;
                byte[] packed = new byte[data.Length + 4];
                packed[0] = (byte)(data.Length >> 8);
                packed[1] = (byte)data.Length;
                packed[2] = 0x10;
                data.CopyTo(packed, 4);
                Module1.DecompressLZ(packed, sector);
                m_flash[m_address >> 12] = sector;
                return true;
            }
        }
        return false;
    }

    private void writeFlash(int address, byte[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            byte[] sector;
            int s = (address + i) >> 12;
            if (!m_flash.TryGetValue(s, out sector))
            {
                sector = new byte[4096];
                for (int j = 0; j < sector.Length; j++)
                    sector[j] = 0xFF;
                m_flash[s] = sector;
            }
            sector[(address + i) & 0xFFF] = data[i];
        }
    }

    /// <summary>
    /// An LZ read: [n_hi, n_lo, u_hi, u_lo] + the token stream of data.
    /// </summary>
    private static byte[] lz(byte[] data)
    {
        byte[] packed = Module1.CompressLZ(data) ?? new byte[0];
        byte[] read = new byte[4 + packed.Length];
        read[0] = (byte)(packed.Length >> 8);
        read[1] = (byte)packed.Length;
        read[2] = (byte)(data.Length >> 8);
        read[3] = (byte)data.Length;
        packed.CopyTo(read, 4);
        return read;
    }

    /// <summary>
    /// The levels of the last spectrum run, one per sample from start to stop MHz: the noise
    /// floor, with the user bands of the database standing above it.
    /// </summary>
    private byte[] capture()
    {
        int start = (m_run[1] << 4) | (m_run[2] >> 4);
        int stop = ((m_run[2] & 0x0F) << 8) | m_run[3];
        byte[] levels = new byte[(m_run[4] + 1) * 16];
        for (int i = 0; i < levels.Length; i++)
        {
            double mhz = start + (stop - start) * (double)i / Math.Max(1, levels.Length - 1);
            levels[i] = 40;
            for (int ub = 0; ub < 32; ub++)
                if ((word(16 + ub) & 0x3FFF) != 0 && Math.Abs(mhz - ((word(16 + ub) & 0x3FFF) / 8.0 + 300)) <= bandwidth(ub) / 2.0)
                    levels[i] = 160;
        }
        return levels;
    }

    /// <summary>
    /// Start (flags bit 0) or stop a burn in of duration minutes; the answer is its status.
    /// </summary>
    private byte runBurnIn(byte flags, byte durationHi, byte durationLo)
    {
        if ((flags & 1) != 0)
        {
            // A new run starts in an erased sector, at once or on the next boot (Delay).
            m_flash.Remove(BURNIN_ADDRESS >> 12);
            m_burnIn = new byte[] { (byte)(((flags & 2) != 0) ? 0x81 : 0x01), flags, durationHi, durationLo };
            m_burnInStart = now();
            m_burnInSamples = 0;
            m_burnInReboots = 0;
            m_burnInErrors = 0;
        }
        else if (m_burnIn[0] != 0)
        {
            m_burnIn[0] &= 0xFE;
            m_burnIn[1] = flags;
        }
        writeBurnIn();
        return m_burnIn[0];
    }

    /// <summary>
    /// A running burn in writes one sample per minute into its sector, up to its duration.
    /// </summary>
    private void burnIn()
    {
        if ((m_burnIn[0] & 0x87) != 0x01)
            return;
        int duration = Math.Min((m_burnIn[2] << 8) | m_burnIn[3], (4096 - 8) / 2); // what the sector holds
        int minutes = (int)Math.Min(duration, (now() - m_burnInStart).TotalMinutes);
        if (minutes <= m_burnInSamples)
            return;
        while (m_burnInSamples < minutes)
            sample();
        if (m_burnInSamples == duration)
            m_burnIn[0] |= 0x02;
        writeBurnIn();
    }

    /// <summary>
    /// [temperature, a cleared bit per reboot since the last sample].
    /// </summary>
    private void sample()
    {
        writeFlash(BURNIN_ADDRESS + 8 + 2 * m_burnInSamples++, new byte[] { (byte)m_temperature, (byte)(0xFF << Math.Min(8, m_burnInReboots)) });
        m_burnInReboots = 0;
    }

    /// <summary>
    /// The burn in header: the run's 4 bytes and a copy of them.
    /// </summary>
    private void writeBurnIn()
    {
        if (m_burnIn[2] != 0 || m_burnIn[3] != 0)
            writeFlash(BURNIN_ADDRESS, new byte[] { m_burnIn[0], m_burnIn[1], m_burnIn[2], m_burnIn[3], m_burnIn[0], m_burnIn[1], m_burnIn[2], m_burnIn[3] });
    }

    private DateTime now()
    {
        return DateTime.Now + m_clock;
    }

    /// <summary>
    /// Log records [type << 5 | length - 1, ms since the last record, frame] (type 0 received,
    /// 1 answered), up to the end of the log sector.
    /// </summary>
    private void log(int type, byte[] frame)
    {
        int len = Math.Min(frame.Length, 32);
        if (len == 0 || m_logPos + len + 2 > 4096)
            return;
        DateTime now = DateTime.Now;
        int delta = (m_logPos == 0) ? 0 : (int)Math.Min(255, (now - m_logTime).TotalMilliseconds);
        m_logTime = now;
        byte[] record = new byte[len + 2];
        record[0] = (byte)((type << 5) | (len - 1));
        record[1] = (byte)delta;
        Array.Copy(frame, 0, record, 2, len);
        writeFlash(LOG_ADDRESS + m_logPos, record);
        m_logPos += record.Length;
    }

    private void tune(int ub, bool on)
    {
        if (on)
        {
            m_inUse |= 1u << ub;
            m_switches[ub]++;
        }
        else
        {
            m_inUse &= ~(1u << ub);
        }
    }

    /// <summary>
    /// The next piece of console output: plain, or compressed the way CPic.CPicInflate reads it
    /// (literal runs and copies from up to 256 bytes back), at most max bytes.
    /// </summary>
    internal byte[] terminalPacket(int max)
    {
        if (m_uart.Count == 0)
            return null;
        List<byte> packet = new List<byte>();
        int i = 0;
        if (!m_compress)
        {
            i = Math.Min(max, m_uart.Count);
            packet.AddRange(m_uart.GetRange(0, i));
        }
        else
        {
            int literal = -1; // index of the open literal token
            while (i < m_uart.Count && i < 256)
            {
                int bestLen = 0, bestDistance = 0;
                for (int d = 1; d <= Math.Min(256, m_history.Count + i); d++)
                {
                    int l = 0;
                    while (l < 130 && i + l < m_uart.Count && i + l < 256 && at(i + l - d) == m_uart[i + l])
                        l++;
                    if (l > bestLen)
                    {
                        bestLen = l;
                        bestDistance = d;
                    }
                }
                if (bestLen >= 3)
                {
                    if (packet.Count + 2 > max)
                        break;
                    packet.Add((byte)(0x80 | (bestLen - 3)));
                    packet.Add((byte)(bestDistance - 1));
                    literal = -1;
                    i += bestLen;
                }
                else
                {
                    // A literal token holds its run length - 1, at most 0x7F.
                    if (literal < 0 || packet[literal] == 0x7F)
                    {
                        if (packet.Count + 2 > max)
                            break;
                        literal = packet.Count;
                        packet.Add(0);
                    }
                    else
                    {
                        if (packet.Count + 1 > max)
                            break;
                        packet[literal]++;
                    }
                    packet.Add(m_uart[i++]);
                }
            }
        }
        m_history.AddRange(m_uart.GetRange(0, i));
        if (m_history.Count > 256)
            m_history.RemoveRange(0, m_history.Count - 256);
        m_uart.RemoveRange(0, i);
        return packet.ToArray();
    }

    private byte at(int index)
    {
        return (index >= 0) ? m_uart[index] : m_history[m_history.Count + index];
    }

    private int word(int index)
    {
        return BitConverter.ToInt32(m_config, 4 * index);
    }

    /// <summary>
    /// The width of a user band in MHz.
    /// </summary>
    private int bandwidth(int ub)
    {
        int v = word(16 + ub);
        return (((v >> 14) & 0x3F) | (((v & (1 << 23)) != 0) ? 0x40 : 0)) + 1;
    }

    private static byte[] mask(uint value)
    {
        return new byte[] { 0x74, (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }

    private static byte[] bigEndian(uint value)
    {
        return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }

    /// <summary>
    /// [command, total length, data, sum of the bytes before the sum].
    /// </summary>
    private static byte[] reply(byte cmd, byte[] data)
    {
        byte[] answer = new byte[data.Length + 3];
        answer[0] = cmd;
        answer[1] = (byte)answer.Length;
        data.CopyTo(answer, 2);
        answer[answer.Length - 1] = CCrcFrame.checksum(answer, answer.Length);
        return answer;
    }

    /// <summary>
    /// The database the device leaves the factory with: its configuration version, name, LOs
    /// 9750/10600, two outputs and eight user bands on output 1 (the output the programmer is on, PIO).
    /// </summary>
    private static byte[] factoryConfig()
    {
        int[] w = new int[112];
        w[0] = unchecked((int)CONFIG_VERSION);
        byte[] name = new byte[12];
        Encoding.ASCII.GetBytes(NAME).CopyTo(name, 0);
        for (int i = 0; i < 3; i++)
            w[1 + i] = BitConverter.ToInt32(name, 4 * i);
        w[5] = 9750 | (10600 << 16);
        w[6] = 9750 | (10600 << 16);
        w[7] = (0x3 << 8) | (0x3 << 4); // outputs 1 and 2, DiSEqC on both
        w[9] = w[10] = w[11] = 0xFF;
        int[] freq = { 1210, 1420, 1680, 2040, 985, 1050, 1115, 1275 };
        for (int i = 0; i < freq.Length; i++)
            w[16 + i] = ((freq[i] - 300) * 8) | (35 << 14) | (1 << 20); // 36 MHz, output group 1
        byte[] db = new byte[448];
        for (int i = 0; i < w.Length; i++)
            BitConverter.GetBytes(w[i]).CopyTo(db, 4 * i);
        return db;
    }
}

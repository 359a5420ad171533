using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

/// <summary>
/// The programmer commands. Every command is one write whose first byte is the command; over
/// Bluetooth the same bytes travel as the body of an xFrame (C5, message number, length, body,
/// Crc). Replies of firmware above 563 start with a length byte (see receiveTimeout), except the
/// firmware reply, which is always 2 bytes so it can be read before the firmware is known.
/// </summary>
public partial class CPic
{
    public const byte CMD_FIRMWARE = 0x01;    // -> firmware, 16 bits little-endian
    public const byte CMD_BUILD = 0x02;       // -> build date, ASCII
    public const byte CMD_GET_TIMINGS = 0x03; // -> timings, 16 bits little-endian each
    public const byte CMD_SET_TIMINGS = 0x04; // timings, 16 bits little-endian each -> [1]
    public const byte CMD_STATUS = 0x05;      // -> [bit0 18 V, bit1 22 kHz, bit2 loop], button function, auto standby (0xFF off)
    public const byte CMD_VOLTAGES = 0x06;    // -> raw 16-bit words: DC in, LNB, loop (, battery)
    public const byte CMD_CFG = 0x07;         // CFG value, ack wanted -> [1] when ack wanted
    public const byte CMD_PING = 0x08;        // -> [1]
    public const byte CMD_BOOTLOADER = 0x09;  // -> [1], then the programmer runs its bootloader
    public const byte CMD_RESET = 0x0A;       // no reply, the programmer restarts
    public const byte CMD_BREAK = 0x0B;       // leaves sniffer or terminal mode, no reply
    public const byte CMD_STANDBY = 0x0C;     // minutes (0xFF off) -> [1]
    public const byte CMD_BUTTON = 0x0D;      // BtnFunction -> [1]
    public const byte CMD_SNIFFER = 0x0E;     // 0 sniffer, 1 terminal -> [1], then data packets
    public const byte CMD_EE_READ = 0x0F;     // address high, low, count (<= 32) -> count bytes
    public const byte CMD_EE_WRITE = 0x10;    // address high, low, count (<= 32), data -> [1]
    public const byte CMD_DSQ = 0x4C;         // genDsqCommand body: 4C, flags, DE, gap, frame -> the device's reply

    public partial class CEeprom
    {
        /// <summary>
        /// Reads n bytes at the current address and moves past them; null when the read fails.
        /// </summary>
        public byte[] read(int n)
        {
            byte[] data = m_driver.eeprom_read(m_addr, n);
            if (data != null)
            {
                m_addr += n;
            }
            return data;
        }

        /// <summary>
        /// Writes the bytes at the current address and moves past them; 0 on success.
        /// </summary>
        public int write(byte[] data)
        {
            if (!m_driver.eeprom_write(m_addr, data))
            {
                return -1;
            }
            m_addr += data.Length;
            return 0;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool sendCommand(byte[] cmd)
    {
        fixed (byte* p = cmd)
        {
            return sendCommand(p, cmd.Length);
        }
    }

    /// <summary>
    /// Reads one reply of at most size bytes, without its length byte: the count, or -1 when
    /// nothing came back. pBuffer needs size + 1 bytes.
    /// </summary>
    private unsafe int receive(byte* pBuffer, int size, int timeoutSec, CProgress.CAtom progress)
    {
        if (m_driver.useXFrame())
        {
            return receiveXData(pBuffer, size);
        }
        int n = receiveTimeout(pBuffer, size + 1, timeoutSec, progress);
        if (n <= 0)
        {
            return -1;
        }
        if (m_firmware > 563)
        {
            n--;
            memmove(pBuffer, pBuffer + 1, (uint)n);
        }
        return n;
    }

    /// <summary>
    /// Sends a command and returns its reply (an empty array when size is 0), or null.
    /// </summary>
    private unsafe byte[] command(byte[] cmd, int size)
    {
        if (!sendCommand(cmd))
        {
            return null;
        }
        if (size == 0)
        {
            return new byte[0];
        }
        byte* buffer = stackalloc byte[size + 1];
        int n = receive(buffer, size, 2, null);
        if (n < 0)
        {
            return null;
        }
        byte[] reply = new byte[n];
        Marshal.Copy((IntPtr)buffer, reply, 0, n);
        return reply;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool acknowledged(byte[] cmd)
    {
        byte[] reply = command(cmd, 1);
        return reply != null && reply.Length == 1 && reply[0] == 1;
    }

    public unsafe ushort read_firmware()
    {
        m_firmware = 0;
        if (sendCommand(new byte[] { CMD_FIRMWARE }))
        {
            byte* buffer = stackalloc byte[2];
            int n = 0;
            if (m_driver.useXFrame())
            {
                n = receiveXData(buffer, 2);
            }
            else
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                while (n < 2 && stopwatch.ElapsedMilliseconds < 1000)
                {
                    n += m_driver.read(buffer + n, (uint)(2 - n));
                }
            }
            if (n == 2)
            {
                m_firmware = (ushort)(buffer[0] | (buffer[1] << 8));
            }
        }
        return m_firmware;
    }

    public string read_build()
    {
        byte[] reply = command(new byte[] { CMD_BUILD }, 32);
        return reply == null ? null : Encoding.ASCII.GetString(reply);
    }

    /// <summary>
    /// Timing 3 is the time the programmer waits for a device's answer, so it also becomes the DSQ
    /// timeout.
    /// </summary>
    public uint[] read_timings()
    {
        byte[] reply = command(new byte[] { CMD_GET_TIMINGS }, 16);
        if (reply == null || reply.Length < 2)
        {
            return null;
        }
        uint[] timings = new uint[reply.Length / 2];
        for (int i = 0; i < timings.Length; i++)
        {
            timings[i] = (uint)(reply[2 * i] | (reply[2 * i + 1] << 8));
        }
        if (timings.Length > 3)
        {
            m_dsqTimeout = timings[3];
        }
        return timings;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool send_timings(uint[] timings)
    {
        byte[] cmd = new byte[1 + 2 * timings.Length];
        cmd[0] = CMD_SET_TIMINGS;
        for (int i = 0; i < timings.Length; i++)
        {
            cmd[1 + 2 * i] = (byte)timings[i];
            cmd[2 + 2 * i] = (byte)(timings[i] >> 8);
        }
        if (!acknowledged(cmd))
        {
            return false;
        }
        if (timings.Length > 3)
        {
            m_dsqTimeout = timings[3];
        }
        return true;
    }

    /// <summary>
    /// Button function and automatic standby are only reported by firmware above 512; otherwise
    /// they keep the Status defaults.
    /// </summary>
    public Status read_status()
    {
        byte[] reply = command(new byte[] { CMD_STATUS }, 3);
        if (reply == null || reply.Length < 3)
        {
            return null;
        }
        Status status = new Status((reply[0] & 1) != 0, (reply[0] & 2) != 0, (reply[0] & 4) != 0, read_voltages());
        if (m_firmware > 512)
        {
            status.btnFunction = (BtnFunction)reply[1];
            status.autoStandbyMin = (reply[2] == 0xFF) ? -1 : reply[2];
        }
        return status;
    }

    public unsafe double[] read_voltages()
    {
        byte[] reply = command(new byte[] { CMD_VOLTAGES }, 8);
        if (reply == null || reply.Length < 2)
        {
            return null;
        }
        double[] voltages = new double[reply.Length / 2];
        fixed (byte* p = reply)
        {
            for (int i = 0; i < voltages.Length; i++)
            {
                voltages[i] = readVoltage(p + 2 * i);
            }
        }
        return voltages;
    }

    /// <summary>
    /// Non-zero on success. With wait the programmer acknowledges the setting; without it the
    /// command is only sent.
    /// </summary>
    public int send_cmd(CFG cfg, [MarshalAs(UnmanagedType.U1)] bool wait)
    {
        byte[] cmd = new byte[] { CMD_CFG, (byte)cfg, (byte)(wait ? 1 : 0) };
        byte[] reply = command(cmd, wait ? 1 : 0);
        return (reply != null) ? 1 : 0;
    }

    /// <summary>
    /// Null when the frame could not be sent or a frame expecting an answer got none (tried twice
    /// when frame.retry is set); otherwise the answer, empty for a frame that expects none.
    /// </summary>
    public unsafe byte[] send_frame(Frame frame, CProgress.CAtom progress)
    {
        if (frame == null || frame.send.Length > XFRAME_BUF_SIZE - 8)
        {
            return null;
        }
        int attempts = frame.retry ? 2 : 1;
        byte* buffer = stackalloc byte[(int)XFRAME_BUF_SIZE + 1];
        writeLog("[DSQ] " + frame.name + ": " + CStringConverter.ToHex(frame.send, frame.send.Length));
        while (attempts-- > 0)
        {
            byte len = genDsqCommand(frame, m_xFrameBuffer);
            bool sent;
            if (m_driver.useXFrame())
            {
                sent = BLEDriver.writeData(m_xFrameBuffer, len);
            }
            else
            {
                sent = sendCommand(m_xFrameBuffer + 3, len - 4);
            }
            if (!sent)
            {
                writeLog("[DSQ] Programmer not reachable");
                return null;
            }
            int n = receive(buffer, (int)XFRAME_BUF_SIZE, (int)(m_dsqTimeout / 1000) + 2, progress);
            if (n > 0 || (n == 0 && frame.receive == 0))
            {
                byte[] answer = new byte[n];
                Marshal.Copy((IntPtr)buffer, answer, 0, n);
                if (n > 0)
                {
                    writeLog("[DSQ] Answer: " + CStringConverter.ToHex(answer, n));
                }
                return answer;
            }
        }
        writeLog("[DSQ] No answer");
        return null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ping()
    {
        return acknowledged(new byte[] { CMD_PING });
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool enterBootloader()
    {
        writeLog("[PROG] Enter bootloader");
        return acknowledged(new byte[] { CMD_BOOTLOADER });
    }

    public void reset_programmer()
    {
        writeLog("[PROG] Reset programmer");
        sendCommand(new byte[] { CMD_RESET });
    }

    /// <summary>
    /// Ends the sniffer or terminal mode and drops what the programmer still had on its way.
    /// </summary>
    public void sendBreak()
    {
        sendCommand(new byte[] { CMD_BREAK });
        m_driver.purge();
    }

    public void setAutomaticStandby(int minutes)
    {
        // -1 switches automatic standby off; other values outside -1..254 are not settings.
        if (minutes >= -1 && minutes <= 254)
        {
            acknowledged(new byte[] { CMD_STANDBY, (byte)minutes });
        }
    }

    public void setButtonFunction(BtnFunction function)
    {
        acknowledged(new byte[] { CMD_BUTTON, (byte)function });
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool startSniffer([MarshalAs(UnmanagedType.U1)] bool terminal)
    {
        return acknowledged(new byte[] { CMD_SNIFFER, (byte)(terminal ? 1 : 0) });
    }

    /// <summary>
    /// One packet of the sniffer stream: records of [0 TX / 1 RX, length, frame bytes], written to
    /// the console.
    /// </summary>
    public unsafe void readUSBBuffer()
    {
        byte* buffer = stackalloc byte[(int)XFRAME_BUF_SIZE + 1];
        int n = receive(buffer, (int)XFRAME_BUF_SIZE, 0, null);
        if (n <= 0)
        {
            Thread.Sleep(10);
            return;
        }
        int pos = 0;
        while (pos + 2 <= n && pos + 2 + buffer[pos + 1] <= n)
        {
            byte[] frame = new byte[buffer[pos + 1]];
            Marshal.Copy((IntPtr)(buffer + pos + 2), frame, 0, frame.Length);
            writeLog((buffer[pos] == 0 ? "[TX] " : "[RX] ") + CStringConverter.ToHex(frame, frame.Length));
            pos += 2 + frame.Length;
        }
    }

    /// <summary>
    /// One packet of the device's terminal output (inflated when the route asked for
    /// compression), or null when none is waiting.
    /// </summary>
    public unsafe byte[] readTerminalBuffer()
    {
        byte* buffer = stackalloc byte[(int)XFRAME_BUF_SIZE + 1];
        int n = receive(buffer, (int)XFRAME_BUF_SIZE, 0, null);
        if (n <= 0 || !m_terminalMode)
        {
            Thread.Sleep(10);
            return null;
        }
        return proccessTerminalBuffer(buffer, (uint)n);
    }

    private byte[] eeprom_read(int adr, int n)
    {
        byte[] data = new byte[n];
        int done = 0;
        while (done < n)
        {
            int count = Math.Min(32, n - done);
            int a = adr + done;
            byte[] reply = command(new byte[] { CMD_EE_READ, (byte)(a >> 8), (byte)a, (byte)count }, count);
            if (reply == null || reply.Length != count)
            {
                return null;
            }
            Array.Copy(reply, 0, data, done, count);
            done += count;
        }
        return data;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool eeprom_write(int adr, byte[] data)
    {
        int done = 0;
        while (done < data.Length)
        {
            int count = Math.Min(32, data.Length - done);
            int a = adr + done;
            byte[] cmd = new byte[4 + count];
            cmd[0] = CMD_EE_WRITE;
            cmd[1] = (byte)(a >> 8);
            cmd[2] = (byte)a;
            cmd[3] = (byte)count;
            Array.Copy(data, done, cmd, 4, count);
            if (!acknowledged(cmd))
            {
                return false;
            }
            done += count;
        }
        return true;
    }

    /// <summary>
    /// Wraps a programmer command in an xFrame (C5, message number, length, command, Crc) and
    /// writes it to the Bluetooth link. Message numbers run as in genDsqCommand.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe bool sendXFrameCommand(byte* cmd, int len)
    {
        byte* xFrame = stackalloc byte[len + 4];
        byte x = (byte)(m_msgNumber + 1);
        m_msgNumber = (x >= 0xC0) ? (byte)0x01 : x;
        xFrame[0] = 0xC5;
        xFrame[1] = m_msgNumber;
        xFrame[2] = (byte)len;
        memmove(xFrame + 3, cmd, (uint)len);
        xFrame[len + 3] = Crc(xFrame, (byte)(len + 3));
        return BLEDriver.writeData(xFrame, (uint)(len + 4));
    }

    /// <summary>
    /// Reads the reply xFrame to the last message: its payload (at most len bytes are copied) and
    /// the payload length, or -1 on a timeout or a bad Crc.
    /// </summary>
    unsafe int receiveXData(byte* pData, int len)
    {
        byte* xFrame = stackalloc byte[3 + 0x40 + 1];
        if (!receiveXHeader(xFrame, m_dsqTimeout + 2000))
        {
            return -1;
        }
        int size = xFrame[2] & 0x3F;
        int n = 0;
        Stopwatch stopwatch = Stopwatch.StartNew();
        while (n < size + 1 && stopwatch.ElapsedMilliseconds < 2000)
        {
            n += Math.Max(0, m_driver.read(xFrame + 3 + n, (uint)(size + 1 - n)));
        }
        if (n != size + 1 || Crc(xFrame, (byte)(size + 3)) != xFrame[size + 3])
        {
            return -1;
        }
        memmove(pData, xFrame + 3, (uint)Math.Min(size, len));
        return Math.Min(size, len);
    }

    /// <summary>
    /// CRC-8 (polynomial 0x07, start 0) of len bytes.
    /// </summary>
    public static unsafe byte Crc(byte* data, byte len)
    {
        byte crc = 0;
        for (int i = 0; i < len; i++)
        {
            crc ^= data[i];
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (byte)(((crc & 0x80) != 0) ? ((crc << 1) ^ 0x07) : (crc << 1));
            }
        }
        return crc;
    }

    /// <summary>
    /// Terminal compression: a token below 0x80 is followed by token + 1 literal bytes; a token
    /// from 0x80 copies (token &amp; 0x7F) + 3 bytes from distance (next byte + 1) back. The output
    /// goes after the used bytes of dst, which the copies may reach into; at most max bytes in all.
    /// Returns the bytes produced, or -1 for a stream that does not fit.
    /// </summary>
    static unsafe int CPicInflate(byte* src, uint n, byte* dst, uint used, int max)
    {
        uint i = 0;
        uint o = used;
        while (i < n)
        {
            int token = src[i++];
            if (token < 0x80)
            {
                int count = token + 1;
                if (i + count > n || o + count > max)
                {
                    return -1;
                }
                while (count-- > 0)
                {
                    dst[o++] = src[i++];
                }
            }
            else
            {
                if (i >= n)
                {
                    return -1;
                }
                int count = (token & 0x7F) + 3;
                uint distance = (uint)src[i++] + 1;
                if (distance > o || o + count > max)
                {
                    return -1;
                }
                while (count-- > 0)
                {
                    dst[o] = dst[o - distance];
                    o++;
                }
            }
        }
        return (int)(o - used);
    }

    static unsafe void* CPicAloc(uint size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    static unsafe void CPicFree(byte* buffer)
    {
        Marshal.FreeHGlobal((IntPtr)buffer);
    }

    static unsafe void memmove(byte* dst, byte* src, uint count)
    {
        Buffer.MemoryCopy(src, dst, count, count);
    }
}

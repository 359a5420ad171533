/*
 * Defines request and response frames for a command protocol, with command bytes from 0xA9 to
 * 0xB6. Each frame is built on CCrcFrame from a name, a command byte and size arguments, plus flag
 * bits and per-chip Support values. Requests are edited in place in m_frame.send, whose payload
 * starts at offset 2; property setters write there, usually followed by setDataBuffer. Responses
 * are read by check_answer overrides that either delegate to check_ack or copy answer fields only
 * when the base check returns RESULT_OK. Most frame classes offer a static fromArray that returns
 * a fresh frame only if probe accepts the given bytes, and a type converter picks which burn-in
 * status properties a property grid shows.
 */
using System;
using Sys = System.ComponentModel;

using Srl = System.Runtime.InteropServices;
using static PRIRIRO.UCI;
using MyCommLib;

namespace PRIRIRO
{
    /// <summary>
    /// Flag words of the frames below (each carries a group bit the frame generator lists: INI
    /// the MAIN group, EXE the ADVANCED group) and the result of a passed answer check.
    /// </summary>
    internal static class UCI
    {
        /// <summary>
        /// ENABLED_INI is OR-ed into the base flags by the OEM and reset frames, but assigned
        /// outright by the version and serial-get frames, which replaces any bits the base
        /// constructor set.
        /// </summary>
        public const uint ENABLED_INI = 0x10000;
        /// <summary>
        /// Assigned by the serial-set frames and combined with ENABLED_INI2 by the burn-in frame.
        /// </summary>
        public const uint ENABLED_EXE = 0x20000;
        /// <summary>
        /// In this file it is used only together with ENABLED_EXE, by CNvramBurnInRun.
        /// </summary>
        public const uint ENABLED_INI2 = 0x200000;
        /// <summary>
        /// The check_answer overrides that read answer bytes compare the base result with this
        /// value before touching the answer.
        /// </summary>
        public const int RESULT_OK = 0;
    }

#pragma warning disable 660
#pragma warning disable 661
    /// <summary>
    /// Pairs an expected CRC with a sector index and clears Next once an answer both passes the
    /// base check and yields an m_crc equal to that expected value.
    /// </summary>
    internal class CSectorCrcChecker : CNvramCrc
    {
        /// <summary>
        /// Expected CRC, compared with the m_crc value that the base check_answer leaves behind.
        /// </summary>
        protected uint m_properCRC;

        public CSectorCrcChecker(uint properCRC, int sectorIdx)
        {
            m_properCRC = properCRC;
            m_name = "SectorCrcChecker";
            Sector = sectorIdx;
        }
        public override System.String ToString()
        {
            // The sector prints as at least two hex digits and the CRC as at least four, so sector
            // 5 with CRC 0x1A2B reads "idx: 0x05, crc: 0x1A2B"; larger values simply print more
            // digits.
            return System.String.Format("[Proprietary] SectorCrcChecker idx: 0x{0:X2}, crc: 0x{1:X4}",
                                  (System.ValueType)Sector, (System.ValueType)m_properCRC);
        }

        protected override int check_answer(Byte[] answer)
        {
            int parent_result = base.check_answer(answer);

            // Both conditions must hold; a failed base result or a CRC mismatch leaves Next
            // unchanged and returns the base result as is.
            if ((parent_result == RESULT_OK) && (m_crc == m_properCRC))
                Next = null;

            return parent_result;
        }
    }
#pragma warning restore 660
#pragma warning restore 661

    /// <summary>
    /// Reads three single-byte fields from the answer to command 0xA9; the fields keep their
    /// previous values whenever an answer fails the base check.
    /// </summary>
    public class CFrameQueryOEM : CCrcFrame
    {
        protected byte m_oem;
        protected byte m_rstCode;
        protected byte m_pio;

        public CFrameQueryOEM()
            : base("Query OEM-Mode-PIO", 0xA9, 6)
        {
            m_flag |= ENABLED_INI;
        }

        public static new CFrameQueryOEM fromArray(Byte[] data)
        {
            CFrameQueryOEM frm = new CFrameQueryOEM();
            // The probe gets the full length of this frame's send buffer and 1; on rejection the
            // new frame is dropped and null is returned.
            return frm.probe(data, frm.m_frame.send.Length, 1) ? frm : null;
        }

        [Sys.Category("Response")]
        public byte OEM
        {
            get { return m_oem; }
        }

        [Sys.Category("Response")]
        public byte ResetCode
        {
            get { return m_rstCode; }
        }

        [Sys.Category("Response")]
        public byte PIO
        {
            get { return m_pio; }
        }

        protected override int check_answer(Byte[] answer)
        {
            int _Result = base.check_answer(answer);

            if (_Result == RESULT_OK)
            {
                // The three fields sit right after the first two answer bytes, at offsets 2, 3 and
                // 4, in that order.
                m_oem = answer[2];
                m_rstCode = answer[3];
                m_pio = answer[4];
            }

            return _Result;
        }
    }

    /// <summary>
    /// Sends a fixed four-byte payload with command 0xAA and accepts only an acknowledgement as the
    /// answer.
    /// </summary>
    public class CFrameReset : CCrcFrame
    {
        public CFrameReset()
            : base("Reset Device", 0xAA, 4, 1)
        {
            Support[OS.CHIP_ONE] = 0x0201010C;
            Support[OS.CHIP_MCDI] = 0x8;
            Support[OS.CHIP_TRITON] = 0xC0000;
            Support[OS.CHIP_TWO] = 0x1;
            // The sleep and toggle settings live in m_frame and are left for the base frame
            // machinery to use; this class does not read them again.
            m_frame.sleep = 2;
            m_frame.toggle = true;
            m_flag |= (ENABLED_INI | 0x80);
            // Nothing else in the class changes these payload bytes after construction.
            setDataBuffer(new byte[] { 0xde, 0xad, 0xbe, 0xef });

            // garbage collection safe-guard
            GC.KeepAlive(this);
        }

        public static new CFrameReset fromArray(Byte[] data)
        {
            CFrameReset frm = new CFrameReset();
            return frm.probe(data, frm.m_frame.send.Length, 1) ? frm : null;
        }

        protected override int check_answer(Byte[] answer)
        {
            // The answer carries no fields here, so only the acknowledgement check decides the
            // result.
            return check_ack(answer);
        }
    }

    //------------------------------------------------------
    // AGC comands and responses
    //------------------------------------------------------

    public class CFrameAgc : CCrcFrame
    {
        /// <summary>
        /// Every AGC frame uses command 0xAB with a three-byte payload of [cmd, 0, sub], so the
        /// sub-command lands at send[2] and its argument at send[4].
        /// </summary>
        protected CFrameAgc(string name, byte cmd, byte sub)
            : base("[AGC] " + name, 0xAB, 3, 0)
        {
            // Assigned rather than OR-ed, so the AGC frames carry only this bit, whatever the base
            // constructor set.
            m_flag = 0x1000;
            m_shortName = name;
            setDataBuffer(new byte[] { cmd, 0, sub });
        }

        public static new CFrameAgc fromArray(Byte[] data)
        {
            CFrameAgc frm = null;

            // data[2] is the first payload byte, which holds the sub-command; values 0 to 4 choose
            // a subclass, and any other value or a wrong leading byte leaves frm null, which is
            // returned as is.
            if (data.Length >= 3 && data[0] == 0xAB)
                switch (data[2])
                {
                    case 0: frm = new CFrameAgcRestore(); break;
                    case 1: frm = new CFrameAgcAnalogEmulation(); break;
                    case 2: frm = new CFrameAgcFreezeOverall(); break;
                    case 3: frm = new CFrameAgcAutomatic(); break;
                    // Freeze Internal is the only AGC frame with an argument: the gain index is
                    // copied from data[4] into send[4] before the probe, so the comparison uses
                    // the received gain.
                    case 4:
                        frm = new CFrameAgcFreezeInternal();
                        frm.m_frame.send[4] = data[4];
                        frm.setDataBuffer(null);
                        break;
                }
            // The probe runs on the chosen subclass with arguments 4 and 3; a rejected probe
            // yields null, the same as an unknown sub-command.
            if (frm != null && !frm.probe(data, 4, 3))
                return null;
            return frm;
        }
    }

    //------------------------------------------------------

    public class CFrameAgcRestore : CFrameAgc
    {
        public CFrameAgcRestore() : base("Restore", 0x00, 0x40) { }
    }

    //------------------------------------------------------

    public class CFrameAgcAnalogEmulation : CFrameAgc
    {
        public CFrameAgcAnalogEmulation() : base("Set Analog Emulation", 0x01, 0x00) { }
    }

    //------------------------------------------------------

    public class CFrameAgcFreezeOverall : CFrameAgc
    {
        public CFrameAgcFreezeOverall() : base("Freeze Overall Chain", 0x02, 0x01) { }
    }

    //------------------------------------------------------

    public class CFrameAgcAutomatic : CFrameAgc
    {
        public CFrameAgcAutomatic() : base("Set Automatic", 0x03, 0x02) { }
    }

    //------------------------------------------------------

    public class CFrameAgcFreezeInternal : CFrameAgc
    {
        public CFrameAgcFreezeInternal() : base("Freeze Internal", 0x04, 0) { }

        [Sys.Category("Properties")]
        [Sys.Description("Value from -20dB to +40dB (with a 5dB step)")]
        public int Gain
        {
            // send[4] holds a gain index from 0 to 12 in 5 dB steps, with index 4 meaning 0 dB;
            // the default index 0 reads as -20 dB.
            get { return (m_frame.send[4] - 4) * 5; }
            set
            {
                // Out-of-range gains are clamped, then (value + 20) / 5 rounds down to a step. For
                // example, 10 gives index 6 and reads back as 10, while 7 gives index 5 and reads
                // back as 5.
                value = value < -20 ? -20 : value > 40 ? 40 : value;
                m_frame.send[4] = (byte)((value + 20) / 5);
                setDataBuffer(null);
            }
        }
        /// <summary>
        /// Set once by the static constructor to the same limits that the Gain setter clamps to.
        /// </summary>
        public static int GAIN_MIN, GAIN_MAX;

        static CFrameAgcFreezeInternal()
        {
            GAIN_MAX = 40;
            GAIN_MIN = -20;
        }
    }

    //------------------------------------------------------

    public class CFrameGetSwVersion : CCrcFrame
    {
        /// <summary>
        /// Four version bytes copied from answer offsets 2 to 5; null until an answer passes the
        /// check, and reset to null by every later check.
        /// </summary>
        protected byte[] m_version;

        public static new CFrameGetSwVersion fromArray(Byte[] data)
        {
            CFrameGetSwVersion frm = new CFrameGetSwVersion();
            return frm.probe(data, 3, 10) ? frm : null;
        }

        public CFrameGetSwVersion()
            : base("Get Software Version", 0xB0, 7)
        {
            Support[OS.CHIP_ONE] = 0x0201010C;
            Support[OS.CHIP_MCDI] = 0x8;
            Support[OS.CHIP_TRITON] = 0xC0000;
            Support[OS.CHIP_TWO] = 0x1;
            m_flag = ENABLED_INI;

            // garbage collection safe-guard
            GC.KeepAlive(this);
        }

        public override System.String ResponseString()
        {
            System.String version = sVersion;
            System.String s = "Version=" + version;
            return s;
        }

        [Sys.Browsable(false)]
        public uint Version
        {
            get
            {
                // Copying the reference first lets the method read one consistent array even if
                // check_answer replaces m_version in between.
                byte[] buf = m_version;

                if (buf == null)
                    return 0;

                byte lsb, nsb, msb, HiByte;
                HiByte = buf[3];
                msb = buf[2];
                nsb = buf[1];
                lsb = buf[0];

                // garbage collection safe-guard
                GC.KeepAlive(this);

                // The byte named lsb ends up most significant and HiByte least, so bytes 01 02 03
                // 04 give 0x01020304; without a parsed answer the result is 0.
                return (uint)(((((uint)lsb << 8) | nsb) << 8) | msb) << 8 | HiByte;
            }
        }

        [Sys.Category("Response")]
        [Sys.DisplayName("Version")]
        public System.String sVersion
        {
            get
            {
                return CStringConverter.firmware(m_version, '.');
            }
        }

        protected override int check_answer(Byte[] answer)
        {
            int _Result = base.check_answer(answer);
            // Cleared before the result test, so a failed answer also drops the version from the
            // previous exchange.
            m_version = null;

            if (_Result == RESULT_OK)
            {
                byte[] buf = new byte[4];
                buf[0] = answer[2];
                buf[1] = answer[3];
                buf[2] = answer[4];
                buf[3] = answer[5];
                m_version = buf;
            }

            return _Result;
        }
    }

    //------------------------------------------------------

    public class CFrameGetSerial : CCrcFrame
    {
        /// <summary>
        /// These values name both the decoded layout of a read serial and the layout that
        /// CFrameSetSerial writes; the underlying numbers are not sent on the wire.
        /// </summary>
        public enum enFormat { ASCII = 0x00, NYYWWnnnnn = 0x01, NYYWWnnnnnCS = 0x02, AD8n = 0x03 };
        private enFormat m_format;
        protected byte[] m_data;
        /// <summary>
        /// Holds 255 unless the last read of Formated recognised one of the two 'N' layouts.
        /// </summary>
        protected byte m_year;

        public CFrameGetSerial(string name, byte cmd, int rcvMax)
            : base(name, cmd, rcvMax)
        {
            m_flag = ENABLED_INI;
            Support[OS.CHIP_ONE] = 0x0201010C;
            Support[OS.CHIP_MCDI] = 0xB;
            Support[OS.CHIP_TRITON] = 0xE0000;
            Support[OS.CHIP_TWO] = 0x1;

            // garbage collection safe-guard
            GC.KeepAlive(this);
        }

        [Sys.Category("Response")]
        public enFormat Format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        [Sys.Category("Response")]
        [Sys.DisplayName("HexData")]
        public string Hex
        {
            get
            {
                byte[] data = m_data;
                if (data == null) return "";
                return CStringConverter.ToHex(data, data.Length);
            }
        }

        [Sys.Category("Response")]
        [Sys.DisplayName("SN")]
        public string Formated
        {
            get
            {
                {
                    // Formated fills in m_year and m_format as side effects on every read, which
                    // getYear relies on.
                    m_year = 255;

                    byte[] data = m_data;
                    // The 'N' layouts need at least eight bytes. A second byte of zero selects the
                    // plain layout, whose four-byte counter sits at offsets 4 to 7.
                    if (data != null && data.Length >= 8 && data[0] == (byte)'N')
                    {
                        { //YYWWnnnnn
                            byte tmp1 = data[1];
                            if (tmp1 == 0x00)
                            {
                                uint year = data[2], week = data[3];
                                // The counter is big-endian. For example, bytes N 00 15 05 00 00
                                // 30 39 format as "N210512345", and D5 only pads, so counters
                                // above 99999 print more digits.
                                uint n = (uint)(((((uint)data[4] << 8 | data[5]) << 8) | data[6]) << 8 | data[7]);
                                m_format = CFrameGetSerial.enFormat.NYYWWnnnnn;
                                m_year = (byte)year;
                                return System.String.Format("N{0:D2}{1:D2}{2:D5}", year, week, n);
                            }

                            //YYWWnnnnnCS
                            if (tmp1 > 0x14)
                            {
                                // This layout is taken only when the second byte exceeds 0x14;
                                // values 1 to 20 skip both 'N' layouts. Because ASCII digits are
                                // 0x30 to 0x39, an 'N' followed by a digit is always read here
                                // rather than as AD8n.
                                uint year = tmp1, week = data[2];
                                uint n = (uint)(((((uint)data[3] << 8 | data[4]) << 8) | data[5]) << 8 | data[6]);
                                uint cs = data[7];
                                m_format = CFrameGetSerial.enFormat.NYYWWnnnnnCS;
                                m_year = (byte)year;
                                return System.String.Format("N{0:D2}{1:D2}{2:D5}{3:D1}", year, week, n, cs);
                            }
                        }
                    }

                    // This layout needs a letter and then an ASCII digit, plus 0xFF at offset 5.
                    // The counter is 24 bits at offsets 2 to 4, so 'I' '4' 01 E2 40 FF reads
                    // "I400123456".
                    if (data != null && data.Length >= 8 && char.IsLetter((char)data[0]) && char.IsDigit((char)m_data[1]))
                    {
                        { //AD8n
                            data = m_data;
                            // Data that passes the letter-and-digit test but lacks the 0xFF marker
                            // falls through to the ASCII layout.
                            if (data[5] == 0xFF)
                            {
                                char prefix = (char)data[0], suffix = (char)data[1];
                                uint n = (uint)(((((uint)data[2] << 8) | data[3]) << 8) | data[4]);
                                m_format = CFrameGetSerial.enFormat.AD8n;
                                return System.String.Format("{0}{1}{2:D8}", prefix, suffix, n);
                            }
                        }
                    }

                    // The fallback for anything unrecognised, including a null buffer after a
                    // failed answer, and it overwrites any Format set by the caller.
                    m_format = CFrameGetSerial.enFormat.ASCII;
                    return CStringConverter.ToAscii(m_data);
                }
            }
        }

        /// <summary>
        /// The string is built only for its side effect on m_year, so this returns 255 unless the
        /// data is in an 'N' layout.
        /// </summary>
        public byte getYear()
        {
            string test = this.Formated;

            return m_year;

        }
        protected override int check_answer(Byte[] answer)
        {
            int _Result = base.check_answer(answer);
            // A failed answer clears the data, so Hex then returns an empty string and Formated
            // falls back to the ASCII layout.
            m_data = _Result == RESULT_OK ? getDataBuffer(answer) : null;
            return _Result;
        }
    }

    //------------------------------------------------------

    public class CFrameGetCustSerial1 : CFrameGetSerial
    {
        public CFrameGetCustSerial1()
            : base("Get Customer Serial Version-1", 0xB1, 11)
        {
            m_shortName = "Get SN1";
        }

        public static new CFrameGetCustSerial1 fromArray(Byte[] data)
        {
            CFrameGetCustSerial1 frm = new CFrameGetCustSerial1();
            return frm.probe(data, 2, 3) ? frm : null;
        }
    }

    //------------------------------------------------------

    public class CFrameGetCustSerial2 : CFrameGetSerial
    {
        public CFrameGetCustSerial2()
            : base("Get Customer Serial Version-2", 0xB2, 11)
        {
            m_shortName = "Get SN2";
        }

        public static new CFrameGetCustSerial2 fromArray(Byte[] data)
        {
            CFrameGetCustSerial2 frm = new CFrameGetCustSerial2();
            return frm.probe(data, 2, 3) ? frm : null;
        }
    }

    //------------------------------------------------------

    public class CFrameSetSerial : CCrcFrame
    {
        /// <summary>
        /// Starts as ASCII, the enum's zero value, so SN uses the free-text branch until Format is
        /// set.
        /// </summary>
        CFrameGetSerial.enFormat m_format;

        protected CFrameSetSerial(string name, byte cmd)
            : base(name, cmd, 8, 1)
        {
            Support[OS.CHIP_ONE] = 0x0201010C;
            Support[OS.CHIP_MCDI] = 0xB;
            Support[OS.CHIP_TRITON] = 0xE0000;
            Support[OS.CHIP_TWO] = 0x1;

            m_flag = ENABLED_EXE;

            // garbage collection safe-guard
            GC.KeepAlive(this);
        }

        protected override int check_answer(Byte[] answer)
        {
            return check_ack(answer);
        }

        /// <summary>
        /// Writes a serial string's fields into data from idx onward. Characters 1–2 go to
        /// data[idx], characters 3–4 go to data[idx+1], and up to five characters from offset 5 go
        /// to a big-endian 32-bit counter at idx+2 to idx+5.
        /// </summary>
        protected void setYYWW5n(string str, byte[] data, int idx)
        {
            // default value if nothing specified
            uint week = 21, year = 1, n = 1;

            // interpretation
            int len = str.Length;
            // Each field is parsed only when the string is long enough to hold it; otherwise the
            // default stays, so "N" alone yields 21, 1 and 1.
            if (len >= 3) week = Module1.parse(str.Substring(1, 2));
            if (len >= 5) year = Module1.parse(str.Substring(3, 2));
            // For "N2105123" (length 8), the counter is taken from Substring(5, 3), which is
            // "123".
            if (len >= 7) n = Module1.parse(str.Substring(5, Math.Min(5, len - 5)));

            // write serial buffer
            if (data.Length >= idx + 6)
            {
                // Nothing is written when fewer than six bytes remain after idx, which leaves data
                // unchanged.
                data[idx] = (byte)week;
                data[idx + 1] = (byte)year;
                data[idx + 2] = (byte)(n >> 24);
                data[idx + 3] = (byte)(n >> 16);
                data[idx + 4] = (byte)(n >> 8);
                data[idx + 5] = (byte)n;
            }

            // garbage collection safe-guard
            GC.KeepAlive(this);
        }

        public CFrameGetSerial.enFormat Format
        {
            get { return m_format; }
            set
            {
                // Each known layout resizes the payload to eight bytes and writes its header bytes
                // into send[2] and send[3]. The ASCII layout only stores the new format.
                m_format = value;

                if (value == CFrameGetSerial.enFormat.NYYWWnnnnn)
                {
                    setDataLength(8);
                    m_frame.send[2] = (byte)'N';
                    m_frame.send[3] = 0x00;
                }
                else if (value == CFrameGetSerial.enFormat.NYYWWnnnnnCS)
                {
                    setDataLength(8);
                    m_frame.send[2] = (byte)'N';
                    // Presets for the checksum layout: 22 goes to the first two-digit field and 9
                    // to the second, before SN re-encodes the payload.
                    m_frame.send[3] = (byte)22;
                    m_frame.send[4] = 9;
                }
                else if (value == CFrameGetSerial.enFormat.AD8n)
                {
                    setDataLength(8);
                    m_frame.send[2] = (byte)'I';
                    m_frame.send[3] = (byte)'4';
                }
                // Reading SN decodes the current payload under the new format, and writing it back
                // re-encodes through the matching setter branch, so the header and fields always
                // agree with Format.
                SN = SN;  // re-set SN for validation
            }
        }

        public string SN
        {
            get
            {
                // Each branch decodes the eight-byte payload that the matching setter branch
                // wrote, and the 'N' branches clamp values so the text has a fixed width.
                switch (m_format)
                {
                    case CFrameGetSerial.enFormat.NYYWWnnnnn:
                        {
                            byte[] v = getDataBuffer(m_frame.send);
                            uint year = v[2], week = v[3];
                            uint n = (uint)(((((uint)v[4] << 8) | v[5]) << 8) | v[6]) << 8 | v[7];
                            // Clamping the first field to 99, the second to 52 and the counter to
                            // 99999 keeps the output at exactly N plus nine digits.
                            year = Math.Min(year, 0x63);
                            week = System.Math.Min(week, 52);
                            n = Math.Min(n, 99999);
                            return System.String.Format("N{0:D2}{1:D2}{2:D5}", year, week, n);
                        }
                    case CFrameGetSerial.enFormat.NYYWWnnnnnCS:
                        {
                            byte[] v = getDataBuffer(m_frame.send);
                            uint year = v[1], week = v[2];
                            uint n = (uint)(((((uint)v[3] << 8) | v[4]) << 8) | v[5]) << 8 | v[6];
                            year = Math.Min(year, 0x63);
                            week = System.Math.Min(week, 52);
                            n = Math.Min(n, 99999);
                            uint chk = v[7];
                            chk = Math.Min(chk, 9);
                            return System.String.Format("N{0:D2}{1:D2}{2:D5}{3:D1}", year, week, n, chk);
                        }
                    case CFrameGetSerial.enFormat.AD8n:
                        {
                            byte[] v = getDataBuffer(m_frame.send);
                            char prefix = (char)v[0], suffix = (char)v[1];
                            // A 24-bit counter is at most 16,777,215, so D8 always yields exactly
                            // eight digits here.
                            uint n = (uint)(((((uint)v[2] << 8) | v[3]) << 8) | v[4]);
                            return System.String.Format("{0}{1}{2:D8}", prefix, suffix, n);
                        }
                    default:
                        return CStringConverter.ToAscii(getDataBuffer(m_frame.send));
                }
            }

            set
            {
                int len = value.Length, idx;
                switch (m_format)
                {
                    case CFrameGetSerial.enFormat.NYYWWnnnnn:
                        {
                            int length = 8; // quick and dirty compatibility with multiple format for the set serial command
                            setDataLength((byte)(length));
                            byte[] data = getDataBuffer(m_frame.send);
                            // The header matches what the Format setter wrote. setYYWW5n then
                            // fills offsets 2 to 7, which is the layout the plain 'N' getter
                            // decodes.
                            data[0] = (byte)'N';
                            data[1] = 0x00;
                            setYYWW5n(value, data, 2);
                            setDataBuffer(data);
                            break;
                        }
                    case CFrameGetSerial.enFormat.NYYWWnnnnnCS:
                        {
                            int length = 8; // quick and dirty compatibility with multiple format for the set serial command
                            setDataLength((byte)(length));
                            byte[] data = getDataBuffer(m_frame.send);
                            data[0] = (byte)'N';
                            // In this layout the fields start one byte earlier, at offset 1, so
                            // the counter ends at offset 6 and offset 7 is free for the check
                            // digit.
                            setYYWW5n(value, data, 1);
                            uint sum = 0;
                            for (idx = 1; idx < value.Length; idx++)
                            {
                                byte ch = (byte)value[idx];
                                // Casting to byte makes characters below '0' wrap to large values,
                                // so only '0' to '9' are added; the loop covers string positions 1
                                // through 9.
                                if ((byte)(ch - '0') <= 9) sum = ch + sum - '0';
                                if (idx >= 9) break;
                            }
                            // This is the digit sum modulo 10. For example, "N2105123456" sums
                            // 2+1+0+5+1+2+3+4+5 = 23, which gives a check digit of 3.
                            data[7] = (byte)(sum - sum / 10 * 10);
                            setDataBuffer(data);
                            break;
                        }
                    case CFrameGetSerial.enFormat.AD8n:
                        {
                            setDataLength(8);
                            byte[] data = getDataBuffer(m_frame.send);
                            // Defaults apply when the first character is not a letter or the
                            // second is not a digit, so "x" is stored as prefix 'I', suffix '4'
                            // and counter 1.
                            char prefix = 'I', suffix = '4';
                            uint n = 1;
                            if (len >= 1 && char.IsLetter(value[0])) prefix = value[0];
                            if (len >= 2 && char.IsDigit(value[1])) suffix = value[1];
                            if (len >= 3) n = Module1.parse(value.Substring(2));
                            data[0] = (byte)prefix;
                            data[1] = (byte)suffix;
                            // Only the low 24 bits of the counter are kept. For example, 123456
                            // becomes 01 E2 40.
                            data[2] = (byte)(n >> 16);
                            data[3] = (byte)(n >> 8);
                            data[4] = (byte)(n);
                            // The three trailing 0xFF bytes include the offset-5 marker that
                            // CFrameGetSerial.Formated checks for to recognise this layout.
                            data[5] = 0xff;
                            data[6] = 0xff;
                            data[7] = 0xff;
                            setDataBuffer(data);
                            break;
                        }
                    default:
                        {
                            int N = len;
                            // The payload length is the text length clamped to the range 8 to 16.
                            // For example, "ABC" gets eight bytes and an 18-character string is
                            // cut to 16.
                            if (N > 16) N = 16; else N = N >= 8 ? N : 8;
                            setDataLength((byte)(N));
                            byte[] data = getDataBuffer(m_frame.send);
                            idx = 0;
                            // Each character is stored as its low byte, and copying stops at the
                            // end of the text or of the buffer, whichever comes first.
                            if (0 < data.Length)
                                while (idx < len)
                                {
                                    byte ch = (byte)value[idx];
                                    data[idx] = ch;
                                    if (++idx >= data.Length) break;
                                }
                            setDataBuffer(data);
                            break;
                        }
                }

                // garbage collection safe-guard
                GC.KeepAlive(this);
            }
        }

        public byte[] Data
        {
            // Raw access to the payload. Writing it bypasses Format, so SN may decode it
            // differently from how it was built.
            get { return getDataBuffer(m_frame.send); }
            set { setDataBuffer(value); }
        }

        [Sys.Category("Properties")]
        [Sys.Browsable(false)]
        public string HexData
        {
            get
            {
                byte[] data = getDataBuffer(m_frame.send);
                if (data == null) return "";
                return CStringConverter.ToHex(data, data.Length);
            }
        }
    }

    //------------------------------------------------------

    public class CFrameSetCustSerial1 : CFrameSetSerial
    {
        public CFrameSetCustSerial1()
            : base("Set Customer Serial Version-1", 0xB3)
        {
            m_shortName = "Set SN1";
        }

        public static new CFrameSetCustSerial1 fromArray(Byte[] data)
        {
            CFrameSetCustSerial1 frm = new CFrameSetCustSerial1();
            return frm.probe(data, 2, 3) ? frm : null;
        }
    }

    //------------------------------------------------------

    public class CFrameSetCustSerial2 : CFrameSetSerial
    {
        public CFrameSetCustSerial2()
            : base("Set Customer Serial Version-2", 0xB4)
        {
            m_shortName = "Set SN2";
        }

        public static new CFrameSetCustSerial2 fromArray(Byte[] data)
        {
            CFrameSetCustSerial2 frm = new CFrameSetCustSerial2();
            return frm.probe(data, 2, 3) ? frm : null;
        }
    }

    //------------------------------------------------------

    public class CFrameTuneAllUB : CCrcFrame
    {
        /// <summary>
        /// The three-byte payload is [frequency high, frequency low, port]. Each setter rebuilds
        /// the whole payload and copies the other field from send, so setting one keeps the other.
        /// </summary>
        public CFrameTuneAllUB()
            : base("Tune All User Bands", 0xB5, 3, 1)
        {
            Support[OS.CHIP_MCDI] = 0xB;
            Support[OS.CHIP_TRITON] = 0x100000;
            Support[OS.CHIP_TWO] = 0x1;

            // garbage collection safe-guard
            Frequency = 0;
            Port = 0;
            GC.KeepAlive(this);
        }

        public static new CFrameTuneAllUB fromArray(Byte[] data)
        {
            CFrameTuneAllUB frm = new CFrameTuneAllUB();
            return frm.probe(data, 2, 3) ? frm : null;
        }

        [MyCategory("Properties", "MHz")]
        [Sys.Description("Value stored on 16 bits")]
        public int Frequency
        {
            set
            {
                // Only the upper bound is clamped. For example, 1210 MHz is 0x04BA and is stored
                // as 04 BA.
                value = (value <= 0xFFFF) ? value : 0xFFFF;
                byte[] buf = new byte[3];
                buf[0] = (byte)(value >> 8);
                buf[1] = (byte)(value);
                // send[4] is the third payload byte, which holds the current port.
                buf[2] = (byte)(m_frame.send[4]);
                setDataBuffer(buf);
            }

            get
            {
                byte[] buf = m_frame.send;
                return (buf[2] << 8) | buf[3];
            }
        }

        [Sys.Description("Value in range 0-5")]
        [Sys.Category("Properties")]
        public uint Port
        {
            set
            {
                // Ports above 5 are clamped to 5; the frequency bytes are carried over from
                // send[2] and send[3].
                value = (value <= 0x5) ? value : 0x5;
                byte[] buf = new byte[3];
                buf[0] = (byte)(m_frame.send[2]);
                buf[1] = (byte)(m_frame.send[3]);
                buf[2] = (byte)(value);
                setDataBuffer(buf);
            }

            get { return m_frame.send[4]; }
        }

        protected override int check_answer(Byte[] answer)
        {
            return check_ack(answer);
        }
    }

    //------------------------------------------------------

    public class CNvramBurnInRun : CCrcFrame
    {
        public CNvramBurnInRun()
            : base("Burn In Run", 0xB6, 4, 1)
        {
            Support[OS.CHIP_MCDI] = 0x10;
            m_flag = ENABLED_EXE | ENABLED_INI2;
            // The first payload byte is fixed at 0x5A. updateCrc is called after this direct write
            // because no setDataBuffer call follows it here.
            m_frame.send[2] = 0x5a;
            updateCrc();

            // garbage collection safe-guard
            GC.KeepAlive(this);
        }

        public static new CNvramBurnInRun fromArray(Byte[] data)
        {
            CNvramBurnInRun frm = new CNvramBurnInRun();
            return frm.probe(data, 2, 3) ? frm : null;
        }

        /** Misc flag */
        [Sys.Category("Properties")]
        [Sys.Description("Start/Stop Burn In Mode")]
        public bool Run
        {
            [return: Srl.MarshalAs(Srl.UnmanagedType.U1)]
            get
            {
                // send[3] packs the options: bit 0 Run, bit 1 Delay, bit 2 Halt, bits 3–4 Pattern
                // and bits 5–7 Error. Each setter changes only its own bits and then calls
                // setDataBuffer(null).
                bool ret = (m_frame.send[3] & 0x1) != 0;
                return ret;
            }
            [param: Srl.MarshalAs(Srl.UnmanagedType.U1)]
            set
            {
                if (value) m_frame.send[3] |= 1;
                else m_frame.send[3] &= unchecked ((byte)~1);
                setDataBuffer(null);
            }
        }

        [Sys.Category("Properties")]
        [Sys.Description("Start Burn In on next boot")]
        public bool Delay
        {
            [return: Srl.MarshalAs(Srl.UnmanagedType.U1)]
            get
            {
                bool delay = ((m_frame.send[3] & 0x2) >> 1) != 0;
                return delay;
            }
            [param: Srl.MarshalAs(Srl.UnmanagedType.U1)]
            set
            {
                if (value) m_frame.send[3] |= 2;
                else m_frame.send[3] &= unchecked ((byte)~2);
                setDataBuffer(null);
            }
        }

        [Sys.Category("Properties")]
        [Sys.Description("The device will not be operational on Burn In failure")]
        public bool Halt
        {
            [return: Srl.MarshalAs(Srl.UnmanagedType.U1)]
            get
            {
                bool halt = ((m_frame.send[3] & 0x4) >> 2) != 0;
                return halt;
            }
            [param: Srl.MarshalAs(Srl.UnmanagedType.U1)]
            set
            {
                if (value) m_frame.send[3] |= 4;
                else m_frame.send[3] &= unchecked ((byte)~4);
                setDataBuffer(null);
            }
        }

        public enum PATTERN : byte
        {
            COUNTINUOUSLY = 0x00,
            SEQUENCE = 0x08,
            INVALID_1 = 0x10,
            INVALID_2 = 0x18
        };

        [Sys.Category("Properties")]
        [Sys.Description("Set the Burn In pattern")]
        public PATTERN Pattern
        {
            get
            {
                PATTERN ret = PATTERN.COUNTINUOUSLY;
                // Masking with 0x18 leaves only 0, 8, 16 or 24, which match the four enum members
                // one to one.
                switch ((m_frame.send[3] & 0x18))
                {
                    case 0: ret = PATTERN.COUNTINUOUSLY; break;
                    case 1: break;
                    case 2: break;
                    case 3: break;
                    case 4: break;
                    case 5: break;
                    case 6: break;
                    case 7: break;
                    case 8: ret = PATTERN.SEQUENCE; break;
                    case 9: break;
                    case 10: break;
                    case 11: break;
                    case 12: break;
                    case 13: break;
                    case 14: break;
                    case 15: break;
                    case 16: ret = PATTERN.INVALID_1; break;
                    case 17: break;
                    case 18: break;
                    case 19: break;
                    case 20: break;
                    case 21: break;
                    case 22: break;
                    case 23: break;
                    case 24: ret = PATTERN.INVALID_2; break;
                }
                return ret;
            }

            set
            {
                // 0xE7 clears bits 3 and 4 before the enum value is OR-ed in. The enum values are
                // already shifted into place, so SEQUENCE sets 0x08.
                m_frame.send[3] = (byte)((m_frame.send[3] & 0xE7) | (byte)value);
                setDataBuffer(null);
            }
        }

        /** Error Number Tolerated */
        [Sys.Category("Properties")]
        [Sys.Description("Set the tolerated number of reboot (Value stored on 3 bits)")]
        public int Error
        {
            get { return m_frame.send[3] >> 5; }

            set
            {
                if (value < 0) value = 0;
                else if (value > 7) value = 7;

                // The tolerated count is clamped to 0–7 and shifted into the top three bits. For
                // example, 3 becomes 0x60 while the lower five bits are kept.
                m_frame.send[3] = (byte)((m_frame.send[3] & 0x1F) | (value << 5));
                setDataBuffer(null);
            }
        }

        /** Duration */
        [Sys.Category("Properties")]
        [Sys.Description("Duration in Minutes (Value stored on 16 bits)")]
        public int Duration
        {
            get
            {
                byte[] buf = m_frame.send;
                return (buf[4] << 8) | buf[5];
            }

            set
            {
                // The duration is clamped to 1–2044 minutes (0x7FC) and stored big-endian in
                // send[4] and send[5]; the upper byte can therefore never exceed 0x07.
                if (value < 1) value = 1;
                else if (value > 0x7fc) value = 0x7fc;
                m_frame.send[4] = (byte)(value >> 8);
                m_frame.send[5] = (byte)(value);
                setDataBuffer(null);
            }
        }

        public static int TEMPERATURE_MIN;
		public static int TEMPERATURE_MAX;
        public static int ERROR_MIN;
        public static int ERROR_MAX;
        public static int DURATION_MIN;
        public static int DURATION_MAX;

        static CNvramBurnInRun()
        {
            // The duration and error limits equal the clamps in their setters; the temperature
            // limits span the signed byte range.
            DURATION_MAX = 0x7fc;
            DURATION_MIN = 1;
            ERROR_MAX = 7;
            ERROR_MIN = 0;
            TEMPERATURE_MAX = 0x7f;
            TEMPERATURE_MIN = -128;
        }
    }

    /// <summary>
    /// Lets a property grid expand a CNvramBurnInStatus and show only a chosen subset of its
    /// properties.
    /// </summary>
    public class CFrameBurnInStatusTypeConverter : Sys.ExpandableObjectConverter
    {
        [return: Srl.MarshalAs(Srl.UnmanagedType.U1)]
        public override bool GetPropertiesSupported(Sys.ITypeDescriptorContext context)
        {
            return true;
        }

        public override Sys.PropertyDescriptorCollection GetProperties(Sys.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // For any other kind of value, the collection stays empty, so nothing is listed under
            // the expanded node.
            CNvramBurnInStatus status = value as CNvramBurnInStatus;
            Sys.PropertyDescriptorCollection props = new Sys.PropertyDescriptorCollection(null), base_props
              = Sys.TypeDescriptor.GetProperties(value);

            if (status != null)
            {
                props.Add(base_props["Set"]);
                props.Add(base_props["Completed"]);
                props.Add(base_props["Failed"]);
                props.Add(base_props["Reboot"]);
                props.Add(base_props["Time"]);

                // The five signal properties are listed only when the status reports signal
                // parameters, after the five basic ones.
                if (status.hasSignalParams())
                {
                    props.Add(base_props["NumberOfNoLocks"]);
                    props.Add(base_props["MinPower"]);
                    props.Add(base_props["MaxPower"]);
                    props.Add(base_props["MinSNR"]);
                    props.Add(base_props["MaxSNR"]);
                }
            }

            // Properties appear in the order they were added here, not in the type's declaration
            // order.
            return props;
        }
    }
}

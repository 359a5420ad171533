/*
 * Encodes and decodes a configure frame (command 0x41) whose fields start at m_offset. Byte +1
 * holds the UB (top 5 bits) and the top of the input frequency, +2 its low byte, +3 the
 * polarization/band switch code, +4 the AGC (top 5 bits) and the top of the output frequency, +5
 * its low byte, and +6 the bandwidth. Frequencies are 11-bit values stored minus FREQ_OFFSET. The
 * short form uses offset 0 in an 8-byte frame, and every setter clamps its input and finishes with
 * setCrc.
 */
using System;
using System.ComponentModel;

public class CFrameDlnbConfig : CDlnbFrame {
    /// <summary>
    /// Frequencies are stored minus this value, so 300 encodes as 0 and the 11-bit maximum 2047
    /// encodes 2347.
    /// </summary>
    private static int FREQ_OFFSET = 300;
    private int m_offset;

    public CFrameDlnbConfig()
    : base("Configure", 0x41, 8) {
        m_offset = 0;
        setCrc();
    }

    /// <summary>
    /// Lets a subclass shift all fields by offset bytes in a frame of size bytes.
    /// </summary>
    protected CFrameDlnbConfig(int offset, int size)
    : base("Configure", 0x41, size) {
        m_offset = offset;
        setCrc();
    }

    public static CFrameDlnbConfig fromArray(byte[] data) {
        CFrameDlnbConfig frame = new CFrameDlnbConfig();
        // Tries the short layout first and falls back to the long one, which returns null if it
        // also fails.
        if (frame.probe(data, 1, 5u)) {
            return frame;
        }

        return CFrameDlnbConfigLong.fromArray(data);
    }

    public override string getTuneProps(decimal ubFreq) {
        int lo;
        object[] arr;
        ValueType freqObj, bwObj, agcObj;
        char polChar, posChar;
        sbyte pol;
        int f;
        // Example: LOW band with InputFreq 1250 gives 1250 - 300 + 10050 = 11000 MHz.
        if (Band != BAND.LOW)
        {
            lo = 10900;
        }
        else
        {
            lo = 10050;
        }

        f = InputFreq - FREQ_OFFSET + lo;
        if (Polarization != POLARIZATION.HORIZONTAL)
        {
            pol = 86;
        }
        else
        {
            pol = 72;
        }

        polChar = (char)pol;
        // Only bit 2 of byte +3 is read, which gives 'A' or 'B'.
        posChar = (char)((((uint)m_frame.send[m_offset + 3] >> 2) & 1u) + 65u);
        arr = new object[7];
        freqObj = UB + 1; // on this side they start at 1
        arr[0] = freqObj;
        arr[1] = f; // MHz
        arr[2] = polChar;
        ValueType valueType = OutputFreq;
        arr[3] = valueType; // MHz
        bwObj = Bandwidth;
        arr[4] = bwObj; // MHz
        arr[5] = posChar;
        agcObj = AGC;
        arr[6] = agcObj;
        return string.Format(": UB{0} {5}-{1}-{2} => {3}MHz BW={4}MHz AGC={6}", arr);
    }

    [Category("Properties")]
    public int UB {
        get {
            return m_frame.send[m_offset + 1] >> 3; // 0 .. 31
        }
        set {
            // Values outside 0..31 are clamped, not wrapped. The low 3 bits of the byte belong to
            // InputFreq and are kept.
            if (value < 0) {
                value = 0;
            } else {
                int value2;
                if (value > 31) {
                    value2 = 31;
                } else {
                    value2 = value;
                }
                value = value2;
            }

            int num = m_offset + 1;
            byte[] array = m_frame.send;
            array[num] = (byte)((array[num] & 7) | (value << 3)); // 0 .. 31
            setCrc();
        }
    }

    [Category("Properties")]
    public int InputFreq {
        get {
            int offset = m_offset;
            byte[] send = m_frame.send;
            // Example: byte +1 low bits 3 and byte +2 0xE8 give 1000, which reads as 1300.
            return ((send[offset + 1] & 7) << 8 | send[offset + 2]) + FREQ_OFFSET;
        }
        set {
            // Clamped to 300..2347 so the value fits 11 bits after FREQ_OFFSET is subtracted; the
            // UB bits in byte +1 are preserved.
            if (value < FREQ_OFFSET) {
                value = FREQ_OFFSET;
            } else {
                int value2;
                if (value > 2347) {
                    value2 = 2347;
                } else {
                    value2 = value;
                }
                value = value2;
            }

            value -= FREQ_OFFSET;
            int num = m_offset + 1;
            byte[] array = m_frame.send;
            array[num] = (byte)((array[num] & 248) | (value >> 8));
            m_frame.send[m_offset + 2] = (byte)value;
            setCrc();
        }
    }

    [Category("Properties")]
    public POLARIZATION Polarization {
        get {
            POLARIZATION result = POLARIZATION.VERTICAL;
            // Codes 1 and 2 read as horizontal and codes 0 and 3 as vertical, matching what
            // setSwitch writes.
            switch (m_frame.send[m_offset + 3] & 3) {
                case 0: {
                    result = POLARIZATION.VERTICAL;
                    break;
                }
                case 1: {
                    result = POLARIZATION.HORIZONTAL;
                    break;
                }
                case 2: {
                    result = POLARIZATION.HORIZONTAL;
                    break;
                }
                case 3: {
                    result = POLARIZATION.VERTICAL;
                    break;
                }
            }
            return result;
        }
        set {
            // Rewrites both switch bits and keeps the current band.
            setSwitch(value, Band);
        }
    }

    [Category("Properties")]
    public BAND Band {
        get {
            // Bit 1 is inverted, so codes 0 and 1 give 1 and codes 2 and 3 give 0. With BAND.LOW
            // as 0, this round-trips through setSwitch.
            BAND result = (BAND)(byte)(~(m_frame.send[m_offset + 3] >> 1) & 1);
            return result;
        }
        set {
            // Rewrites both switch bits and keeps the current polarization.
            setSwitch(Polarization, value);
        }
    }

    [Category("Properties")]
    public int AGC {
        get {
            return m_frame.send[m_offset + 4] >> 3;    // 0..31
        }
        set {
            // Clamped to 0..31; the low 3 bits of byte +4 belong to OutputFreq and are kept.
            if (value < 0) {
                value = 0;
            } else {
                int value2;
                if (value > 31) {
                    value2 = 31;
                } else {
                    value2 = value;
                }
                value = value2;
            }

            var frame = m_frame;
            var _offset = m_offset + 4;
            var send_array = frame.send;
            send_array[_offset] = (byte)((send_array[_offset] & 7) | (value << 3));
            setCrc();
        }
    }

    [Category("Properties")]
    public int OutputFreq {
        get {
            var _offset = m_offset;
            var send_array = m_frame.send;
            return ((((int)send_array[_offset + 4] & 7) << 8) |
                    (int)send_array[_offset + 5]) + FREQ_OFFSET;
        }
        set {
            // Uses the same 300..2347 clamp as InputFreq; the AGC bits in byte +4 survive the
            // write.
            if (value < FREQ_OFFSET) {
                value = FREQ_OFFSET;
            } else {
                int value2;
                if (value > 2347) {
                    value2 = 2347;
                } else {
                    value2 = value;
                }
                value = value2;
            }

            value -= FREQ_OFFSET;
            var frame = m_frame;
            var _offset = m_offset + 4;
            var send_array = frame.send;
            send_array[_offset] = (byte)((int)send_array[_offset] & 248);
            send_array[_offset] |= (byte)(value >> 8);
            m_frame.send[m_offset + 5] = (byte)value;
            setCrc();
        }
    }

    [Category("Properties")]
    public int Bandwidth {
        get {
            // & -129 clears bit 7 and returns the low 7 bits (0..127).
            return m_frame.send[m_offset + 6] & -129;
        }
        set {
            if (value < 0) {
                value = 0;
            } else {
                int value2;
                if (value > 127) {
                    value2 = 127;
                } else {
                    value2 = value;
                }
                value = value2;
            }

            int num = m_offset + 6;
            byte[] array = m_frame.send;
            // The value is clamped to 0..127 first so it cannot spill into bit 7, which is
            // preserved.
            array[num] = (byte)((int)array[num] & 0x80 | value);
            setCrc();
        }
    }

    /// <summary>
    /// Switch codes in the low two bits of byte +3 are: vertical with LOW 3, vertical otherwise 0,
    /// horizontal with a non-LOW band 1, horizontal with LOW 2. Both bits are cleared first, so a
    /// polarization that is neither value leaves them 0.
    /// </summary>
    private void setSwitch(POLARIZATION polarization, BAND band) {
        int num = m_offset + 3;
        byte[] array = m_frame.send;
        array[num] = (byte)(array[num] & 252u);
        int pol_bits = 0;
        if (polarization == POLARIZATION.VERTICAL) {
            int num2;
            if (band != BAND.LOW) {
                num2 = 0;
            } else {
                num2 = 3;
            }
            pol_bits = num2;
            int num3 = m_offset + 3;
            byte[] array2 = m_frame.send;
            array2[num3] = (byte)((int)array2[num3] | pol_bits);
        } else {
            if (polarization == POLARIZATION.HORIZONTAL) {
                int band_bits;
                if (band != BAND.LOW) {
                    band_bits = 1;
                } else {
                    band_bits = 2;
                }
                pol_bits = band_bits;
                int num3 = m_offset + 3;
                byte[] array3 = m_frame.send;
                array3[num3] = (byte)((int)array3[num3] | pol_bits);
            }
        }
        setCrc();
    }
}

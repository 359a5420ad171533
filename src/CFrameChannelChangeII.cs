/*
 * Builds and decodes a channel-change frame whose tuning fields live in m_frame.send. Bytes 1 and
 * 2 hold an 11-bit tuning word, and byte 3 packs the band (bit 0), polarization (bit 1) and
 * position (bits 2–3). The Transponder property converts between that word and a frequency in MHz
 * using the current LO and band table, so the Lo setter re-encodes through it. getTuneProps
 * renders the decoded fields as text.
 */
using System;
using System.ComponentModel;

internal class CFrameChannelChangeII : CUbFilterII {
    private CBand m_band;

    private LO m_lo;

    public static CFrameChannelChangeII fromArray(byte[] data) {
        // Returns the frame only when probe accepts the data; otherwise it returns null.
        CFrameChannelChangeII frame = new CFrameChannelChangeII(0);
        CFrameChannelChangeII ret;
        if (frame.probe(data, 1, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }

        return ret;
    }

    public CFrameChannelChangeII(int ub)
    : base(ub, "Channel Change", 112, 4, 0) {
        m_shortName = "Tune";
        m_band = CBand.Ku();
        m_lo = new LO(9750, 10600);
        CBand band = m_band;
        // m_band and m_lo must be assigned before Transponder, because the Transponder setter
        // reads both of them.
        Transponder = band.get_Frequency(BAND.LOW);
    }

    public override string getTuneProps(decimal ubFreq) {
        object[] arr;
        byte[] send;
        string pinStr, validStr;
        ValueType freqObj, posObj;
        uint pin;
        char polChar;
        sbyte pol;
        uint t = (uint)Transponder;
        // (char)86 is 'V' and (char)72 is 'H'; any value other than HORIZONTAL is shown as 'V'.
        if (Polarization != POLARIZATION.HORIZONTAL) {
            pol = 86;
        } else {
            pol = 72;
        }
        polChar = (char)pol;
        validStr = pinStr = " ";
        send = m_frame.send;
        // The PIN suffix appears only when the first send byte is 113 and there are bytes past
        // index 4; otherwise pinStr stays a single space.
        if (send[0] == 113 && send.Length > 4) {
            pin = Module1.pinGet(send, 4);
            if (!Module1.pinIsValid(m_frame.send, 4))
                validStr = " (invalid size)";

            pinStr = string.Format(" PIN={0}{1}", (object)pin, (object)validStr);
        }
        GC.KeepAlive(this);
        arr = new object[6];
        freqObj = UB;
        arr[0] = freqObj;
        arr[1] = ubFreq;
        arr[2] = t;
        arr[3] = polChar;
        posObj = Position;
        arr[4] = posObj;
        arr[5] = pinStr;
        return string.Format(": {0}={1}MHz, {2}{3}({4}) {5}", arr);
    }

    public LO Lo {
        get {
            return m_lo;
        }
        set {
            // The tuning word depends on the LO, so it is re-encoded for the same transponder.
            int transponder = Transponder;
            m_lo = value;
            Transponder = transponder;
        }
    }

    [Category("Properties")]
    public POSITION Position {
        get {
            switch (m_frame.send[3] & 12)
            {
            case 0:
                return POSITION.A;
            case 4:
                return POSITION.B;
            case 8:
                return POSITION.C;
            case 12:
                return POSITION.D;
            }

            return POSITION.A;
        }
        set {
            byte[] send = m_frame.send;
            // & -13 clears bits 2–3 before the OR. The enum value is ORed in unshifted, so the
            // getter reads it back only when that value is 0, 4, 8 or 12.
            send[3] = (byte)((send[3] & -13) | (int)value);
        }
    }

    [Category("Properties")]
    public POLARIZATION Polarization {
        get {
            // Bit 1 is cast as it stands (0 or 2), so this matches the setter only when
            // HORIZONTAL's value is 2.
            POLARIZATION result = (POLARIZATION)(m_frame.send[3] & 2);
            return result;
        }
        set {
            int num = m_frame.send[3] & -3;
            if (value == POLARIZATION.HORIZONTAL)
            {
                num |= 2;
            }

            m_frame.send[3] = (byte)num;
        }
    }

    [Category("Properties")]
    public int Transponder {
        get {
            byte[] send = m_frame.send;
            BAND band = (BAND)(send[3] & 1);
            // Example: send[1] low bits 3 and send[2] 0xE8 give word 1000, and with an LO of 9750
            // for the band this returns 10850. Words below 213 are moved up by 2038, so word 100
            // reads as 2138.
            int frequency = ((send[1] & 7) << 8) | send[2];
            if (frequency < 213)
            {
                frequency += 2038;
            }

            LO lo = m_lo;
            return frequency + lo[band] + 100;
        }
        set {
            CBand band = m_band;
            LO lo = m_lo;
            // Inverse of the getter: 10850 minus 9750 and 100 gives 1000. 2138 is 2048 or more, so
            // it drops by 2038 back to 100. The band is chosen from the target frequency itself.
            int num = value - lo[band[value]] - 100;
            if (num >= 2048)
            {
                num -= 2038;
            }

            num &= 2047;
            int num2 = m_frame.send[3] & -2;
            if (m_band[value] == BAND.HIGH)
            {
                num2 |= 1;
            }

            byte[] send = m_frame.send;
            // Only the low 3 bits of send[1] take the word's top bits; the other bits of send[1]
            // and bits 1–7 of send[3] are kept.
            send[1] = (byte)((send[1] & 248) | (num >> 8));
            m_frame.send[2] = (byte)num;
            m_frame.send[3] = (byte)num2;
        }
    }
}

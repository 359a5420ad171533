/*
 * Queries the signal power of one user band: send[2] holds 0x91 and send[3] the band index. A
 * reply starting with 0xE4 gives the strength as the negated second byte.
 */
using System.ComponentModel;

public class MCGetUserBandFrame : SoldelinFrame {
    /// <summary>
    /// UB1..UB32 map to indices 0..31, the full range of the 5-bit field.
    /// </summary>
    public enum UserBand {
        UB1 = 0,
        UB2 = 1,
        UB3 = 2,
        UB4 = 3,
        UB5 = 4,
        UB6 = 5,
        UB7 = 6,
        UB8 = 7,
        UB9 = 8,
        UB10 = 9,
        UB11 = 10,
        UB12 = 11,
        UB13 = 12,
        UB14 = 13,
        UB15 = 14,
        UB16 = 15,
        UB17 = 16,
        UB18 = 17,
        UB19 = 18,
        UB20 = 19,
        UB21 = 20,
        UB22 = 21,
        UB23 = 22,
        UB24 = 23,
        UB25 = 24,
        UB26 = 25,
        UB27 = 26,
        UB28 = 27,
        UB29 = 28,
        UB30 = 29,
        UB31 = 30,
        UB32 = 31,
    }

    protected int strength;

    public MCGetUserBandFrame()
    : base("GetUserBandPower", 4, 2) {
        // -99 is reported until a valid reply arrives.
        strength = -99;
        bool flag = false;
        try {
            m_frame.send[2] = 0x91;
            flag = true;
        } finally {
            if (!flag)
                base.Dispose(true);
        }
    }

    [Description("Value stored on 5 bits (from 0 to 31)")]
    [Category("Properties")]
    public MCGetUserBandFrame.UserBand UB {
        get {
            return (MCGetUserBandFrame.UserBand)(m_frame.send[3] & 0x1f);
        }
        set {
            // The mask keeps 5 bits and clears the upper three, so an out-of-range value wraps: 33
            // is stored as 1 (UB2).
            m_frame.send[3] = unchecked((byte)((byte)value & 0x1f));
        }
    }

    [Category("Response")]
    public int SignalStrength {
        get {
            return strength;
        }
    }

    protected override int check_answer(byte[] answer) {
        int ret = base.check_answer(answer);
        if (ret == 0) {
            if (answer[0] != 0xe4) {
                ret = -1;
            } else {
                // Example: an answer[1] of 45 gives -45. Failures keep the previous value.
                strength = -answer[1];
            }
        }

        return ret;
    }
}

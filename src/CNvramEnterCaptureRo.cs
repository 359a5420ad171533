/*
 * Builds the enter-capture-area frame (sub 7, three send bytes) in two forms: a plain form that
 * expects no reply and an LZ form that expects one reply byte. Byte 2 carries 128 with the
 * compression mask in its low 3 bits. The Compression setter keeps the expected reply count in
 * step with that mask.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

internal class CNvramEnterCaptureRo : CNvramFilter {
    public CNvramEnterCaptureRo(byte comprMask)
    : base("Enter Capture Area (Read LZ)", 0x7f, 7, 3, 1) {
        m_shortName = "Capture LZ";
        m_flag = 0x400u;
        m_frame.init = true;
        // Only the low 3 bits of comprMask are kept.
        m_frame.send[2] = (byte)((int)comprMask & 7 | 128);
    }

    public CNvramEnterCaptureRo()
    : base("Enter Capture Area (Read)", 0x7f, 7, 3, 0) {
        m_shortName = "Capture";
        m_flag = 0x401u;
        m_frame.init = true;
        m_frame.send[2] = 128;
    }

    public static CNvramEnterCaptureRo fromArray(byte[] data) {
        CNvramEnterCaptureRo frame = null;
        // A byte 2 of exactly 128 selects the plain form, while 0x81..0x8F selects the LZ form.
        // Bit 3 is then dropped, so 0x89 is rebuilt as 0x81.
        if (data.Length == 3) {
            byte b = data[2];
            if (b != 128) {
                if ((b & 0xf0) == 128) {
                    frame = new CNvramEnterCaptureRo(b);
                }
            } else {
                frame = new CNvramEnterCaptureRo();
            }

            if (frame != null && frame.probe(data, 2, 1)) {
                return frame;
            }
        }

        return null;
    }

    protected override int check_answer(byte[] answer) {
        // When no reply is expected, the answer is accepted without the base check.
        if (m_frame.receive == 0) {
            return 0;
        }

        int ret = base.check_answer(answer);
        // A single-byte reply must start with 0xAE; otherwise the result is -3.
        if (ret == 0 && m_frame.receive == 1 && answer[0] != 0x000000ae) {
            return -3;
        }

        return ret;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool compression() {
        int num;
        if (Compression == 0) {
            num = 0;
        } else {
            num = 1;
        }
        return num != 0;
    }

    [Category("Properties")]
    public byte Compression {
        get {
            return (byte)(m_frame.send[2] & 7);
        }
        set {
            uint num = value & 7u;
            m_frame.send[2] = (byte)((byte)num | 128);
            uint num2 = num;
            if (num2 != 0) {
                // A nonzero mask expects one reply byte, and zero expects none.
                m_frame.receive = 1;
            } else {
                m_frame.receive = 0;
            }
        }
    }
}

/*
 * Base for the enter-area frames: it sets command 0x7f with the mode byte in send[1] and a 24-bit
 * flash address in send[2..4].
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

public class CNvramEnter : CNvramFilter {
    protected CNvramEnter(string name, byte mode, int offset)
    : base (name, 0x7f, mode, 5, 0) {
        m_flag |= 1u;
        m_frame.init = true;
        Offset = offset;
    }

    [Description("Flash memory address.\nIn decimal (4096) or hex (0x1000) format.")]
    [MyCategory("Properties", MyCategoryAttribute.Flag.ShowHex)]
    public int Offset {
        get {
            byte[] send = m_frame.send;
            // Big-endian: Offset 0x012345 is stored as 0x01, 0x23, 0x45. Bits above 24 are dropped
            // on write, so the getter is never negative.
            return ((send[2] << 8) | send[3]) << 8 | send[4];
        }
        set {
            m_frame.send[2] = (byte)(value >> 16);
            m_frame.send[3] = (byte)(value >> 8);
            m_frame.send[4] = (byte)value;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool getOffset(int* offset) {
        byte b = m_frame.send[1];
        // Only modes 2 and 5, the program-area write frames in this code, report an offset. For
        // any other mode, *offset is left untouched and false is returned.
        switch (b) {
            case 2:
            case 5: {
                *offset = Offset;
                return true;
            }
        }

        return false;
    }

    public byte getMode() {
        return m_frame.send[1];
    }
}

/*
 * LZ read variant of the program-area entry (mode 6): compression() always reports true, and the
 * constructor sets no support values. fromArray returns null when probe rejects the data.
 */
using System.Runtime.InteropServices;

internal class CNvramEnterProgRoLZ : CNvramEnter {
    public static CNvramEnterProgRoLZ fromArray(byte[] data) {
        CNvramEnterProgRoLZ frame = new CNvramEnterProgRoLZ(0);
        CNvramEnterProgRoLZ ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterProgRoLZ(int offset)
    : base("Enter Program Area (Read LZ)", 6, offset) {
        m_shortName = "Read PrgMem LZ";
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool compression() {
        return true;
    }
}

/*
 * LZ write variant of the program-area entry (mode 5): compression() always reports true, and
 * CNvramEnter.getOffset returns its address. Only an EXT support value is set.
 */
using System;
using System.Runtime.InteropServices;

internal class CNvramEnterProgWoLz : CNvramEnter {
    public static CNvramEnterProgWoLz fromArray(byte[] data) {
        CNvramEnterProgWoLz frame = new CNvramEnterProgWoLz(0);
        CNvramEnterProgWoLz ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterProgWoLz(int offset)
    : base("Enter Program Area (Write LZ)", 5, offset) {
        m_shortName = "Write PrgMem LZ";
        Support[OS.EXT] = 20u;
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool compression() {
        return true;
    }
}

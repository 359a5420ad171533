/*
 * Frame that enters the program area for reading (mode 3) with EXT and BOOT support values only;
 * fromArray returns null when probe rejects the data.
 */
using System;

internal class CNvramEnterProgRo : CNvramEnter {
    public static CNvramEnterProgRo fromArray(byte[] data) {
        CNvramEnterProgRo frame = new CNvramEnterProgRo(0);
        CNvramEnterProgRo ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterProgRo(int offset)
    : base("Enter Program Area (Read)", 3, offset) {
        m_shortName = "Read PrgMem";
        Support[OS.EXT] = 983040u;
        Support[OS.BOOT] = 1u;
        GC.KeepAlive(this);
    }
}

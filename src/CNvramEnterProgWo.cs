/*
 * Program-area write entry (mode 2), one of the two modes for which CNvramEnter.getOffset reports
 * the address; fromArray returns null when probe rejects the data.
 */
using System;

internal class CNvramEnterProgWo : CNvramEnter {
    public static CNvramEnterProgWo fromArray(byte[] data) {
        CNvramEnterProgWo frame = new CNvramEnterProgWo(0);
        CNvramEnterProgWo ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterProgWo(int offset)
    : base("Enter Program Area (Write)", 2, offset) {
        m_shortName = "Write PrgMem";
        Support[OS.MAIN] = 9u;
        Support[OS.EXT] = 655360u;
        Support[OS.BOOT] = 1u;
        GC.KeepAlive(this);
    }
}

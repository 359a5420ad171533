/*
 * Frame that enters the personalisation area for writing (mode 0) with per-OS support values;
 * fromArray builds it at offset 0 and returns null when probe rejects the data.
 */
using System;

internal class CNvramEnterPersoWo : CNvramEnter {
    public static CNvramEnterPersoWo fromArray(byte[] data) {
        CNvramEnterPersoWo frame = new CNvramEnterPersoWo(0);
        CNvramEnterPersoWo ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterPersoWo(int offset)
    : base("Enter Personalisation Area (Write)", 0, offset) {
        m_shortName = "Write DB";
        Support[OS.MAIN] = 9u;
        Support[OS.EXT] = 655360u;
        Support[OS.BOOT] = 1u;
        GC.KeepAlive(this);
    }
}

/*
 * Frame that enters the personalisation area for reading (mode 1) with per-OS support values;
 * fromArray builds it at offset 0 and returns it only when probe accepts the data.
 */
using System;

internal class CNvramEnterPersoRo : CNvramEnter {
    public static CNvramEnterPersoRo fromArray(byte[] data) {
        CNvramEnterPersoRo frame = new CNvramEnterPersoRo(0);
        CNvramEnterPersoRo ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterPersoRo(int offset)
    : base("Enter Personalisation Area (Read)", 1, offset) {
        m_shortName = "Read DB";
        Support[OS.MAIN] = 7u;
        Support[OS.EXT] = 655360u;
        Support[OS.BOOT] = 1u;
        GC.KeepAlive(this);
    }
}

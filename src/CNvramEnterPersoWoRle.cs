/*
 * RLE write variant of the personalisation-area entry (mode 4). Unlike the plain write, it sets no
 * EXT support entry, and fromArray returns null when probe rejects the data.
 */
using System;

internal class CNvramEnterPersoWoRle : CNvramEnter {
    public static CNvramEnterPersoWoRle fromArray(byte[] data) {
        CNvramEnterPersoWoRle frame = new CNvramEnterPersoWoRle(0);
        CNvramEnterPersoWoRle ret;
        if (frame.probe(data, 2, 1u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterPersoWoRle(int offset)
    : base("Enter Personalisation Area (Write RLE)", 4, offset) {
        m_shortName = "Write DB LZ";
        Support[OS.MAIN] = 9u;
        Support[OS.BOOT] = 1u;
        GC.KeepAlive(this);
    }
}

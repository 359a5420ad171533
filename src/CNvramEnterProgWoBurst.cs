/*
 * Burst form of the mode-2 program write: it sets flag bit 16 and grows the send buffer by one
 * trailing byte of 170, and fromArray probes with 17u.
 */
using System;

internal class CNvramEnterProgWoBurst : CNvramEnter {
    public static CNvramEnterProgWoBurst fromArray(byte[] data) {
        CNvramEnterProgWoBurst frame = new CNvramEnterProgWoBurst(0);
        if (frame.probe (data, 2, 17u)) {
            return frame;
        }

        return null;
    }

    public CNvramEnterProgWoBurst(int offset)
    : base("Enter Program Area (Write Burst)", 2, offset) {
        m_shortName = "Write PrgMem Burst";
        Support[OS.MAIN] = 9u;
        Support[OS.EXT] = 1507328u;
        Support[OS.BOOT] = 2u;
        m_flag |= 16u;
        // Array.Resize replaces m_frame.send with a longer copy, so the appended byte is written
        // through the new array.
        Array.Resize<byte>(ref m_frame.send, m_frame.send.Length + 1);
        byte[] send = m_frame.send;
        send[send.Length - 1] = 170;
        GC.KeepAlive(this);
    }
}

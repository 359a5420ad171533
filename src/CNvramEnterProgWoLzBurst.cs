/*
 * Adds a burst trailer to the mode-5 LZ write: the send buffer gains one byte of 170, flag bit 16
 * is set, and ToString appends " Burst" to the name.
 */
using System;

internal class CNvramEnterProgWoLzBurst : CNvramEnterProgWoLz {
    public static CNvramEnterProgWoLzBurst fromArray(byte[] data) {
        CNvramEnterProgWoLzBurst frame = new CNvramEnterProgWoLzBurst(0);
        if (!frame.probe(data, 2, 1u)) {
            return null;
        }

        // After probing, the frame is kept only if its last send byte is still 170; otherwise null
        // is returned.
        byte[] send = frame.m_frame.send;
        CNvramEnterProgWoLzBurst ret;
        if (send[send.Length - 1] == 170) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CNvramEnterProgWoLzBurst(int offset):
    base(offset) {
        Array.Resize<byte>(ref m_frame.send, m_frame.send.Length + 1);
        m_flag |= 16u;
        byte[] send = m_frame.send;
        send[send.Length - 1] = 170;
    }

    public override string ToString() {
        return this.m_name + " Burst";
    }
}

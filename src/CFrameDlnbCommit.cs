/*
 * Defines a five-byte commit frame with command 0x42, marked as a terminating frame, that exposes
 * STB ID, CRC and version in send bytes 1–3.
 */
using System.ComponentModel;

public class CFrameDlnbCommit : CDlnbFrame {
    public static CFrameDlnbCommit fromArray(byte[] data) {
        CFrameDlnbCommit frame = new CFrameDlnbCommit();
        CFrameDlnbCommit ret;
        if (frame.probe(data, 1, 5u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CFrameDlnbCommit()
    : base("Commit", 0x42, 5) {
        m_frame.term = true;
        // Every setter, including the one for CRC, ends with setCrc, so setCrc always sees the
        // byte just written.
        setCrc();
    }

    [Category("Properties")]
    [DisplayName("STB ID")]
    public byte ID {
        get {
            return m_frame.send[1];
        }
        set {
            m_frame.send[1] = value;
            setCrc();
        }
    }

    [Category("Properties")]
    public byte CRC {
        get {
            return m_frame.send[2];
        }
        set {
            m_frame.send[2] = value;
            setCrc();
        }
    }

    [Category("Properties")]
    public byte Version {
        get {
            return m_frame.send[3];
        }
        set {
            m_frame.send[3] = value;
            setCrc();
        }
    }
}

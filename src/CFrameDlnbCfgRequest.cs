/*
 * Defines a five-byte request frame with command 0x40, marked as an init frame, whose STB ID,
 * version and packet count sit in send bytes 1–3. Each setter writes its byte and then calls
 * setCrc, so the checksum follows every field change.
 */
using System.ComponentModel;

public class CFrameDlnbCfgRequest : CDlnbFrame {
    public static CFrameDlnbCfgRequest fromArray(byte[] data) {
        CFrameDlnbCfgRequest frame = new CFrameDlnbCfgRequest();
        CFrameDlnbCfgRequest ret;
        // Returns null unless probe accepts the data.
        if (frame.probe(data, 1, 5u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CFrameDlnbCfgRequest()
    : base("Config Request", 0x40, 5) {
        m_frame.init = true;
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
    public byte Version {
        get {
            return m_frame.send[2];
        }
        set {
            m_frame.send[2] = value;
            setCrc();
        }
    }

    [Category("Properties")]
    public byte Packets {
        get {
            return m_frame.send[3];
        }
        set {
            m_frame.send[3] = value;
            setCrc();
        }
    }
}

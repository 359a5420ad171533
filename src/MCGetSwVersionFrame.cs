/*
 * Requests the software version with byte 0x93 in send[2] and formats the reply's data buffer as
 * dot-separated text through CStringConverter.firmware.
 */
using System.ComponentModel;

public class MCGetSwVersionFrame : SoldelinFrame {
    protected string ver;

    public MCGetSwVersionFrame()
    : base("GetSwVersion", 4) {
        bool flag = false;
        try {
            m_frame.send[2] = 0x93;
            flag = true;
        } finally {
            if (!flag) {
                base.Dispose(true);
            }
        }
    }

    [Category("Response")]
    public string Version {
        get {
            return ver;
        }
    }

    protected override int check_answer(byte[] answer) {
        int ret = base.check_answer(answer);
        if (ret == 0) {
            // A first byte other than 0xE4 gives -1 and leaves the previous version string
            // unchanged; it is null at the start.
            if (answer[0] != 0xe4) {
                ret = -1;
            } else {
                byte[] buf = getDataBuffer(answer);
                ver = CStringConverter.firmware(buf, '.');
            }
        }

        return ret;
    }
}

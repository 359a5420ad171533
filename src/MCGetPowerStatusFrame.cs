/*
 * Requests the power status with byte 0x92 in send[2] and turns the reply into a text status.
 */
using System.ComponentModel;

public class MCGetPowerStatusFrame : SoldelinFrame {
    protected string status;

    public MCGetPowerStatusFrame()
    : base("GetPowerStatus", 2) {
        bool flag = false;
        try {
            m_frame.send[2] = 0x92;
            flag = true;
        } finally {
            // If the byte write throws, the partly built frame is disposed before the exception
            // propagates.
            if (!flag)
                base.Dispose(true);
        }
    }

    [Category("Response")]
    public string Power {
        get {
            return status;
        }
    }

    protected override int check_answer(byte[] answer) {
        int ret = base.check_answer(answer);
        if (ret == 0) {
            if (answer[0] != 0xe4) {
                ret = -1;
            } else {
                byte stt = answer[1];
                // Only reply values 1 and 2 set a status; any other value leaves the previous one,
                // which starts as null.
                if (stt == 1) {
                    status = "6-11V";
                } else if (stt == 2) {
                    status = ">11.5V";
                }
            }
        }
        return ret;
    }
}

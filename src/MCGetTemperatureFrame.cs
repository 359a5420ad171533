/// <summary>
/// Requests the temperature with byte 0x94 in send[2]. A successful reply starting with 0xE4 stores
/// answer[1] as a signed byte, so 0xFB reads as -5 °C. Failures keep the last value, which is 0 at
/// the start.
/// </summary>
public class MCGetTemperatureFrame : SoldelinFrame {
    protected int temp;

    public MCGetTemperatureFrame()
    : base("GetTemperature", 2) {
        bool flag = false;
        try {
            m_frame.send[2] = 0x94;
            flag = true;
        } finally {
            if (!flag) {
                base.Dispose(true);
            }
        }
    }

    [MyCategory("Response", "°C")]
    public int Temperature {
        get {
            return temp;
        }
    }

    protected override int check_answer(byte[] answer) {
        int ret = base.check_answer(answer);
        if (ret == 0) {
            if (answer[0] != 0xe4) {
                ret = -1;
            } else {
                temp = (sbyte)answer[1];
            }
        }

        return ret;
    }
}

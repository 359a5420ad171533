/*
 * Requests the serial number and keeps the reply's data buffer so Hex can display it.
 */
using System.ComponentModel;

public class MCGetSerialFrame : SoldelinFrame {
    protected byte[] m_data = null;

    public MCGetSerialFrame()
    : base("GetSerialNumber", 6) {
    }

    [Category("Response")]
    [DisplayName("Data")]
    public string Hex {
        get {
            byte[] data = m_data;
            string result;
            if (data == null)
                result = "";
            else
                result = CStringConverter.ToHex(data, data.Length);
            return result;
        }
    }

    protected override int check_answer(byte[] answer) {
        int ret = base.check_answer(answer);
        byte[] data = null;
        if (ret == 0) {
            if (answer[0] != 0xe4) {
                ret = -1;
            } else {
                data = getDataBuffer(answer);
            }
        }

        // Any failure, including a first byte other than 0xE4, resets m_data to null, and Hex then
        // shows an empty string.
        m_data = data;
        return ret;
    }
}

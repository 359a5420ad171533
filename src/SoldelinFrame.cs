/*
 * Creates and recognizes command frames that begin with bytes 0xe2 0xf1 and a command byte.
 * fromArray picks a subclass from the third byte and returns it only if that subclass's probe
 * accepts the data; otherwise it returns null. Both constructors write this three-byte header, and
 * replies are accepted only when they start with 0xe4.
 */
using System;

public class SoldelinFrame : CFilter, IDisposable {

    public static SoldelinFrame fromArray(byte[] data) {
        if (data.Length >= 3
            && data[0] == 0xe2 && data[1] == 0xf1) {
            SoldelinFrame frame;
            // Example: third byte 0x92 gives 146 - 144 = 2, which selects the power-status frame;
            // any byte outside 0x90–0x94 returns null.
            switch (data[2] - 144) {
                case 0:
                    frame = new MCGetSerialFrame();
                    break;
                case 1:
                    frame = new MCGetUserBandFrame();
                    break;
                case 2:
                    frame = new MCGetPowerStatusFrame();
                    break;
                case 3:
                    frame = new MCGetSwVersionFrame();
                    break;
                case 4:
                    frame = new MCGetTemperatureFrame();
                    break;
                default:
                    return null;
            }
            // If probe fails, control falls through to return null.
            if (frame.probe(data, 3, 1)) {
                return frame;
            }
        }
        return null;
    }
    protected SoldelinFrame(string name, int frameLen, int resLen)
        : base("[MC] " + name, frameLen, resLen) {
        m_shortName = name;
        m_flag = 0x00002000u;
        m_frame.send[0] = 0xe2;
        m_frame.send[1] = 0xf1;
        m_frame.send[2] = 0x91;
    }

    /// <summary>
    /// A fixed frame length of 3 makes this request header-only, with command byte 0x90.
    /// </summary>
    protected SoldelinFrame(string name, int resLen)
        : base("[MC] " + name, 3, resLen) {
        m_shortName = name;
        m_flag = 0x00002000u;
        m_frame.send[0] = 0xe2;
        m_frame.send[1] = 0xf1;
        m_frame.send[2] = 0x90;
    }

    #region AUTHENTICATION

    private void aut() {
    }

    #endregion

    protected byte[] getDataBuffer(byte[] answer) {
        // Note: размер блока в буфер не входит!
        byte[] data = new byte[answer.Length - 1];
        for (int i = 0; i < data.Length; i++) {
            data[i] = answer[i + 1];
        }
        return data;
    }

    protected override int check_answer(byte[] answer) {
        int ret = base.check_answer(answer);                                // Length
        if (ret == 0)
            ret = (answer[0] == 0xe4) ? ret : -1;
        return ret;
    }

    #region IDisposable Members

    protected virtual void Dispose(bool disposing) {
        if (disposing) {
            aut();
        }
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}

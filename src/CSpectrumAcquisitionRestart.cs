/*
 * Asks the device to capture the spectrum again using sub-command 0x07 and a byte send[2] whose
 * high nibble is 0xA and whose low three bits hold the compression level. The answer is either a
 * lone 0xAE byte, taken as success with no data, or a data block that is stored whole and clears
 * the frame timeout.
 */
using System.Linq;
using System.ComponentModel;

public class CSpectrumAcquisitionRestart : CNvramFilter
{

    protected byte[] m_data;   // buffer for data answer (from SCM)

    public CSpectrumAcquisitionRestart()
        : base("Spectrum Capture Again", ADDRESS.UC, 0x07, 3, 32)
    {
        m_shortName = "Spectrum Again";
        m_frame.init = true;
        m_frame.sleep = 4; ;

        // 0xA7 is marker 0xA0 with compression 7.
        m_frame.send[2] = 0xA7;
    }

    new public static CSpectrumAcquisitionRestart fromArray(byte[] data)
    {
        if (data != null && data.Length == 3)
        {
            // Only a third byte whose high nibble is 0xA is accepted before probe is tried.
            if ((data[2] & 0xF0) == 0xA0)
            {
                CSpectrumAcquisitionRestart pThis = new CSpectrumAcquisitionRestart();
                if (pThis.probe(data, 2, 1))
                    return pThis;
            }
        }
        return null;
    }

    [System.ComponentModel.Category("Properties")]
    public byte Compression
    {
        get
        {
            return (byte)(m_frame.send[2] & 0x07);
        }
        set
        {
            // The value is masked to three bits, so 9 becomes compression 1, giving the byte 0xA1.
            m_frame.send[2] = (byte)(0xA0 | (value & 0x07));
        }
    }

    [Browsable(false)]
    public byte[] Data
    {
        get { return m_data; }
    }

    protected override int check_answer(byte[] answer)
    {
        m_data = null;
        if (answer == null)
            return -1;
        int length = answer.Length;
        if (length < 1)
            return -1; // too short
        // Any other reply, even a single non-0xAE byte, is kept as data from offset 0 and counts
        // as success.
        if (0xAE == answer[0] && 1 == length)
            return 0;

        // PumpControl answer => data received
        m_data = ByteBuffer.Sub(answer, 0, length);
        m_frame.timeout = 0; // Activate spectrum acquisition
        return 0;
    }

}

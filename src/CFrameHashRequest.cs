/*
 * Asks for a hash value with command 0xBE. The data part of a successful reply is kept as a raw
 * byte array, and it is null after a failed one.
 */
using System.Linq;
using System.ComponentModel;

public class CFrameHashRequest : CCrcFrame
{
    protected byte[] m_data; // buffer for data answer (from SCM)

    public CFrameHashRequest() :
       base("Get Hash Value", 0xBE, 3, 7)
    {
        // Answer timeout of two 100 ms ticks, that is 200 ms.
        m_frame.timeout100ms = 0x02;
    }

    new public static CFrameHashRequest fromArray(byte[] data)
    {
        CFrameHashRequest pThis = new CFrameHashRequest();
        return (pThis.probe(data, 1, 0x0A)) ? pThis : null;
    }

    [Category("Response")]
    [DisplayName("Hash")]
    public byte[] HashValue
    {
        get { return m_data; }
    }

    protected override int check_answer(byte[] answer)
    {
        int status = base.check_answer(answer);
        m_data = (0 == status) ? getDataBuffer(answer) : null;
        return status;
    }
}

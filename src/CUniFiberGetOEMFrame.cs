/*
 * Reads the OEM byte with command 151, subcommand 3. check_answer checks only the checksum, not
 * the length, and takes byte 3.
 */
using System.ComponentModel;

public class CUniFiberGetOEMFrame : global::CUniFiberFrame
{
    protected byte m_oem;

    public CUniFiberGetOEMFrame()
        : base("[UF] GetOEM", 151, 5, 6)
	{
		m_oem = 0;
		m_frame.send[2] = 3;
		updateCrc();
	}

	[Category("Response")]
	public byte OEM
    {
        get
        {
			return m_oem;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        if (checkCrc(answer))
        {
			m_oem = answer[3];
            return 0;
        }

        return -1;
    }
}

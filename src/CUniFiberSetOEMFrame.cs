/*
 * Sends command 149, subcommand 34, with the OEM byte in byte 3; each change to it recomputes the
 * checksum.
 */
using System.ComponentModel;

public class CUniFiberSetOEMFrame : global::CUniFiberFrame
{
    public CUniFiberSetOEMFrame()
        : base("[UF] SetOEM", 149, 6, 1)
	{
		base.m_frame.send[2] = 34;
		base.m_frame.send[3] = 13;
		updateCrc();
	}

	[Category("Properties")]
	public byte OEM
    {
        get
        {
			return base.m_frame.send[3];
        }
        set
        {
			base.m_frame.send[3] = value;
			updateCrc();
        }
    }
}

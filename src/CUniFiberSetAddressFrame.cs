/*
 * Sends command 152 with the new device address in byte 2, masked to 0 to 3, and is built with
 * receive size 1.
 */
using System.ComponentModel;

public class CUniFiberSetAddressFrame : global::CUniFiberFrame
{
    public CUniFiberSetAddressFrame()
        : base("[UF] SetAddress", 152, 5, 1)
	{
		base.m_frame.send[2] = 0;
		updateCrc();
	}

	[Category("Properties")]
	public byte NewAddress
    {
        get
        {
			return base.m_frame.send[2];
        }
        set
        {
			base.m_frame.send[2] = (byte)((value & 3));
			updateCrc();
        }
    }
}

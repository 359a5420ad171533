/*
 * Base for read requests: each one sends command 151 in a five-byte frame, with the subcommand in
 * byte 2 and the device address in byte 1. The address is masked to its low two bits, so setting 6
 * stores 2, and the checksum is then recomputed.
 */
using System.ComponentModel;

public class CUniFiberGetFrame : CUniFiberFrame
{
    protected CUniFiberGetFrame(string name, byte subCmd, int rcvMax)
		: base(name, 151, 5, rcvMax)
	{
		base.m_frame.send[2] = subCmd;
		updateCrc();
	}

	[Description("Device internal address")]
    [Category("Properties")]
    public byte DeviceAddress
    {
        get
        {
			return (byte)(base.m_frame.send[1] & 3);
        }
        set
        {
			base.m_frame.send[1] = (byte)((value & 3));
			updateCrc();
        }
    }

    [Category("Properties")]
    [Description("Request Command ID")]
    public byte CMD_ID
    {
        get
        {
			return base.m_frame.send[2];
        }
    }

    [Description("Response Command ID")]
    [DisplayName("CMD_ID")]
    [Category("Response")]
    public byte RES_CMD_ID
    {
        get
        {
			return m_recvCmdID;
        }
    }
}

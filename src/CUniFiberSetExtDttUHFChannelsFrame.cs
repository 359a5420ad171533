/*
 * Sends command 149, subcommand 40, with the external DTT UHF channel count in byte 3; the count
 * starts at 1.
 */
using System.ComponentModel;

public class CUniFiberSetExtDttUHFChannelsFrame : global::CUniFiberFrame
{
    public CUniFiberSetExtDttUHFChannelsFrame()
        : base("[UF] SetDTTChannelCnt", 149, 6, 1)
    {
        m_frame.send[2] = 40;
		base.m_frame.send[3] = 1;
		updateCrc();
    }

	[Category("Properties")]
	[Description("Set the mechanical channel dial on the DTT Processing Unit to 0, otherwise the command will be ignored.")]
	public byte UHFChannels
    {
        get
        {
			return base.m_frame.send[3];
        }
        set
        {
			byte b;
			// Values above 16 are clamped, so setting 20 stores 16; 0 is stored as given.
			if (value <= 16u)
			{
				b = value;
			}
			else
			{
				b = 16;
			}
			value = b;
			base.m_frame.send[3] = value;
			updateCrc();
        }
    }
}

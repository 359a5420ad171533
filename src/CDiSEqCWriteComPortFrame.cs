/*
 * DiSEqC frame with command 56 whose fourth byte keeps high nibble 0xF0 and carries the port in
 * the low nibble.
 */
using System.ComponentModel;

public class CDiSEqCWriteComPortFrame : CDiSEqCFrame
{
	public CDiSEqCWriteComPortFrame() : base(56, false)
	{
		m_frame.send[3] = 240;
	}
	[Category("Properties"), Description("Value in range 0-15")]
	public byte Port
	{
		get
		{
			return (byte)(m_frame.send[3] & 15);
		}
		set
		{
			byte[] send = m_frame.send;
			// Clearing the low nibble before OR-ing keeps the 0xF0 part. Port 5 gives 0xF5.
			send[3] = (byte)(send[3] & 240);
			byte[] updated = m_frame.send;
			updated[3] = (byte)(updated[3] | (value & 15));
		}
	}
}

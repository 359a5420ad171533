using System;

using NXPCollection;
using System.ComponentModel;

class CNvramCodeRelocate : CCrcFrame
{
	public static CNvramCodeRelocate fromArray(Byte[] data)
	{
		CNvramCodeRelocate frame = new CNvramCodeRelocate(0);
		return (frame.probe(data, 1, 10)) ? frame : null;
	} // fromArray

	public enum MODE{MAIN_TO_RECOVERY, RECOVERY_TO_MAIN};
	
	// constructor
	public CNvramCodeRelocate(UInt32 crc) : base("Code Relocate", 0xA7, 4, 4)
	{
		Support[OS.LINUX] = 0x14;
		m_flag |= 0x20000;
		m_frame.sleep = 8;
		CRC = crc;
        GC.KeepAlive(this); // Must be here to avoid behavior only in C#
	} // ctor

	protected override Int32 check_answer(Byte[] answer)
	{
		// look for answer 0xBF ??? <F0> or <0F>
		if (answer != null && answer.Length == 4 && answer[1 - 1] == 0xBF)
		{
			m_frame.timeout = 0;

			Int32 result = 0;
			// Byte 2 at or below 0x0F is a failure, giving -1; anything higher gives 0.
			if (answer[3 - 1] <= 0x0F)
				result = ~result; // 0xFFFFFFFF

			return result; // 0 or -1
		} // if

		// Answers that are not 0xBF replies still count as success.
		return 0;
	} // check_answer

	[Category("Properties")]
	public UInt32 CRC
	{
		get 
		{ 
		    Byte[] p = m_frame.send;
		    // The CRC sits big-endian in bytes 2 to 5.
		    return (((((UInt32)p[3 - 1] << 8) | p[4 - 1]) << 8) | p[5 - 1]) << 8 | p[6 - 1];		
        } // get

		set
		{
			Byte[] data = new Byte[4];
			data[0] = (Byte)(value >> 24);
			data[1] = (Byte)(value >> 16);
			data[2] = (Byte)(value >> 8);
			data[3] = (Byte)value;
			setDataBuffer(data);
		} // set
	} // CRC

	[Category("Properties")]
	public MODE Mode
	{
		get
		{
			// An 8-byte frame means recovery-to-main, since only that mode adds the flag byte.
			return (m_frame.send.Length == 7 + 1) ? MODE.RECOVERY_TO_MAIN : MODE.MAIN_TO_RECOVERY;
		} // get

		set
		{
			if (value == MODE.RECOVERY_TO_MAIN)
			{
				// Recovery-to-main grows the frame to 8 bytes with flag 0xAA at byte 6; the other
				// mode goes back to 7, and the CRC is recomputed.
				Array.Resize<Byte>(ref m_frame.send, 7 + 1);
				m_frame.send[2 - 1] = 8;// Lenght, now include a Mode Flag
                m_frame.send[7 - 1] = 0xAA;
			}
			else
			{
				Array.Resize<Byte>(ref m_frame.send, 7);
				m_frame.send[2 - 1] = 7;// Lenght, only crc frame
			}
			updateCrc();
		} // set
	} // Mode
} // class CNvramCodeRelocate

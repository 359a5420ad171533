/*
 * Defines frames that read and write a customer factory identifier. The get frame comes from
 * CFrameGetFactory. The set frame is a CCrcFrame whose payload of 1 to 16 bytes starts out filled
 * with 0xFF. A second set class differs only in its name and command code. Every class has a
 * static fromArray that builds a default instance and returns it only when probe accepts the
 * bytes, otherwise null. Set frames change their payload through setDataLength and setDataBuffer
 * on m_frame.send, and they judge replies through check_ack.
 */
using System;
using System.ComponentModel;

public class CFrameGetCustFactory2 : CFrameGetFactory
{
	public CFrameGetCustFactory2() : base("Get Customer Factory Version-2", 0x96, 0x13)
	{
		m_shortName = "Get HWID2";
        Support[OS.WINDOWS] = 0x02010119;
        Support[OS.MAC]     = 0x0B;
        Support[OS.LINUX]   = 0x00100000;
		Support[OS.WINDOWS_ALDANOR_MINI]	= 0x1;
        
		m_flag = 0x10000;
        GC.KeepAlive(this); // Must be here to avoid behavior only in C#
	} // GetCustFactory2

	/// <summary>
	/// Callers must expect null, because the new frame is discarded whenever probe rejects the
	/// bytes.
	/// </summary>
	public static CFrameGetCustFactory2 fromArray(byte[] data)
	{
		CFrameGetCustFactory2 frame = new CFrameGetCustFactory2();
		return (frame.probe(data, 2, 3)) ? frame : null;
	} // fromArray
} // class CFrameGetCustFactory2

	public class CFrameSetCustFactory1 : CCrcFrame
	{
		/// <summary>
		/// CFrameSetCustFactory2 reaches this overload to get command 0x98 and the Version-2 names;
		/// init then applies the same support entries and 0xFF fill as the version-1 constructor.
		/// </summary>
		public CFrameSetCustFactory1(bool v2) : base("Set Customer Factory Version-2", 0x98,
            0x10, 1)
		{
			m_shortName = "Set HWID2";
			init();

		} // SetCustFactory1		

		public CFrameSetCustFactory1() : base("Set Customer Factory Version-1", 0x97,
			0x10, 1)
		{
			m_shortName = "Set HWID1"; 
			init();
		} // SetCustFactory1


		public static CFrameSetCustFactory1 fromArray(byte[] data)
		{
			CFrameSetCustFactory1 frame = new CFrameSetCustFactory1();
			return (frame.probe(data, 2, 3)) ? frame : null;
		} // fromArray

		/// <summary>
		/// The getter counts every send byte except three as payload. The setter clamps to 1..16
		/// before resizing, so 0 becomes 1 and 40 becomes 16. Because it hides the base property
		/// with new, only callers typed as this class get the clamping.
		/// </summary>
		public new byte DataLength
		{
			get { return (byte)(m_frame.send.Length - 3); }
			set 
			{
				if (value > 0x10) value = 0x10; 
				else if (value < 1) value = 1;
				setDataLength(value); 
			}
		}


		public byte[] Data
		{
			get { return getDataBuffer(m_frame.send); }
			set { setDataBuffer(value); }
		}

		public string AsciiData 
		{
			get { return CStringConverter.ToAscii(getDataBuffer(m_frame.send)); }
			// The payload length follows the string length but is clamped to 8..16. A 5-character
			// string gives length 8 with 5 bytes written, and a 20-character string gives length
			// 16. Each char is cut to its low byte by the cast.
			set 
			{   
				int i;
				int len = value.Length;
				byte[] buf; byte b;

				int length;
				length = value.Length;
				if(length > 16)
				length = 16;
				else if(length < 8)
				length = 8;

				setDataLength((byte)length);

				buf = getDataBuffer(m_frame.send);

				// The loop is bounded by both the buffer and the string, so characters past the
				// payload length are dropped and payload bytes past the string are not written.
				for(i = 0; i < buf.Length && i < len; i++)
				{
					b = (byte)value[i];
					buf[i] = b;
				} // for
				setDataBuffer(buf);
			}
		}


		[Browsable(false)]
		[Category("Properties")]
		public string HexData
		{
			get 
			{
				byte[] buf = getDataBuffer(m_frame.send);
				// Returns an empty string rather than failing when no payload buffer exists.
				if(buf == null) return "";
				return CStringConverter.ToHex(buf, buf.Length); 
			}
		}


		/// <summary>
		/// Both constructors run this after the base constructor has sized the send buffer, so a
		/// new frame's whole payload reads as 0xFF until data is set.
		/// </summary>
		protected void init() 
		{
			m_flag = 0x20000;
            Support[OS.MAC] = 0x0B;
			Support[OS.LINUX]   = 0x00100000;
			Support[OS.WINDOWS_ALDANOR_MINI]	= 0x1;
			byte[] buf = getDataBuffer(m_frame.send);
		
			for(int i = 0; i < buf.Length; i++)
				buf[i] = 0xFF;		

			setDataBuffer(buf);
            GC.KeepAlive(this); // Must be here to avoid behavior only in C#
		} // init
		
		/// <summary>
		/// Success comes from check_ack alone; nothing is read back from the reply.
		/// </summary>
		protected override int check_answer(byte[] answer)
		{
			return check_ack(answer);
		} // check_answer
		
	} // class CFrameSetCustFactory1

	public class CFrameSetCustFactory2 : CFrameSetCustFactory1
	{
		public CFrameSetCustFactory2() : base(true)
		{} // SetCustFactory2

		/// <summary>
		/// Hides the base fromArray so that the probe is made against a command-0x98 frame and the
		/// result is typed as this class.
		/// </summary>
		public static new CFrameSetCustFactory2 fromArray(byte[] data)
		{
			CFrameSetCustFactory2 frame = new CFrameSetCustFactory2();
			return (frame.probe(data, 2, 3)) ? frame : null;
		} // fromArray
	} // class CFrameSetCustFactory2

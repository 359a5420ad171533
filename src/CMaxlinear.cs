using System;
using System.Runtime.CompilerServices;

using NXPCollection;

/// <summary>
/// Class for all Maxlinear UNICABLE 2.2/2.4 frames
/// </summary>
class CMaxlinearFilter : CUnicableII
{
	protected static Int32 MAX_FRAME_LENGTH = 32;

	// running totals of a config download
	protected static Int32 load_size = 0;
	protected static UInt16 load_cksum = 0;
	protected static UInt16 load_fcks = 0;

	// ctor
	protected CMaxlinearFilter(String name, Byte cmd, Int32 sendMax, Int32 rcvMax) : base("[Proprietary] " + name, cmd, sendMax, rcvMax)
	{
		Support[OS.WINDOWS] = 0x0201010C;
        m_shortName = name;
		m_flag = 0x40000;
		m_frame.toggle = false;
		m_frame.retry = false;
		m_frame.receive = 0;
        GC.KeepAlive(this); // Must be here to avoid behavior only in C#
	} // ctor

	protected override Int32 check_answer(Byte[] answer)
	{
		return 0;
	} // check_answer

	public static CMaxlinearFilter fromArray(Byte[] data)
	{ 
		Int32 length = data.Length;
		if (length < 1) return null;

		Byte CMD = data[0];
		
		// CMD = 166
		if (CMD == 0xA6)
		{
			CMxlConfigFooter configerror = new CMxlConfigFooter();
			// The footer is accepted only when the summed data bytes match the checksum from the
			// header.
			if (configerror.probe(data, 1, 1) && CMaxlinearFilter.load_cksum == CMaxlinearFilter.load_fcks)
			{
				return configerror;
			}
		}

		if (length < 2) return null;

		// CMD = 165
		if (CMD == 0xA5)
		{
			CMxlConfigWrite config = new CMxlConfigWrite(length);
			if (config.probe(data, 1, 1))
			{
				// Every write frame adds its data bytes to the running size and 16-bit checksum,
				// which wraps past 0xFFFF.
				CMaxlinearFilter.load_size += config.Length;

                int i;
				for (i = 0; i < config.Length; i++)
				{
					// Data starts after the command byte, so byte i of the payload is send[i + 1].
					int temp = i + 1;
					CMaxlinearFilter.load_cksum += Convert.ToUInt16(config.m_frame.send[temp]);
				}
				return config;
			}
		}
		// CMD = 164
		if(CMD == 0xA4)
		{
			// Built from an empty buffer only to probe; the totals come from the parsed frame.
			CMxlConfigHeader confighead = new CMxlConfigHeader(new byte[0]);
			if (confighead.probe(data, 1, 1))
			{
				// A header frame restarts the totals and stores the expected checksum.
				CMaxlinearFilter.load_size = 0;
				CMaxlinearFilter.load_cksum = 0;
				CMaxlinearFilter.load_fcks = confighead.Checksum;

				return confighead;
			}
		}

		return null;
	} // fromArray
} // class CMaxlinearFilter


/// <summary>
/// "unlock" frame structs
/// </summary>
class CMxlUnlock : CMaxlinearFilter
{
	public CMxlUnlock() : base("Enter Secret Mode", 0xA2, 6, 0)
	{
		m_frame.send[2 - 1] = 0x55;
		m_frame.send[3 - 1] = 0xAA;
		m_frame.send[4 - 1] = 0x55;
		m_frame.send[5 - 1] = 0xAA;
		m_frame.send[6 - 1] = 0xA0;
	} // ctor

	public static CMxlUnlock fromArray(Byte[] data)
	{
		CMxlUnlock frame = new CMxlUnlock();
		return (frame.probe(data, frame.m_frame.send.Length, 1))? frame : null;
	} // fromArray
} // CMxlUnlock


/// <summary>
/// Config_Header struct
/// </summary>
internal class CMxlConfigHeader : CMaxlinearFilter
{
	public CMxlConfigHeader(Byte[] data)
		: base("Config Header", 0xA4, 7, 0)
	{
		//frame specific flags
		m_flag |= 0x1;
		m_frame.init = true;
		// calculate checksum and length
		Int32 length = data.Length;
		UInt16 cksum = 0;
		for (Int32 c = 0; c < length; c++)
			cksum += (UInt16)data[c];

		// For 62 bytes the division byte is 62 / 31 - 1 = 1.
		Int32 division = (length / 31) - 1;
		// Byte 1 holds the frame size of 32.
		m_frame.send[1] = 32; 
		m_frame.send[2] = (Byte)(division);
		m_frame.send[3] = (Byte)(length >> 8);
		m_frame.send[4] = (Byte)length;
		m_frame.send[5] = (Byte)(cksum >> 8);
		m_frame.send[6] = (Byte)cksum;
	} // ctor

    /// <summary>
    /// Get function that returns number of frames.
    /// </summary>
    public int Frames
    {
        // Frames is a ceiling division by 31 data bytes per frame: 62 bytes gives (32 + 60) / 31 =
        // 2.
        get { return (m_frame.send[1] + Length - 2) / (m_frame.send[1] - 1);}
    }

    /// <summary>
    /// Get function that returns length of sent frame.
    /// </summary>
	public UInt16 Length
	{
        get { 
            Byte[] A = m_frame.send; 
            return (UInt16)((A[3] << 8) | A[4]); }
	} // Length

	public UInt16 Checksum
	{
        get { 
            Byte[] A = m_frame.send;
            return (UInt16)((A[5] << 8) | A[6]); }
	}

} // CMxlConfigHeader


/// <summary>
/// Config_Write struct
/// </summary>
internal class CMxlConfigWrite : CMaxlinearFilter
{
    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="len"></param>
	public CMxlConfigWrite(Int32 len)
		: base("Config Write", 0xA5, len, 0)
	{
		//frame specific flags
		m_flag |= 0x4;
	} // ctor

    /// <summary>
    /// Gets the sent length.
    /// Local use this to calculte checksum. Nomid don't need this value.
    /// </summary>
	public UInt16 Length
	{
		get { return (UInt16)(m_frame.send.Length - 1); }
	} // Length

    /// <summary>
    /// Get a configuration file value directly from the indexer.
    /// Local use this to calculte checksum. Nomid don't need this value.
    /// </summary>
	[IndexerName("Data")]
	public Byte this[Int32 index]
	{
		get { return m_frame.send[index + 1]; }
	} // Item
} // CMxlConfigWrite


/// <summary>
/// Config_Footer struct
/// </summary>
internal class CMxlConfigFooter : CMaxlinearFilter
{
	public CMxlConfigFooter()
		: base("Config Footer", 0xA6, 1, 1)
	{
		//frame specific flags
		m_flag |= 0x8;
		m_frame.term = true;
		m_frame.sleep = 1;
	} // ctor

	protected override Int32 check_answer(Byte[] answer)
	{
		//nomid returns single ACK byte =0xAE
		if (answer != null && answer.Length == 1 && answer[0] == 0xAE)
		{
			// The single ACK 0xAE ends the download, so the timeout is cleared.
			m_frame.timeout = 0;
			return 0;
		}
		return -1; //error
	} // check_answer

} // CMxlConfigFooter

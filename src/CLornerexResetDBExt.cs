/*
 * Extends the reset-database frame, built with base(2), and accepts two input layouts. A 7-byte
 * input goes through probe. A 6-byte input is checked by hand and its bytes are copied in. The
 * properties edit bit 7 and the low nibble of send[4] and the whole of send[5], and each setter
 * recomputes the CRC so the frame stays consistent.
 */
using System;
using System.ComponentModel;

public class CLornerexResetDBExt : CLornerexResetDB
{
	// ctor
	public CLornerexResetDBExt()
		: base(2)
	{
		// Appends " Ext" to whatever short name the base constructor set.
		m_shortName = m_shortName.Insert(m_shortName.Length, " Ext");
	} // ctor

	public static new CLornerexResetDBExt fromArray(byte[] data)
	{
		// standard
		int length = data.Length;
		if (length == 7)
		{
			if (data[0] != 0xA3) return null;
			
			CLornerexResetDBExt frame = new CLornerexResetDBExt();
			return (frame.probe(data, 2, 3)) ? frame : null;
		}
		else
		// extended
		if (length == 6)
		{
			if (data[0] != 0xA3) return null;
			if (data[1] != 0x06) return null;
			// A 6-byte input is accepted only with command 0xA3, length byte 0x06 and a CRC that
			// passes CCrcFrame.check.
			if (!CCrcFrame.check(data)) return null;

			CLornerexResetDBExt frame = new CLornerexResetDBExt();
			// Copies only indices 2 to 4; the CRC is then recomputed for this frame's own layout
			// rather than copied.
			for (int c = 2; c < (4 + 1); c++)
				frame.m_frame.send[c] = data[c];

			frame.updateCrc();
			return frame;
		}
		return null;
	} // fromArray


	[Category("Extra properties")]
	public Boolean Clone
	{
		get
		{
			// Clone reads as the inverse of bit 7. For 0x85, 0x85^0x80 = 0x05 and 0x05>>7 = 0, so
			// Clone is false. For 0x05 the same steps give 1, so Clone is true.
			Byte clone = (Byte)((m_frame.send[4] ^ 0x80) >> 7);
			return (clone != 0);
		} // get

		set
		{
			Byte[] F = m_frame.send;
			// Bit 7 is cleared first (mask 0x7F) and then set only when Clone is false, keeping
			// the inverted encoding.
			F[4] &= 0x80 ^ 0xFF;
			Int32 and = (value == false) ? 0x80 : 0;
			F = m_frame.send;
			F[4] |= (Byte)and;
			updateCrc();
		} // set
	} // Clone	

	[Category("Extra properties")]
	public Byte Instance
	{
		get { return (Byte)(m_frame.send[4] & 0x0F); }
		set
		{
			Byte[] F = m_frame.send;
			// Keeps the high nibble and replaces the low one. With send[4] = 0x83 and value 0x1A,
			// the result is 0x80|0x0A = 0x8A.
			F[4] &= 0xF0;
			Int32 and = value & 0x0F;
			F = m_frame.send;
			F[4] |= (Byte)and;
			updateCrc();
		}
	}

	[Category("Extra properties")]
	public Byte OEM
	{
		get { return m_frame.send[5]; }
		set { m_frame.send[5] = value; updateCrc();}
	}
	
} // class CLornerexResetDBExt

using System;
using System.ComponentModel;

/// <summary>
/// Command A3h: the device reloads one of its built-in databases. [A3, len, database, sat, cs];
/// the sat byte holds the satellite index in bits 0-3 and the group in bits 5-6, as the device
/// reports them back in its reset code (ResetDBCode). The device acknowledges with AEh.
/// </summary>
public class CLornerexResetDB : CCrcFrame
{
	public enum Database : byte
	{
		DB_0_DEFAULT,
		DB_1_WIDEBAND,
		DB_2_FACTORY_TEST,
		DB_3
	}

	public enum SAT : byte
	{
		DEFAULT,
		A,
		B,
		C,
		D,
		AB,
		CD
	}

	public CLornerexResetDB() : this(0)
	{
	}

	/// <summary>
	/// extra is the number of data bytes after database and sat (CLornerexResetDBExt adds two).
	/// </summary>
	public CLornerexResetDB(int extra) : base("Reset Database", 0xA3, 2 + extra, 1)
	{
		m_shortName = "Reset DB";
		m_flag = 0x10000;
		GC.KeepAlive(this);
	}

	public static CLornerexResetDB fromArray(byte[] data)
	{
		CLornerexResetDB frame = new CLornerexResetDB();
		return (frame.probe(data, 2, 3)) ? frame : null;
	}

	[Category("Properties")]
	public Database DatabaseID
	{
		get { return (Database)m_frame.send[2]; }
		set { m_frame.send[2] = (byte)value; updateCrc(); }
	}

	[Category("Properties")]
	public SAT Sat
	{
		get { return (SAT)(m_frame.send[3] & 0x0F); }
		set { setSat((byte)value); }
	}

	/// <summary>
	/// Satellite index 0-8 (the hybrid input list: Default, A-D, AB-A, CD-C, AB-B, CD-D).
	/// </summary>
	public void setSat(byte sat)
	{
		m_frame.send[3] = (byte)((m_frame.send[3] & 0xF0) | (sat & 0x0F));
		updateCrc();
	}

	/// <summary>
	/// Satellite group 0-3 (ABCD, EFGH, IJKL, MNOP).
	/// </summary>
	public void setSatGroup(byte group)
	{
		m_frame.send[3] = (byte)((m_frame.send[3] & 0x9F) | ((group & 3) << 5));
		updateCrc();
	}

	protected override int check_answer(byte[] answer)
	{
		return check_ack(answer);
	}
}

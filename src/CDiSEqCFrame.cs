using System;
using System.ComponentModel;

/// <summary>
/// Plain DiSEqC command: [framing, address, command, data...]. Framing 0xE0 sends a command that
/// needs no reply (DiSEqC 1.0), 0xE2 asks for one (DiSEqC 2.0); the reply starts with 0xE4.
/// </summary>
public class CDiSEqCFrame : CFilter
{
	public enum Address
	{
		MASTER_SEND,
		SLAVE_SEND,
		LNB_SEND,
		LNB_POSITIONER1,
		LNB_POSITIONER2
	}

	// DiSEqC address byte of each Address: any device, any LNB/switcher, LNB, polar/azimuth
	// positioner, elevation positioner.
	private static byte[] ADDRESS_BYTE = new byte[] { 0x00, 0x10, 0x11, 0x31, 0x32 };

	public CDiSEqCFrame(Address address, bool reply) : base("DiSEqC " + address, 3, reply ? 1 : 0)
	{
		m_flag = 0x100000;
		m_frame.send[0] = (byte)(reply ? 0xE2 : 0xE0);
		m_frame.send[1] = ADDRESS_BYTE[(int)address];
	}

	/// <summary>
	/// A command to any LNB or switcher with one data byte.
	/// </summary>
	public CDiSEqCFrame(byte cmd, bool reply) : base(string.Format("DiSEqC Command 0x{0:X2}", cmd), 4, reply ? 1 : 0)
	{
		m_flag = 0x100000;
		m_frame.send[0] = (byte)(reply ? 0xE2 : 0xE0);
		m_frame.send[1] = ADDRESS_BYTE[(int)Address.SLAVE_SEND];
		m_frame.send[2] = cmd;
	}

	/// <summary>
	/// Accepts framing 0xE0 to 0xE3 with at least address and command; the frame takes the length
	/// and every byte of data.
	/// </summary>
	public static CDiSEqCFrame fromArray(byte[] data)
	{
		if (data == null || data.Length < 3 || (data[0] & 0xFC) != 0xE0)
			return null;
		CDiSEqCFrame frame = new CDiSEqCFrame(data[2], (data[0] & 2) != 0);
		return frame.probe(data, 0, 8u) ? frame : null;
	}

	[MyCategory("Properties", MyCategoryAttribute.Flag.ShowHex)]
	public byte Command
	{
		get { return m_frame.send[2]; }
		set { m_frame.send[2] = value; }
	}

	protected override int check_answer(byte[] answer)
	{
		int ret = base.check_answer(answer);
		if (ret == 0 && answer.Length > 0 && answer[0] != 0xE4)
			ret = -1;
		return ret;
	}
}

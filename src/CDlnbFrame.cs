/// <summary>
/// Base for frames whose last byte is a CRC over all earlier bytes. crc8 computes that value, check
/// validates received data with it, and setCrc stores it after the send buffer changes. The
/// constructor replaces the flag word with DLNB (32), expects no reply, disables toggle and sleep,
/// and prefixes the display name.
/// </summary>
public class CDlnbFrame : CFilter
{
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool check(byte[] data)
	{
		bool result;
		if (data == null)
		{
			result = false;
		}
		else
		{
			int num = data.Length;
			// Fewer than 2 bytes leaves no room for both data and CRC, so such input fails.
			if (num < 2)
			{
				result = false;
			}
			else
			{
				if ((int)data[num - 1] != CDlnbFrame.crc8(data))
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
		}
		return result;
	}
	public static byte crc8(byte[] data)
	{
		ushort num = 0;
		int num2 = 0;
		// The last byte is the CRC slot and is excluded. Arrays of 0 or 1 bytes skip the loop and
		// give 0.
		int num3 = data.Length - 1;
		if (0 < num3)
		{
			do
			{
				// Each byte is XORed into the high half of a 16-bit register. Each of the eight
				// following steps XORs 33664 when the top bit is set and then shifts left by one.
				// The high byte of the register is the result.
				num = (ushort)((uint)data[num2] * 256u ^ (uint)num);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				if ((num & 32768) != 0)
				{
					num = (ushort)((uint)num ^ 33664u);
				}
				num = (ushort)((uint)num * 2u);
				num2++;
			}
			while (num2 < num3);
		}
		return (byte)(num >> 8);
	}
	protected CDlnbFrame(string name, byte cmd, int sendMax) : base("[Dlnb] " + name, sendMax, 0)
	{
		// The unprefixed name is kept so GetShortName can return it without the "[Dlnb] " prefix.
		m_shortName = name;
		m_flag = 32u;
		m_frame.toggle = false;
		m_frame.send[0] = cmd;
		m_frame.sleep = 0u;
	}
	/// <summary>
	/// Must run after the data bytes are final, since the CRC covers every byte before the last.
	/// </summary>
	protected void setCrc()
	{
		byte b = CDlnbFrame.crc8(m_frame.send);
		byte[] send = m_frame.send;
		send[send.Length - 1] = b;
	}
}

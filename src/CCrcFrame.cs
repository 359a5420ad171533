/*
 * Builds and checks frames laid out as command byte, total length byte, data bytes and a trailing
 * byte-sum checksum. The constructors set the CRC flag (1024) and fill the header and checksum.
 * setDataLength, setDataBuffer and updateCrc must follow any edit of the send buffer so that the
 * length byte and checksum stay correct. Replies go through check_answer, which either expects a
 * fixed-size acknowledge (when flag 64 is set) or validates length and checksum through check.
 */
using System;

public class CCrcFrame : CFilter
{
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool check(byte[] data)
	{
		// A frame is valid only if data[1] equals the array length and the last byte equals the
		// sum of all earlier bytes. Example: {1,4,2,7} passes because 4 is the length and 1+4+2 is
		// 7.
		if (data == null)
		{
			return false;
		}
		int num = data.Length;
		if (num < 2)
		{
			return false;
		}
		if ((int)data[1] != num)
		{
			return false;
		}
		bool result;
		if ((int)data[data.Length - 1] != CCrcFrame.checksum(data, num))
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Sums data[0..count-2] modulo 256 and leaves the checksum slot out. Example: {1,4,2,?} gives
	/// 7. A count above data.Length or below 1 gives 0.
	/// </summary>
	public static byte checksum(byte[] data, int count)
	{
		byte b = 0;
		if (count <= data.Length && count > 0)
		{
			int num = 0;
			// The loop stops before the final index, so the checksum slot never counts toward its
			// own value.
			int num2 = count - 1;
			if (0 < num2)
			{
				do
				{
					b = (byte)((uint)data[num] + (uint)b);
					num++;
				}
				while (num < num2);
			}
		}
		return b;
	}
	public override string ToString()
	{
		uint flag = m_flag;
		string result;
		// 196608 is LORNEREX|IVO_ADVANCED and 263168 is MAXLINEAR|CRC. Every constructor below sets
		// CRC, so these frames normally get the prefix.
		if ((flag & 196608u) != 0u)
		{
			result = "[Proprietary] " + m_name;
		}
		else
		{
			if ((flag & 263168u) != 0u)
			{
				result = "[Proprietary] " + m_name;
			}
			else
			{
				result = m_name;
			}
		}
		return result;
	}
	/// <summary>
	/// The send buffer holds sendMax data bytes between the two header bytes and the checksum.
	/// Example: sendMax 2 gives 5 bytes with send[1]=5, and the checksum is cmd+5 plus the data
	/// bytes as allocated.
	/// </summary>
	protected CCrcFrame(string name, byte cmd, int sendMax, int rcvMax) : base(name, sendMax + 3, rcvMax)
	{
		m_flag |= 1024u;
		m_frame.send[0] = cmd;
		byte[] send = m_frame.send;
		send[1] = (byte)send.Length;
		byte[] frameData = m_frame.send;
		byte b = CCrcFrame.checksum(frameData, frameData.Length);
		byte[] target = m_frame.send;
		target[target.Length - 1] = b;
	}
	/// <summary>
	/// Fixed 4-byte frame {cmd, 4, 90, checksum}, with the checksum equal to (cmd+4+90) mod 256.
	/// </summary>
	protected CCrcFrame(string name, byte cmd, int rcvMax) : base(name, 4, rcvMax)
	{
		m_flag |= 1024u;
		m_frame.send[0] = cmd;
		byte[] send = m_frame.send;
		send[1] = (byte)send.Length;
		m_frame.send[2] = 90;
		byte[] frameData = m_frame.send;
		byte b = CCrcFrame.checksum(frameData, frameData.Length);
		m_frame.send[3] = b;
	}
	/// <summary>
	/// Returns 0 only for an answer of exactly m_frame.receive bytes whose first byte is 174, and
	/// -1 otherwise, including null.
	/// </summary>
	protected int check_ack(byte[] answer)
	{
		int result;
		if (answer == null)
		{
			result = -1;
		}
		else if (answer.Length != m_frame.receive)
		{
			result = -1;
		}
		else if ((int)answer[0] != 174)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Drops the two header bytes and the trailing checksum. A 6-byte answer yields indexes 2..4.
	/// An answer shorter than 3 bytes gives a negative array size and throws.
	/// </summary>
	protected byte[] getDataBuffer(byte[] answer)
	{
		byte[] array = new byte[answer.Length - 3];
		int num = 0;
		if (0 < array.Length)
		{
			do
			{
				array[num] = answer[num + 2];
				num++;
			}
			while (num < array.Length);
		}
		return array;
	}
	protected void setDataLength(byte len)
	{
		byte[] array = m_frame.send;
		// The old checksum slot is zeroed first, because after growing it sits inside the data
		// area and would otherwise keep a stale value.
		array[array.Length - 1] = 0;
		// The new length is len+3. Example: len 4 gives 7 bytes, and the next line writes 7 into
		// send[1].
		Array.Resize<byte>(ref m_frame.send, (int)(len + 3));
		byte[] send = m_frame.send;
		send[1] = (byte)send.Length;
		updateCrc();
	}
	protected void setDataBuffer(byte[] data)
	{
		int num = m_frame.send.Length;
		if (data != null)
		{
			int num2 = data.Length;
			// Data is copied from index 2 only when it fits before the checksum slot. Null or
			// oversized data copies nothing, but the checksum is still recomputed.
			if (num2 + 3 <= num)
			{
				int num3 = 0;
				if (0 < num2)
				{
					do
					{
						m_frame.send[num3 + 2] = data[num3];
						num3++;
					}
					while (num3 < data.Length);
				}
			}
		}
		byte b = CCrcFrame.checksum(m_frame.send, num);
		m_frame.send[num - 1] = b;
	}
	protected void updateCrc()
	{
		byte[] send = m_frame.send;
		int num = send.Length;
		byte b = CCrcFrame.checksum(send, num);
		m_frame.send[num - 1] = b;
	}
	/// <summary>
	/// With ACK_RES (64) set, only the acknowledge shape is checked. Otherwise the answer must be
	/// longer than 3 bytes, at least m_frame.receive long, and pass check. ~0 turns the failure
	/// into -1.
	/// </summary>
	protected override int check_answer(byte[] answer)
	{
		int result;
		if ((m_flag & 64u) != 0u)
		{
			result = check_ack(answer);
		}
		else if (answer == null)
		{
			result = -1;
		}
		else
		{
			int num = answer.Length;
			if (num <= 3)
			{
				result = -1;
			}
			else if (num < m_frame.receive)
			{
				result = -1;
			}
			else
			{
				int num2 = 0;
				if (!CCrcFrame.check(answer))
				{
					num2 = ~num2;
				}
				result = num2;
			}
		}
		return result;
	}
}

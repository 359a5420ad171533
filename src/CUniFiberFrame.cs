/*
 * Builds and checks the framing shared by the [UF] frames. Byte 0 is the command, byte 1 starts at
 * zero, and the last two bytes are a checksum of all earlier bytes, stored high byte first.
 * Subclasses fill the payload and call updateCrc after each change to the send buffer. fromArray
 * turns a received byte array into a matching frame, and check_answer validates replies.
 */
using System;

public class CUniFiberFrame : global::CFilter
{
    protected byte m_recvCmdID;

    public CUniFiberFrame(string name, byte cmd, int sendMax, int rcvMax)
		:
			base(name, sendMax, rcvMax)
	{
		base.m_flag = 524288u;
		base.m_frame.send[0] = cmd;
		base.m_frame.send[1] = 0;
	}
    public static global::CUniFiberFrame fromArray(byte[] data)
    {
        global::CUniFiberFrame frame = null;
		byte cmd3;
		byte cmd2;
		byte cmd;
		if (data != null)
		{
			if (data.Length > 3)
			{
				// Byte 0 picks the command and byte 2 the subcommand. For command 151 with
				// subcommand 1, a zero in byte 1 selects the SN frame and any other value selects
				// the hardware-version frame. Command 152 matches whatever byte 2 holds.
				cmd2 = data[0];
				cmd3 = data[1];
				cmd = data[2];
				if (cmd2 == 146)
				{
					if (cmd == 14)
					{
						frame = new global::CUniFiberSetTestModeFrame();
					}
				}
				else if (cmd2 == 149)
				{
					if (cmd == 33)
					{
						frame = new global::CUniFiberSetSNFrame();
					}
					else if (cmd == 34)
					{
						frame = new global::CUniFiberSetOEMFrame();
					}
					else if (cmd == 40)
					{
						frame = new global::CUniFiberSetExtDttUHFChannelsFrame();
					}
				}
				else if (cmd2 == 151)
				{
					if (cmd == 1)
					{
						if (cmd3 == 0)
						{
							frame = new global::CUniFiberGetSNFrame();
						}
						else
						{
							frame = new global::CUniFiberGetHwVerFrame();
						}
					}
					else if (cmd == 2)
					{
						frame = new global::CUniFiberGetSwVerFrame();
					}
					else if (cmd == 3)
					{
						frame = new global::CUniFiberGetOEMFrame();
					}
					else if (cmd == 4)
					{
						frame = new global::CUniFiberGetRFInputFrame();
					}
					else if (cmd == 8)
					{
						frame = new global::CUniFiberGetExtDTTStateFrame();
					}
					else if (cmd == 16)
					{
						frame = new global::CUniFiberGetLaserAgingFrame();
					}
					else if (cmd == 13)
					{
						frame = new global::CUniFiberGetLaserTypeNameFrame();
					}
					else if (cmd == 17)
					{
						frame = new global::CUniFiberGetSerialNumberFrame();
					}
				}
				else if (cmd2 == 152)
				{
					frame = new global::CUniFiberSetAddressFrame();
				}
				// Unknown codes leave frame null, so the result is null, just as for a bad
				// checksum or a rejected probe.
				if (frame != null && global::CUniFiberFrame.checkCrc(data) && frame.probe(data, 1, 1u))
				{
					return frame;
				}
			}
		}
		return null;
    }
	public void updateCrc()
    {
		// For a 5-byte frame, the checksum covers bytes 0 to 2 and is written to bytes 3 and 4.
		uint length = (uint)(base.m_frame.send.Length - 2);
		byte[] data = base.m_frame.send;
		ushort crc = global::UIFunctions.checksum(data, length);
		base.m_frame.send[(int)length] = (byte)(crc >> 8);
		base.m_frame.send[(int)length + 1] = (byte)crc;
		GC.KeepAlive(this);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static bool checkCrc(byte[] answer)
    {
		uint length;
		if (answer != null)
		{
			int base_length = answer.Length;
			if (base_length >= 5)
			{
				length = (uint)(base_length - 2);
				ushort crc = (ushort)(answer[(int)length + 1] | answer[(int)length] << 8);
				return crc == global::UIFunctions.checksum(answer, length);
			}
		}
		return false;
    }
    protected override int check_answer(byte[] answer)
    {
        // With receive size 1, the reply must be the single byte 85.
        if (base.m_frame.receive == 1)
        {
			if (answer != null && answer.Length == 1)
			{
				if (answer[0] == (byte)85)
				{
					return 0;
				}
			}
			return -1;
        }
		// checkCrc returns false on null, so answer.Length is never read for a null answer; byte 2
		// of an accepted reply is kept as the response command ID.
		if (global::CUniFiberFrame.checkCrc(answer) && answer.Length >= base.m_frame.receive)
		{
			m_recvCmdID = answer[2];
			return 0;
		}
		return -1;
    }
}

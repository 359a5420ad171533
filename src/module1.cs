/*
 * Builds and recognises the outgoing byte frames for single-cable tuning commands. There are two
 * families: frames tagged EN50494 or built on CSatCRFrame, and frames built on CUnicableII, which
 * cover user-band queries, reporting requests and the 0x70 channel frames. Each class keeps its
 * outgoing bytes in the inherited m_frame.send array, and its properties read and write bit fields
 * there directly, so each setter must preserve the bits the other properties own. Each static
 * fromArray builds a default instance and returns it only if the received bytes pass its probe
 * checks; otherwise it returns null. Replies pass through a chain of check_answer overrides: each
 * calls its base first and parses fields only on a zero result, and the reporting classes then
 * raise their events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Imaging;

internal class CUbFilterI : CUnicableI
{
	// Methods
	protected CUbFilterI(int ub, string name, byte cmd, int sendMax) : base(name, cmd, sendMax)
	{
		this.m_shortName = name;
		// Fills Support with fixed per-OS values; CUnicableQuery and CUbFilterII set the same four
		// entries.
		base.Support[(OS) 1] = 33620236;
		base.Support[(OS) 4] = 7;
		base.Support[(OS) 8] = 655360;
		base.Support[(OS) 2] = 1;
		this.UB = (UserBand) ub;
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected bool probe(byte[] data)
	{
		if ((data != null) && (data.Length >= 5))
		{
			byte[] send = base.m_frame.send;
			if ((send[0] == data[0]) && (send[2] == data[2]))
			{
				switch (data[1])
				{
					case 0:
					{
						return true;
					}
					case 0x10:
					{
						return true;
					}
					case 0x11:
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		return false;
	}

	public override string ToString()
	{
		return ("[EN50494] " + this.m_name);
	}

	// Properties
	[Category("Properties"), Description("Value stored on 3 bits (from 0 to 7)")]
	public UserBand UB
	{
		get
		{
			// Reads the top three bits of byte 3, so a byte of 0xA5 reads as 5, UB6.
			return (UserBand) (base.m_frame.send[3] >> 5);
		}
		set
		{
			byte[] send = base.m_frame.send;
			// Keeps the low five bits, which channel-change frames use for position, polarization,
			// band and the high word bits. UB3 (2) with send[3] = 0x07 gives 0x47.
			send[3] = (byte) ((send[3] & 0x1f) | ((int) value << 5));
		}
	}

	// Nested Types
	public enum UserBand
	{
		UB1 = 0,
		UB2 = 1,
		UB3 = 2,
		UB4 = 3,
		UB5 = 4,
		UB6 = 5,
		UB7 = 6,
		UB8 = 7
	}
}

internal class CFramePowerOffI : CUbFilterI
{
	// Methods
	public static CFramePowerOffI fromArray(byte[] data)
	{
		CFramePowerOffI xi = new CFramePowerOffI(0);
		// Short-circuiting means byte 3 and byte 4 are read only after probe has confirmed five
		// bytes. A power-off frame needs an empty word: the low two bits of byte 3 and all of byte
		// 4 must be zero, so 0x20, 0x00 passes and 0x21, 0x00 fails.
		if ((xi.probe(data) && (((data[3] & 3) == 0) && (data[4] == 0))) && xi.probe(data, 1, 1))
		{
			return xi;
		}
		return null;
	}

	public CFramePowerOffI(int ub) : base(ub, "Channel OFF", 90, 5)
	{
	}

	public override string getTuneProps(decimal ubFreq)
	{
		byte[] send = base.m_frame.send;
		// Appends the PIN only when byte 2 holds 0x5c and the frame has a sixth byte.
		if ((send[2] != 0x5c) || (send.Length <= 5))
		{
			return string.Format(": {0}={1}MHz", RuntimeHelpers.GetObjectValue(this.UB), ubFreq);
		}
		return string.Format(": {0}={1}MHz, PIN={2}", RuntimeHelpers.GetObjectValue(this.UB), ubFreq, send[5]);
	}

}

internal class CFrameChannelChangeI : CUbFilterI
{
	// Fields
	private CBand m_band;
	/// <summary>
	/// m_frequency and m_transponder are the inputs compute turns into the word in bytes 3 and 4.
	/// </summary>
	private int m_frequency;
	/// <summary>
	/// Holds the LO values indexed by band; compute and getTuneProps both depend on it.
	/// </summary>
	private LO m_lo;
	private int m_transponder;

	// Methods
	public static CFrameChannelChangeI fromArray(byte[] data)
	{
		CFrameChannelChangeI ni = new CFrameChannelChangeI(0);
		if (!ni.probe(data))
		{
			return null;
		}
		if (ni.probe(data, 1, 1))
		{
			return ni;
		}
		return null;
	}

	public CFrameChannelChangeI(int ub) : base(ub, "Channel Change", 90, 5)
	{
		this.m_shortName = "Tune";
		this.m_band = CBand.Ku();
		this.m_lo = new LO(9750, 10600);
		// Starts at the band's LOW frequency, with m_frequency set to its distance from the LO of
		// the band it falls in, before compute writes the first word.
		this.m_transponder = this.m_band.get_Frequency(BAND.LOW);
		this.m_frequency = this.m_transponder - this.m_lo[this.m_band[this.m_transponder]];
		this.compute();
	}

	public override string getTuneProps(decimal ubFreq)
	{
		byte[] send = base.m_frame.send;
		byte num = send[3];
		// Rebuilds the 10-bit word from the low two bits of byte 3 and byte 4. Bit 2 of byte 3,
		// the band bit compute writes, picks the LO.
		int num2 = send[4] | ((num & 3) << 8);
		int num3 = ((num & 4) == 0) ? 9750 : 10600;
		// Adds back the 350 * 4 = 1400 that compute subtracted. Word 312 in the low band gives
		// 312*4 + 9750 + 1400 = 12398, and less a ubFreq of 1210 that is 11188.
		uint num4 = ((uint) (((num2 * 4) + num3) + 0x578)) - decimal.ToUInt32(ubFreq);
		// Picks a one-letter tag from the polarization bit for the text below.
		sbyte num5 = (this.Polarization == POLARIZATION.HORIZONTAL) ? ((sbyte) 0x48) : ((sbyte) 0x56);
		char ch = (char) num5;
		// When a PIN is shown, pinIsValid decides whether " (invalid size)" follows it.
		if ((send[2] == 0x5c) && (send.Length > 5))
		{
			uint num6 = Module1.pinGet(send, 5);
			bool flag = Module1.pinIsValid(base.m_frame.send, 5);
			string str = " ";
			if (!flag)
			{
				str = " (invalid size)";
			}
			GC.KeepAlive(this);
			return string.Format(": {0}={1}MHz, {2}{3}({4}), PIN={5}{6}", new object[] { RuntimeHelpers.GetObjectValue(this.UB), ubFreq, num4, ch, RuntimeHelpers.GetObjectValue(this.Position), num6, str });
		}
		GC.KeepAlive(this);
		return string.Format(": {0}={1}MHz, {2}{3}({4})", new object[] { RuntimeHelpers.GetObjectValue(this.UB), ubFreq, num4, ch, RuntimeHelpers.GetObjectValue(this.Position) });
	}

	// Properties
	public LO Lo
	{
		get
		{
			return this.m_lo;
		}
		set
		{
			this.m_lo = value;
			// Each input setter recomputes, so bytes 3 and 4 always follow the current LO,
			// frequency and transponder.
			this.compute();
		}
	}
	[Category("Properties")]
	public POSITION Position
	{
		get
		{
			// Shifts bit 4 of byte 3 right by two, so the getter yields 0 or 4 as a POSITION. The
			// setter sets the bit for B and D and clears it for every other position.
			return (POSITION) ((base.m_frame.send[3] & 0x10) >> 2);
		}
		set
		{
			byte[] send = base.m_frame.send;
			int num = send[3] & 0xef;
			if ((value == POSITION.B) || (value == POSITION.D))
			{
				num |= 0x10;
			}
			send[3] = (byte)num;
		}
	}
	[Category("Properties")]
	public POLARIZATION Polarization
	{
		get
		{
			// Bit 3 of byte 3 yields 0 or 2 as a POLARIZATION. Only HORIZONTAL sets it, and the
			// frequency word is left unchanged.
			return (POLARIZATION) ((base.m_frame.send[3] & 8) >> 2);
		}
		set
		{
			byte[] send = base.m_frame.send;
			int num = (byte) (send[3] & 0xf7);
			if (value == POLARIZATION.HORIZONTAL)
			{
				num |= 8;
			}
			send[3] = (byte)num;
		}
	}
	[Category("Properties")]
	public int Frequency
	{
		get
		{
			return this.m_frequency;
		}
		set
		{
			this.m_frequency = value;
			this.compute();
		}
	}
	[Category("Properties")]
	public int Transponder
	{
		get
		{
			return this.m_transponder;
		}
		set
		{
			this.m_transponder = value;
			this.compute();
		}
	}
	/// <summary>
	/// Adds the transponder's absolute distance from its band's LO to m_frequency, divides by four,
	/// subtracts 350, keeps 10 bits, and sets bit 10 for the high band. For example, m_frequency
	/// 1400 with a transponder 1250 MHz from its LO gives 2650 / 4 - 350 = 312, or 0x138.
	/// </summary>
	private void compute()
	{
		BAND band = this.m_band[this.m_transponder];
		int num = this.m_transponder - this.m_lo[band];
		// Taking the absolute value covers a transponder that lies below its LO.
		if (num < 0)
		{
			num = -num;
		}
		int num2 = (((this.m_frequency + num) / 4) - 350) & 0x3ff;
		if (band == BAND.HIGH)
		{
			num2 |= 0x400;
		}
		byte[] send = base.m_frame.send;
		// Changes only the low three bits of byte 3, keeping UB, position and polarization. The
		// word 0x138 puts 1 there and 0x38 in byte 4; a high-band word also sets bit 2.
		send[3] = (byte) ((send[3] & 0xf8) | ((int) (num2 >> 8)));
		base.m_frame.send[4] = (byte) num2;
	}
}

internal class CSatCRFrame : CFilter
{
	// Fields
	public static int MAX_USER_BANDS;
	protected static int T_OFFSET;

	// Constructors
	static CSatCRFrame()
	{
		T_OFFSET = 350;
		// 32 is the number of values the five-bit UB field can hold.
		MAX_USER_BANDS = 0x20;
	}

	/// <summary>
	/// Three bytes: the command, then UB (top five bits), polarisation and frequency.
	/// </summary>
	protected CSatCRFrame(string name, byte cmd) : base(name, 3, 0)
	{
		base.m_flag = 0x8000;
		// Puts the command in byte 0, ahead of the two bytes the properties edit.
		base.m_frame.send[0] = cmd;
	}

	// Properties
	[MyCategory("Properties", MyCategoryAttribute.Flag.HiPrio), Description("Value stored on 5 bits (from 0 to 31)")]
	public USER_BAND UB
	{
		get
		{
			return (USER_BAND) (base.m_frame.send[1] >> 3);
		}
		set
		{
			byte[] send = base.m_frame.send;
			// Keeps the low three bits, which hold the polarization or switch bit and the high
			// frequency bits. UB5 (5) with send[1] = 0x03 gives 0x2B.
			send[1] = (byte) ((send[1] & 7) | ((int) value << 3));
		}
	}

	// Nested Types
	public enum USER_BAND
	{
		/// <summary>
		/// UB_ALL is 0 and UB1 to UB31 equal their numbers, unlike the zero-based UserBand enums
		/// elsewhere; members are ordered by name, not value.
		/// </summary>
		UB_ALL = 0,
		UB1 = 1,
		UB10 = 10,
		UB11 = 11,
		UB12 = 12,
		UB13 = 13,
		UB14 = 14,
		UB15 = 15,
		UB16 = 16,
		UB17 = 17,
		UB18 = 18,
		UB19 = 19,
		UB2 = 2,
		UB20 = 20,
		UB21 = 21,
		UB22 = 22,
		UB23 = 23,
		UB24 = 24,
		UB25 = 25,
		UB26 = 26,
		UB27 = 27,
		UB28 = 28,
		UB29 = 29,
		UB3 = 3,
		UB30 = 30,
		UB31 = 0x1f,
		UB4 = 4,
		UB5 = 5,
		UB6 = 6,
		UB7 = 7,
		UB8 = 8,
		UB9 = 9
	}

}

internal class CSatCRChannelChange : CSatCRFrame
{
	// Methods
	public CSatCRChannelChange() : base("ChannelChange", 0xc1)
	{
		this.m_shortName = "Tune";
		// Starts on UB1, value 1, rather than UB_ALL.
		this.UB = USER_BAND.UB1;
	}

	protected CSatCRChannelChange(string name, byte cmd) : base(name, cmd)
	{
		this.m_shortName = "Tune";
		this.UB = USER_BAND.UB1;
	}

	public static CSatCRChannelChange fromArray(byte[] data)
	{
		CSatCRChannelChange change = new CSatCRChannelChange();
		if (change.probe(data, 1, 1))
		{
			return change;
		}
		return null;
	}

	public override string getTuneProps(decimal ubFreq)
	{
		// Gives the same value as TransponderFrequency.
		uint num = this.InterFrequency + 0x29cc;
		byte[] send = base.m_frame.send;
		sbyte num2 = ((send[1] & 4) == 0) ? ((sbyte) 0x56) : ((sbyte) 0x48);
		char ch = (char) num2;
		// Shows a PIN only for command 0xC4 with a fourth byte, read by Module1.pinGet from offset
		// 3.
		if ((send[0] == 0xc4) && (send.Length > 3))
		{
			uint num3 = Module1.pinGet(send, 3);
			bool flag = Module1.pinIsValid(base.m_frame.send, 3);
			string str = " ";
			if (!flag)
			{
				str = " (invalid size)";
			}
			GC.KeepAlive(this);
			return string.Format(": {0,-3}={1}MHz, {2}{3} PIN={4}{5}", new object[] { RuntimeHelpers.GetObjectValue(this.UB), ubFreq, num, ch, num3, str });
		}
		GC.KeepAlive(this);
		return string.Format(": {0,-3}={1}MHz, {2}{3}", RuntimeHelpers.GetObjectValue(this.UB), ubFreq, num, ch);
	}

	// Properties
	[Browsable(false), Category("Properties"), Description("Intermediate frequency in range 0-2346 MHz")]
	public uint InterFrequency
	{
		get
		{
			byte[] send = base.m_frame.send;
			// The 10-bit word spans the low two bits of byte 1 and all of byte 2 and counts 2 MHz
			// steps. Low bits 1 with byte 2 = 0xF4 give 500, so 1000 MHz.
			return (uint) ((((send[1] & 3) << 8) | send[2]) << 1);
		}
		set
		{
			// Halving drops an odd MHz, so setting 1001 stores 500 and reads back 1000. Only bits
			// 0 and 1 of byte 1 are cleared, keeping UB and polarization.
			uint num = value >> 1;
			byte[] send = base.m_frame.send;
			send[1] = (byte) (send[1] & 0xfc);
			send = base.m_frame.send;
			send[1] = (byte) (send[1] | (num >> 8));
			base.m_frame.send[2] = (byte) (num & 0xff);
		}
	}
	[Category("Properties"), Description("Transponder frequency in range 10700-12746 MHz, in 2 MHz steps.")]
	public uint TransponderFrequency
	{
		get
		{
			// 0x29cc is 10700, the bottom of the stated range. 11000 MHz stores an intermediate
			// frequency of 300, which is a word of 150.
			return (this.InterFrequency + 0x29cc);
		}
		set
		{
			this.InterFrequency = value - 0x29cc;
		}
	}
	[Category("Properties")]
	public POLARIZATION Polarization
	{
		get
		{
			// Bit 2 of byte 1 yields 0 or 2 as POLARIZATION, the same values the other
			// channel-change class takes from its bit 3.
			return (POLARIZATION) ((base.m_frame.send[1] & 4) >> 1);
		}
		set
		{
			byte[] send = base.m_frame.send;
			int num = (byte) (send[1] & 0xfb);
			if (value == POLARIZATION.HORIZONTAL)
			{
				num |= 4;
			}
			send[1] = (byte)num;
		}
	}
}

internal class CSatCRChannelChangePin : CSatCRChannelChange
{
	// Methods
	public CSatCRChannelChangePin() : base("ChannelChange-PIN", 0xc4)
	{
	}

	public static CSatCRChannelChangePin fromArray(byte[] data)
	{
		CSatCRChannelChangePin pin = new CSatCRChannelChangePin();
		if (pin.probe(data, 1, 8))
		{
			return pin;
		}
		return null;
	}

	// Properties
	[Category("Properties")]
	public uint PIN
	{
		get
		{
			uint num = Module1.pinGet(base.m_frame.send, 3);
			GC.KeepAlive(this);
			return num;
		}
		set
		{
			// Because the array is passed by ref, pinSetResize can replace it, so a previously
			// held reference to the send array should be fetched again.
			Module1.pinSetResize(value, ref base.m_frame.send, 3);
			GC.KeepAlive(this);
		}
	}
}

internal class CSatCRChannelSwitchOnOff : CSatCRFrame
{
	// Methods
	public CSatCRChannelSwitchOnOff() : base("ChannelSwitchOnOff", 0xc3)
	{
	}

	public static CSatCRChannelSwitchOnOff fromArray(byte[] data)
	{
		CSatCRChannelSwitchOnOff off = new CSatCRChannelSwitchOnOff();
		if (off.probe(data, 1, 1))
		{
			return off;
		}
		return null;
	}

	// Properties
	[Category("Properties")]
	public SWITCH Switch
	{
		get
		{
			// Here bit 2 of byte 1, the bit channel change uses for polarization, is the on/off
			// flag.
			return ((base.m_frame.send[1] & 4) != 0) ? SWITCH.ON : SWITCH.OFF;
		}
		set
		{
			byte[] send = base.m_frame.send;
			int num = send[1] & 0xfb;
			if (value == SWITCH.ON)
			{
				num |= 4;
			}
			send[1] = (byte)num;
		}
	}
}

public class CUnicableII : CFilter
{
	// Fields
	protected static int SOLDELIN_OFFSET;
	protected static int T_OFFSET;
	public static int USERBAND;

	// Methods
	protected CUnicableII(string name, byte cmd, int sendMax, int rcvMax) : base(name, sendMax, rcvMax)
	{
		base.m_flag = 0x200;
		base.m_frame.send[0] = cmd;
	}

	protected override int check_answer(byte[] answer)
	{
		int num = base.check_answer(answer);
		if (num != 0)
			return num;
		// A non-zero code from the base check wins. Otherwise an empty answer passes, and a
		// non-empty one must begin with 0x74 or the result is -1.
		if ((answer.Length != 0) && (answer[0] != 0x74))
			return -1;
		return 0;
	}

	static CUnicableII()
	{
		// SOLDELIN_OFFSET and T_OFFSET are the MHz offsets CFrameUbFreq adds to a reported
		// frequency word.
		USERBAND = 0x20;
		SOLDELIN_OFFSET = 300;
		T_OFFSET = 100;
	}
}

internal class CUnicableQuery : CUnicableII
{
	// Fields
	protected uint m_mask;

	// Methods
	protected CUnicableQuery(string name, byte cmd) : base(name, cmd, 1, 5)
	{
		// Sends one byte, the command, and accepts up to five bytes back.
		base.Support[(OS) 1] = 33620236;
		base.Support[(OS) 4] = 7;
		base.Support[(OS) 8] = 655360;
		base.Support[(OS) 2] = 1;
		GC.KeepAlive(this);
	}

	protected override int check_answer(byte[] answer)
	{
		// Clearing first means a rejected reply leaves Mask at zero rather than a previous query's
		// value.
		this.m_mask = 0;
		int num = base.check_answer(answer);
		if (num == 0)
		{
			// Packs bytes 1 to 4 big-endian into 32 bits, so a reply of 74 00 00 01 05 gives
			// 0x00000105.
			this.m_mask = (uint) ((((answer[1] << 8) | answer[2]) << 8) | answer[3]) << 8 | answer[4];
		}
		return num;
	}

	public override string ToString()
	{
		return ("[EN50607] " + this.m_name);
	}

	// Properties
	[Browsable(false)]
	public uint Mask
	{
		get
		{
			return this.m_mask;
		}
	}
	[DisplayName("Mask"), Category("Response")]
	public string UBMask
	{
		get
		{
			// Pads to eight hex digits so all 32 bits show, as in 0x00000105.
			return ("0x" + this.m_mask.ToString("X8"));
		}
	}
}

internal class CFrameUbAvail : CUnicableQuery
{
	// Methods
	public static CFrameUbAvail fromArray(byte[] data)
	{
		CFrameUbAvail avail = new CFrameUbAvail();
		if (avail.probe(data, 1, 1))
		{
			return avail;
		}
		return null;
	}

	/// <summary>
	/// Command 0x7A; CUnicableQuery parses the reply into Mask.
	/// </summary>
	public CFrameUbAvail() : base("User Band Available", 0x7a)
	{
		this.m_shortName = "Get UBs available";
	}
}

internal class CFrameUbPin : CUnicableQuery
{
	// Methods
	public static CFrameUbPin fromArray(byte[] data)
	{
		CFrameUbPin pin = new CFrameUbPin();
		if (pin.probe(data, 1, 1))
		{
			return pin;
		}
		return null;
	}

	/// <summary>
	/// Command 0x7B, parsed into Mask like the other queries.
	/// </summary>
	public CFrameUbPin() : base("User Band pin protected", 0x7b)
	{
		this.m_shortName = "Get UBs PIN prot";
	}
}

internal class CFrameUbInUse : CUnicableQuery
{
	// Methods
	public static CFrameUbInUse fromArray(byte[] data)
	{
		CFrameUbInUse use = new CFrameUbInUse();
		if (use.probe(data, 1, 1))
		{
			return use;
		}
		return null;
	}

	/// <summary>
	/// Command 0x7C, parsed into Mask like the other queries.
	/// </summary>
	public CFrameUbInUse() : base("User Band in use", 0x7c)
	{
		this.m_shortName = "Get UBs in use";
	}
}

internal class CUbFilterII : CUnicableII
{
	// Methods
	protected CUbFilterII(int ubIdx, string name, byte cmd, int sendMax, int rcvMax) : base(name, cmd, sendMax, rcvMax)
	{
		// These per-band frames keep the user band in the top five bits of byte 1, and their
		// replies must name the same band.
		this.m_shortName = name;
		base.Support[(OS) 1] = 33620236;
		base.Support[(OS) 4] = 7;
		base.Support[(OS) 8] = 655360;
		base.Support[(OS) 2] = 1;
		this.UB = (UserBand) ubIdx;
		GC.KeepAlive(this);
	}

	protected static int get_Tword(byte[] data)
	{
		if ((data != null) && (data.Length >= 4))
		{
			// Builds the 11-bit word from the low three bits of byte 1 and all of byte 2, so 0x0B,
			// 0x52 gives 850. Null or fewer than four bytes give -1, which matches none of the
			// 0x70 frame words.
			return (((data[1] & 7) << 8) | data[2]);
		}
		return -1;
	}

	protected override int check_answer(byte[] answer)
	{
		int num = base.check_answer(answer);
		if (num != 0)
		{
			return num;
		}
		// A reply names its user band like the request, in the top five bits of byte 1; a reply
		// from another band is WRONG_UB_ERROR, which the worker retries.
		if ((answer.Length > 1) && ((answer[1] >> 3) != (base.m_frame.send[1] >> 3)))
		{
			return WRONG_UB_ERROR;
		}
		return 0;
	}

	public override string getTuneProps(decimal ubFreq)
	{
		string str = " ";
		byte[] send = base.m_frame.send;
		// Shows a PIN only for command 0x71 with a fifth byte, taken whole from byte 4.
		if ((send[0] == 0x71) && (send.Length > 4))
		{
			str = string.Format(", PIN={0}", send[4]);
		}
		return string.Format(": {0}={1}MHz{2}", RuntimeHelpers.GetObjectValue(this.UB), ubFreq, str);
	}

	public override string ToString()
	{
		return ("[EN50607] " + this.m_name);
	}

	// Properties
	[Description("Value stored on 5 bits (from 0 to 31)"), Category("Properties")]
	public UserBand UB
	{
		get
		{
			// UB1 is 0 here, so a byte 1 of 0x0B reads as 1, UB2.
			return (UserBand) (base.m_frame.send[1] >> 3);
		}
		set
		{
			byte[] send = base.m_frame.send;
			send[1] = (byte) ((send[1] & 7) | ((int) value << 3));
		}
	}
	// Nested Types
	public enum UserBand
	{
		UB1 = 0,
		UB2 = 1,
		UB3 = 2,
		UB4 = 3,
		UB5 = 4,
		UB6 = 5,
		UB7 = 6,
		UB8 = 7,
		UB9 = 8,
		UB10 = 9,
		UB11 = 10,
		UB12 = 11,
		UB13 = 12,
		UB14 = 13,
		UB15 = 14,
		UB16 = 15,
		UB17 = 16,
		UB18 = 17,
		UB19 = 18,
		UB20 = 19,
		UB21 = 20,
		UB22 = 21,
		UB23 = 22,
		UB24 = 23,
		UB25 = 24,
		UB26 = 25,
		UB27 = 26,
		UB28 = 27,
		UB29 = 28,
		UB30 = 29,
		UB31 = 30,
		UB32 = 0x1f
	}
}

internal class CFrameUbFreq : CUbFilterII
{
	// Fields
	private FrequencyEventHandler m_evFreq;
	private int m_frequency;
	private byte m_rcvUB;

	// Events
	public event FrequencyEventHandler Freq
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			// Synchronized accessors serialize subscription changes on this instance.
			this.m_evFreq = (FrequencyEventHandler) Delegate.Combine(this.m_evFreq, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.m_evFreq = (FrequencyEventHandler) Delegate.Remove(this.m_evFreq, value);
		}
	}

	// Methods
	public static CFrameUbFreq fromArray(byte[] data)
	{
		CFrameUbFreq freq = new CFrameUbFreq(0);
		if (freq.probe(data, 1, 1))
		{
			return freq;
		}
		return null;
	}

	/// <summary>
	/// Command 0x7D sends two bytes and expects three back.
	/// </summary>
	public CFrameUbFreq(int ub) : base(ub, "Frequency", 0x7d, 2, 3)
	{
	}

	/// <summary>
	/// Reply [0x74, UB &lt;&lt; 3 | high three bits, low byte]: the 11-bit word is the user band
	/// frequency less T_OFFSET MHz (SOLDELIN_OFFSET on SOLDELIN devices).
	/// </summary>
	protected override int check_answer(byte[] answer)
	{
		int num = base.check_answer(answer);
		if (num == 0)
		{
			// Flag bit 0x2000 picks SOLDELIN_OFFSET (300) over T_OFFSET (100). A reply of 74 0B 52
			// gives band 1 (UB2) and word 850, so 950 MHz, or 1150 with the flag.
			int offset = ((base.m_flag & 0x2000) != 0) ? SOLDELIN_OFFSET : T_OFFSET;
			this.m_rcvUB = (byte)(answer[1] >> 3);
			this.m_frequency = (((answer[1] & 7) << 8) | answer[2]) + offset;
			// Copying the handler to a local keeps a concurrent remove from nulling it between the
			// test and the call. Handlers run synchronously inside check_answer with the band
			// index and MHz.
			FrequencyEventHandler ev = this.m_evFreq;
			if (ev != null)
			{
				ev(this.m_rcvUB, this.m_frequency);
			}
		}
		return num;
	}

	public override string ResponseString()
	{
		// The band shown comes from the reply, which base check_answer has already matched to the
		// request.
		return string.Format("{0}, Freq={1}MHz", RuntimeHelpers.GetObjectValue((UserBand) this.m_rcvUB), this.m_frequency);
	}

	// Properties
	[Category("Response")]
	public int Frequency
	{
		get
		{
			return this.m_frequency;
		}
	}
	[Category("Response")]
	public UserBand RspUB
	{
		get
		{
			return (UserBand) this.m_rcvUB;
		}
	}

	// Nested Types
	public delegate void FrequencyEventHandler(int ub, int frequency);

}

internal class CFrameUbSwitches : CUbFilterII
{
	// Fields
	private SwitchesEventHandler m_evSwitches;
	private byte m_rcvUB;
	private int m_switch;

	// Events
	public event SwitchesEventHandler Switches
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.m_evSwitches = (SwitchesEventHandler) Delegate.Combine(this.m_evSwitches, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.m_evSwitches = (SwitchesEventHandler) Delegate.Remove(this.m_evSwitches, value);
		}
	}

	// Methods
	public static CFrameUbSwitches fromArray(byte[] data)
	{
		CFrameUbSwitches switches = new CFrameUbSwitches(0);
		if (switches.probe(data, 1, 1))
		{
			return switches;
		}
		return null;
	}

	public CFrameUbSwitches(int ub) : base(ub, "Switches", 0x7e, 2, 3)
	{
	}

	/// <summary>
	/// Reply [0x74, UB &lt;&lt; 3 | high three bits, low byte], the 11-bit word as CFrameUbFreq.
	/// </summary>
	protected override int check_answer(byte[] answer)
	{
		int num = base.check_answer(answer);
		if (num == 0)
		{
			this.m_rcvUB = (byte)(answer[1] >> 3);
			// Keeps the raw 11-bit word with no offset, so 74 0B 52 gives 850.
			this.m_switch = ((answer[1] & 7) << 8) | answer[2];
			SwitchesEventHandler ev = this.m_evSwitches;
			if (ev != null)
			{
				ev(this.m_rcvUB, this.m_switch);
			}
		}
		return num;
	}

	public override string ResponseString()
	{
		return string.Format("{0}, Switch={1}", RuntimeHelpers.GetObjectValue((UserBand) this.m_rcvUB), this.m_switch);
	}

	// Properties
	[Category("Response")]
	public int Switch
	{
		get
		{
			return this.m_switch;
		}
	}
	[Category("Response")]
	public UserBand RspUB
	{
		get
		{
			return (UserBand) this.m_rcvUB;
		}
	}

	// Nested Types
	public delegate void SwitchesEventHandler(int ub, int switches);
}

internal class CFrameUbBandwidth : CUbFilterII
{
	// Fields
	private uint m_bw;
	private BandwidthEventHandler m_evBw;
	private byte m_rcvUB;

	// Events
	public event BandwidthEventHandler evBW
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.m_evBw = (BandwidthEventHandler) Delegate.Combine(this.m_evBw, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.m_evBw = (BandwidthEventHandler) Delegate.Remove(this.m_evBw, value);
		}
	}

	// Methods
	public CFrameUbBandwidth(int ub) : base(ub, "Bandwidth", 0x81, 2, 3)
	{
		// Overrides two Support entries and replaces the 0x200 flag set by CUnicableII with 0x800.
		base.Support[(OS) 4] = 15;
		base.Support[(OS) 2] = 1;
		base.m_flag = 0x800;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Reply [0x74, UB &lt;&lt; 3 | high three bits, low byte]: the bandwidth in MHz.
	/// </summary>
	protected override int check_answer(byte[] answer)
	{
		int num = base.check_answer(answer);
		if (num == 0)
		{
			this.m_rcvUB = (byte)(answer[1] >> 3);
			// Stores the raw word with no offset, so the bandwidth ranges from 0 to 2047 MHz.
			this.m_bw = (uint)(((answer[1] & 7) << 8) | answer[2]);
			BandwidthEventHandler ev = this.m_evBw;
			if (ev != null)
			{
				ev(this.m_rcvUB, (int)this.m_bw);
			}
		}
		return num;
	}

	public static CFrameUbBandwidth fromArray(byte[] data)
	{
		CFrameUbBandwidth bandwidth = new CFrameUbBandwidth(0);
		if (bandwidth.probe(data, 1, 1))
		{
			return bandwidth;
		}
		return null;
	}

	public override string ToString()
	{
		return ("[SKY] " + this.m_name);
	}

	public override string ResponseString()
	{
		return string.Format("{0}, BW={1}MHz", RuntimeHelpers.GetObjectValue((UserBand) this.m_rcvUB), this.m_bw);
	}

	// Properties
	[Category("Response")]
	public uint BW
	{
		get
		{
			return this.m_bw;
		}
	}
	[Category("Response")]
	public UserBand RspUB
	{
		get
		{
			return (UserBand) this.m_rcvUB;
		}
	}

	// Nested Types
	public delegate void BandwidthEventHandler(int ub, int bw);
}

internal class CFramePowerOffII : CUbFilterII
{
	// Methods
	public static CFramePowerOffII fromArray(byte[] data)
	{
		// The four 0x70 classes share one command and differ only in this word. The check runs
		// before any instance is built: only word 0 matches, and the -1 from null or short input
		// also fails.
		if (get_Tword(data) != 0)
		{
			return null;
		}
		CFramePowerOffII xii = new CFramePowerOffII(0);
		if (xii.probe(data, 1, 1))
		{
			return xii;
		}
		return null;
	}

	public CFramePowerOffII(int ub) : base(ub, "Channel OFF", 0x70, 4, 0)
	{
		// Byte 2 holds the low eight bits of the word. The frame sends four bytes and has a
		// receive size of 0.
		base.m_frame.send[2] = 0;
	}


}

internal class CFrameSwitchOnCwCenterII : CUbFilterII
{
	// Methods
	public static CFrameSwitchOnCwCenterII fromArray(byte[] data)
	{
		// Only word 1 selects this frame.
		if (get_Tword(data) != 1)
		{
			return null;
		}
		CFrameSwitchOnCwCenterII eii = new CFrameSwitchOnCwCenterII(0);
		if (eii.probe(data, 1, 1))
		{
			return eii;
		}
		return null;
	}

	public CFrameSwitchOnCwCenterII(int ub) : base(ub, "CW tone", 0x70, 4, 0)
	{
		base.m_frame.send[2] = 1;
	}
}

internal class CFrameSwitchOnCwCenter20MHZII : CUbFilterII
{
	// Methods
	public static CFrameSwitchOnCwCenter20MHZII fromArray(byte[] data)
	{
		// Only word 2 selects this frame.
		if (get_Tword(data) != 2)
		{
			return null;
		}
		CFrameSwitchOnCwCenter20MHZII ii = new CFrameSwitchOnCwCenter20MHZII(0);
		if (ii.probe(data, 1, 1))
		{
			return ii;
		}
		return null;
	}

	public CFrameSwitchOnCwCenter20MHZII(int ub) : base(ub, "CW tone +20MHz", 0x70, 4, 0)
	{
		base.m_frame.send[2] = 2;
	}
}

internal class CFrameSwitchAllOnII : CUbFilterII
{
	// Methods
	public static CFrameSwitchAllOnII fromArray(byte[] data)
	{
		// Only word 3 selects this frame.
		if (get_Tword(data) != 3)
		{
			return null;
		}
		CFrameSwitchAllOnII eii = new CFrameSwitchAllOnII(0);
		if (eii.probe(data, 1, 1))
		{
			return eii;
		}
		return null;
	}

	public CFrameSwitchAllOnII(int ub) : base(ub, "Switch ON All User Bands", 0x70, 4, 0)
	{
		base.m_frame.send[2] = 3;
	}

	public override string ToString()
	{
		return ("[EN50607] " + this.m_name);
	}
}

/*
 * Base for device command frames. Each wraps a CPic.Frame holding the send buffer, the expected
 * reply length and the timing options, together with a flag word built from FLAG bits. Filters
 * form a singly linked chain through m_next: link appends at the tail and addFlagForAll applies a
 * flag along the chain. Replies pass through onAnswer, which runs the virtual check_answer and
 * then raises Answer. probe matches received bytes against the send buffer and copies them in.
 * getProps renders Category-tagged properties by reflection, and Feature compares a firmware
 * version with the per-OS minimum kept in m_support.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public class CFilter
{
	public delegate void AnswerEventHandler(object sender, byte[] answer);
	/// <summary>
	/// Bit values for m_flag. The code below tests them as literal masks, e.g. 64 is ACK_RES and
	/// 16384 is GANG_MODE.
	/// </summary>
	public class FLAG
	{
		public static int OPEN = 1;
		public static int READ = 2;
		public static int WRITE = 4;
		public static int CLOSE = 8;
		public static int BURST = 16;
		public static int DLNB = 32;
		public static int ACK_RES = 64;
		public static int RESET = 128;
		public static int UNICABLE_I = 256;
		public static int UNICABLE_II = 512;
		public static int CRC = 1024;
		public static int SKY = 2048;
		public static int AGC = 4096;
		public static int SOLDELIN = 8192;
		public static int GANG_MODE = 16384;
		public static int SKY_UK = 32768;
		public static int LORNEREX = 65536;
		public static int IVO_ADVANCED = 131072;
		public static int MAXLINEAR = 262144;
		public static int UNIFIBER = 524288;
		public static int DiSEqC = 1048576;
	}
	/// <summary>
	/// Bits for the flag argument of probe: 1 exact length, 2 byte-sum check, 4 CRC check, 8
	/// resize, 16 last byte must be 170.
	/// </summary>
	public class PROBE
	{
		public static int NONE = 0;
		public static int LENGTH = 1;
		public static int CRC = 2;
		public static int DLNB = 4;
		public static int RESIZE = 8;
		public static int BURST = 16;
	}
	public static int WRONG_SIZE_ERROR = -2;
	public static int WRONG_UB_ERROR = -3;
	private CFilter.AnswerEventHandler m_answer;
	private CFilter m_next;
	public bool shrinked;
	/// <summary>
	/// Minimum firmware version per OS. The value 0 set by the constructor lets every version pass
	/// Feature.
	/// </summary>
	private Dictionary<OS, uint> m_support;
	protected CPic.Frame m_frame;
	protected string m_name;
	protected string m_shortName;
	protected uint m_flag;
	public event AnswerEventHandler Answer
	{
		// Synchronized add and remove lock on the instance, so concurrent subscriptions do not
		// lose handlers.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_answer = (CFilter.AnswerEventHandler)System.Delegate.Combine(m_answer, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_answer = (CFilter.AnswerEventHandler)System.Delegate.Remove(m_answer, value);
		}
	}
	[SpecialName]
	protected void raise_Answer(object value0, byte[] value1)
	{
		// The local copy keeps a concurrent remove from clearing the field between the null test
		// and the call.
		CFilter.AnswerEventHandler handler = m_answer;
		if (handler != null)
		{
			handler(value0, value1);
		}
	}
	/// <summary>
	/// build stamps the frame with ToString, so a subclass's name prefix reaches the frame.
	/// </summary>
	public static implicit operator CPic.Frame(CFilter filter)
	{
		if (filter == null)
		{
			return null;
		}
		return filter.build();
	}
	[Browsable(false)]
	public uint Flag
	{
		get
		{
			return m_flag;
		}
	}
	[Browsable(false)]
	public CFilter Next
	{
		get
		{
			return m_next;
		}
		set
		{
			m_next = value;
		}
	}
	[Browsable(false)]
	public string SendBuffer
	{
		get
		{
			byte[] send = m_frame.send;
			string result;
			if (send == null)
			{
				result = "";
			}
			else
			{
				result = CStringConverter.ToHex(send, send.Length);
			}
			return result;
		}
	}
	[Browsable(false)]
	public uint Sleep
	{
		get
		{
			return m_frame.sleep;
		}
		set
		{
			m_frame.sleep = value;
		}
	}
	public byte getFirstByte()
	{
		byte[] send = m_frame.send;
		byte result;
		if (send != null)
		{
			result = send[0];
		}
		else
		{
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// True only when a reply of at least one byte is expected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool requestResponse()
	{
		CPic.Frame frame = m_frame;
		bool result;
		if (frame != null && frame.receive > 0u)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Checks run in this order: at least match bytes; no longer than the send buffer unless
	/// RESIZE; exact length with LENGTH; then byte-sum, CRC and 170-terminator checks. Example:
	/// send {5,4,0,9}, data {5,4,2,11}, match 1, flag 2 passes the sum check, byte 0 matches, the
	/// buffer becomes data, and the result is true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool probe(byte[] data, int match, uint flag)
	{
		int num = data.Length;
		bool result;
		if (match != 0 && num < match)
		{
			result = false;
		}
		else if (num > m_frame.send.Length && (flag & 8u) == 0u)
		{
			result = false;
		}
		else if ((flag & 1u) != 0u && num != m_frame.send.Length)
		{
			result = false;
		}
		else
		{
			uint num2 = flag & 2u;
			if (num2 != 0u && !CCrcFrame.check(data))
			{
				result = false;
			}
			else if ((flag & 4u) != 0u && !CDlnbFrame.check(data))
			{
				result = false;
			}
			else if ((flag & 16u) != 0u && data[num - 1] != 170)
			{
				result = false;
			}
			else
			{
				// RESIZE resizes to the data length even when that shrinks the buffer. Without it,
				// the buffer only grows.
				if (m_frame.send.Length < num || (flag & 8u) != 0u)
				{
					Array.Resize<byte>(ref m_frame.send, num);
				}
				result = true;
				for (int num3 = 0; num3 < num; num3++)
				{
					// Only the first match bytes must agree. With the sum check on, index 1 (the
					// length byte) may differ. Bytes are copied as the loop goes, so a mismatch
					// leaves the earlier ones already overwritten.
					if (num3 < match && data[num3] != m_frame.send[num3] && !(num2 != 0u && num3 == 1))
					{
						result = false;
						break;
					}
					m_frame.send[num3] = data[num3];
				}
			}
		}
		return result;
	}
	/// <summary>
	/// The successors are updated first and this filter last. Each goes through addFlag, so
	/// GANG_MODE handling applies to all of them.
	/// </summary>
	public void addFlagForAll(uint f)
	{
		CFilter nextFilter = m_next;
		if (nextFilter != null)
		{
			do
			{
				nextFilter.addFlag(f);
				nextFilter = nextFilter.m_next;
			}
			while (nextFilter != null);
		}
		addFlag(f);
	}
	/// <summary>
	/// Walks to the last filter and attaches f there. Any chain already behind f stays attached.
	/// </summary>
	public void link(CFilter f)
	{
		CFilter current = this;
		if (this != null)
		{
			do
			{
				CFilter next = current.m_next;
				if (next == null)
				{
					break;
				}
				current = next;
			}
			while (current != null);
		}
		current.m_next = f;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public bool isMemoryRW()
	{
		// True when READ (2) or WRITE (4) is set.
		return (m_flag & 6u) != 0u;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public bool isMemoryWrite()
	{
		return (m_flag & 4u) != 0u;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public bool isMemoryConfirm()
	{
		// Tests bit 8, which FLAG names CLOSE.
		return (m_flag & 8u) != 0u;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public bool isMemoryOpen()
	{
		return (m_flag & 1u) != 0u;
	}
	public void setParams([MarshalAs(UnmanagedType.U1)] bool toggle, [MarshalAs(UnmanagedType.U1)] bool init, [MarshalAs(UnmanagedType.U1)] bool term)
	{
		m_frame.init = init;
		m_frame.term = term;
		m_frame.toggle = toggle;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool Feature(OS os, byte[] firmware, uint version)
	{
		uint num = 0u;
		if (firmware != null && firmware.Length == 4)
		{
			// A 4-byte firmware array is converted by Module1.versionFromBytes. Without one,
			// ENTROPIC defaults to 7, BROADCOM to 655360 and any other OS to 0.
			num = Module1.versionFromBytes(firmware);
		}
		else
		{
			if (os == OS.ENTROPIC)
			{
				num = 7u;
			}
			else
			{
				uint defaultVersion;
				if (os != OS.BROADCOM)
				{
					defaultVersion = num;
				}
				else
				{
					defaultVersion = 655360u;
				}
				num = defaultVersion;
			}
		}
		int result;
		// Supported when the version is at least the required one. Example: ENTROPIC with no
		// firmware passes for 7 and fails for 8.
		if (num < version)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool Feature(OS os, byte[] firmware, CFilter filter)
	{
		// A null filter or an OS absent from the table gives false.
		return filter != null && filter.m_support.ContainsKey(os) && CFilter.Feature(os, firmware, filter.m_support[os]);
	}
	public string getProps([MarshalAs(UnmanagedType.U1)] bool responseCat)
	{
		StringBuilder stringBuilder = new StringBuilder(256);
		int num = 0;
		int num2 = 0;
		List<PropInfo> list = new List<PropInfo>();
		PropertyInfo[] properties = GetType().GetProperties();
		for (int i = 0; i < properties.Length; i++)
		{
			object[] customAttributes = properties[i].GetCustomAttributes(true);
			if (customAttributes == null)
			{
				continue;
			}
			CategoryAttribute categoryAttribute = null;
			foreach (object attribute in customAttributes)
			{
				categoryAttribute = attribute as CategoryAttribute;
				if (categoryAttribute != null)
				{
					break;
				}
			}
			// A property qualifies only if its first CategoryAttribute is "Response" exactly when
			// responseCat is true.
			if (categoryAttribute == null || (categoryAttribute.Category == "Response") != responseCat)
			{
				continue;
			}
			PropInfo item = new PropInfo();
			item.prop = properties[i];
			item.cat = categoryAttribute;
			item.hex = false;
			MyCategoryAttribute myCategoryAttribute = categoryAttribute as MyCategoryAttribute;
			if (myCategoryAttribute != null)
			{
				MyCategoryAttribute.Flag flag = myCategoryAttribute.flag;
				if (flag == MyCategoryAttribute.Flag.ShowHex)
				{
					item.hex = true;
				}
				// HiPrio items are put at the front and the rest at the end. ShowHex and HiPrio
				// cannot both hold, since they are one flag value.
				if (flag == MyCategoryAttribute.Flag.HiPrio)
				{
					num++;
					list.Insert(0, item);
					continue;
				}
			}
			num2++;
			list.Add(item);
		}
		// Reversing the two segments puts HiPrio items in reflection order and the rest in reverse
		// reflection order. Example: P(hi), A, Q(hi), B becomes Q,P,A,B and then P,Q,B,A.
		if (num > 0)
		{
			list.Reverse(0, num);
		}
		if (num2 > 0)
		{
			list.Reverse(num, num2);
		}
		bool flag2 = false;
		foreach (PropInfo current in list)
		{
			if (flag2)
			{
				stringBuilder.Append(", ");
			}
			else
			{
				// Settings strings begin with ": ", while response strings do not.
				if (!responseCat)
				{
					stringBuilder.Append(": ");
				}
			}
			PropertyInfo prop = current.prop;
			// A property named UB shows only its value, without a name.
			if (prop.Name != "UB")
			{
				stringBuilder.Append(prop.Name);
				stringBuilder.Append("=");
			}
			if (current.hex)
			{
				object value = prop.GetValue(this, null);
				stringBuilder.Append(string.Format("0x{0:X}", value));
			}
			else
			{
				stringBuilder.Append(prop.GetValue(this, null));
			}
			MyCategoryAttribute unitAttribute = current.cat as MyCategoryAttribute;
			if (unitAttribute != null && unitAttribute.unit != null)
			{
				stringBuilder.Append(unitAttribute.unit);
			}
			flag2 = true;
		}
		string result;
		// Returns null instead of an empty string when no property qualifies.
		if (stringBuilder.Length == 0)
		{
			result = null;
		}
		else
		{
			result = stringBuilder.ToString();
		}
		return result;
	}
	public virtual string getTuneProps(decimal ubFreq)
	{
		return null;
	}
	public override string ToString()
	{
		return m_name;
	}
	public virtual string GetShortName()
	{
		string text = m_name;
		// A short name of 0 or 1 characters falls back to the full name.
		if ((m_shortName != null) && (m_shortName.Length > 1))
		{
			text = m_shortName;
		}
		return text;
	}
	public virtual string GetGroupName()
	{
		uint flag = m_flag;
		string result;
		// The first matching bit wins, and DiSEqC is split by whether a reply is expected.
		// Example: flags 256|32 give "[50494] ", because UNICABLE_I is tested before DLNB.
		if ((flag & 1048576u) != 0u)
		{
			if (m_frame.receive > 0u)
			{
				result = "[DSQ20] ";
				return result;
			}
			result = "[DSQ10] ";
			return result;
		}
		else if ((flag & 2048u) != 0u)
		{
			result = "[-SKY-] ";
		}
		else if ((flag & 32768u) != 0u)
		{
			result = "[SatCR] ";
		}
		else if ((flag & 4096u) != 0u)
		{
			result = "[-AGC-] ";
		}
		else if ((flag & 8192u) != 0u)
		{
			result = "[MULCH] ";
		}
		else if ((flag & 512u) != 0u)
		{
			result = "[50607] ";
		}
		else if ((flag & 256u) != 0u)
		{
			result = "[50494] ";
		}
		else if ((flag & 32u) != 0u)
		{
			result = "[DLNB-] ";
		}
		else if ((flag & 65536u) != 0u)
		{
			result = "[PROPR] ";
		}
		else if ((flag & 262144u) != 0u)
		{
			result = "[MAXLN] ";
		}
		else if ((flag & 524288u) != 0u)
		{
			result = "[UNFBR] ";
		}
		else
		{
			result = "[PROPR] ";
		}
		return result;
	}
	public virtual string PropsString()
	{
		return getProps(false);
	}
	public virtual string ResponseString()
	{
		return getProps(true);
	}
	public int onAnswer(byte[] answer)
	{
		int result;
		// In GANG_MODE the answer is neither checked nor reported, and 0 is returned.
		if ((m_flag & 16384u) != 0u)
		{
			result = 0;
		}
		else
		{
			// Handlers run whatever the check returns and receive the raw answer.
			int checkResult = check_answer(answer);
			CFilter.AnswerEventHandler handler = m_answer;
			if (handler != null)
			{
				handler(this, answer);
			}
			result = checkResult;
		}
		return result;
	}
	protected CFilter(string name, int sendMax, int rcvMax)
	{
		m_frame = new CPic.Frame(sendMax, rcvMax);
		m_name = name;
		m_flag = 0u;
		// Every OS starts with required version 0.
		m_support = new Dictionary<OS, uint>();
		m_support.Add(OS.WINDOWS, 0u);
		m_support.Add(OS.ENTROPIC, 0u);
		m_support.Add(OS.BROADCOM, 0u);
		m_support.Add(OS.LINUX, 0u);
	}
	public CFilter()
	{
		// m_frame and m_support stay null, so members that read them throw on such an instance.
		m_frame = null;
		m_name = null;
		m_flag = 0u;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool getOffset(int* offset)
	{
		*offset = 0;
		return false;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool getWriteData(List<byte> data)
	{
		return false;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool getReadData(List<byte> data)
	{
		return false;
	}
	public void setTimeoutSec(int t)
	{
		m_frame.timeout = (uint)t;
	}
	protected Dictionary<OS, uint> Support
	{
		get
		{
			return m_support;
		}
		set
		{
			m_support = value;
		}
	}
	protected virtual CPic.Frame build()
	{
		string name = ToString();
		m_frame.name = name;
		return m_frame;
	}
	/// <summary>
	/// Returns 0 when the answer has exactly the expected length and -1 otherwise, since ~(-1) is
	/// 0.
	/// </summary>
	protected virtual int check_answer(byte[] answer)
	{
		int result;
		if (answer == null)
		{
			result = -1;
		}
		else
		{
			int num = -1;
			if (answer.Length == m_frame.receive)
			{
				num = ~num;
			}
			result = num;
		}
		return result;
	}
	protected void addFlag(uint f)
	{
		uint num = m_flag | f;
		m_flag = num;
		// Adding GANG_MODE to a filter that expects a reply clears READ and UNICABLE_II (the mask
		// leaves out 514). It also drops the reply and sets sleep and timeout to 1.
		if ((f & 16384u) != 0u)
		{
			CPic.Frame frame = m_frame;
			if (frame.receive != 0u)
			{
				m_flag = (num & 4294966781u);
				frame.receive = 0;
				m_frame.sleep = 1u;
				m_frame.timeout = 1u;
			}
		}
	}
	/// <summary>
	/// Compares the first size bytes. Null data or a send buffer shorter than size gives false, and
	/// data shorter than size throws.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected bool compare(byte[] data, int size)
	{
		if (data != null)
		{
			byte[] send = m_frame.send;
			if (send.Length >= size)
			{
				for (int num = 0; num < size; num++)
				{
					if (data[num] != send[num])
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	protected bool compare(byte[] data)
	{
		return compare(data, m_frame.send.Length);
	}
}

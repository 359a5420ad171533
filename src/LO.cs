/*
 * Holds one local-oscillator frequency per BAND. Equality compares both values, and ToString
 * prints one value or a low/high pair in MHz. LO_LORNEREX converts the pair to and from a single
 * 32-bit word.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public class LO : object
{
	/// <summary>
	/// Copies both values. A null argument throws a NullReferenceException.
	/// </summary>
	public LO(LO @ref)
	{
		this.m_low = @ref.m_low;
		this.m_high = @ref.m_high;
	}

	public LO(int low, int high)
	{
		this.m_low = low;
		this.m_high = high;
	}

	public static LO LO_9750_10600()
	{
		return new LO(9750, 10600);
	}

	public static LO LO_10400()
	{
		return new LO(10400, 10400);
	}

	public static LO LO_10750()
	{
		return new LO(10750, 10750);
	}

	/// <summary>
	/// Two nulls compare equal; null against non-null is unequal. Otherwise both values must match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool operator ==(LO lo1, LO lo2)
	{
		if (object.ReferenceEquals(lo1, lo2))
		{
			return true;
		}
		if (object.ReferenceEquals(lo1, null))
		{
			return false;
		}
		if (object.ReferenceEquals(lo2, null))
		{
			return false;
		}
		bool flag;
		if (lo1.m_low == lo2.m_low)
		{
			flag = (lo1.m_high == lo2.m_high);
		}
		else
		{
			flag = false;
		}
		return flag;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool operator !=(LO lo1, LO lo2)
	{
		return !(lo1 == lo2);
	}

	/// <summary>
	/// Any band other than LOW returns the high value.
	/// </summary>
	[IndexerName("Frequency")]
	public int this[BAND band]
	{
		get
		{
			int result;
			if (band == BAND.LOW)
			{
				result = this.m_low;
			}
			else
			{
				result = this.m_high;
			}
			return result;
		}
	}

	public int getLow()
	{
		return this.m_low;
	}

	public int getHigh()
	{
		return this.m_high;
	}

	/// <summary>
	/// This changes the instance in place, so every holder of a reference sees the new pair.
	/// </summary>
	public void set(int low, int high)
	{
		this.m_low = low;
		this.m_high = high;
	}

	/// <summary>
	/// Example: LO_9750_10600 prints "9750/10600 MHz", while LO_10750 prints "10750 MHz" because
	/// its two values are equal.
	/// </summary>
	public override string ToString()
	{
		int low = this.m_low;
		string str = low.ToString();
		int num = this.m_high;
		if (this.m_low != num)
		{
			low = num;
			string str2 = low.ToString();
			string str3 = "/";
			str = string.Concat(new string[]
			{
				str,
				str3,
				str2
			});
		}
		return str + " MHz";
	}

	private int m_low;

	private int m_high;
}

/// <summary>
/// LO pair as the Lornerex database stores it in one word: low band in bits 0-15, high band in bits
/// 16-31 (the layout of the LOF struct).
/// </summary>
public class LO_LORNEREX : LO
{
	/// <summary>
	/// Example: 0x29682616 gives low 0x2616 = 9750 and high 0x2968 = 10600.
	/// </summary>
	public LO_LORNEREX(uint value) : base((int)(value & 0xFFFF), (int)(value >> 16))
	{
	}

	public LO_LORNEREX(LO lo) : base(lo)
	{
	}

	/// <summary>
	/// Each value is masked to 16 bits, so values above 65535, or negative ones, do not survive a
	/// round trip through the uint constructor.
	/// </summary>
	public uint ToValue()
	{
		return ((uint)this.getHigh() & 0xFFFF) << 16 | ((uint)this.getLow() & 0xFFFF);
	}
}

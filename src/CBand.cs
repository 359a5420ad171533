/*
 * Models a frequency band by three values (low, split and high), sorts a frequency into LOW or
 * HIGH by comparing it with the split, and turns it into an intermediate frequency by subtracting
 * that band's value taken from an LO.
 */
using System.Runtime.CompilerServices;

public class CBand : object
{
	public static CBand Ku()
	{
		return new CBand(10700, 11700, 12900);
	}

	public int get_Frequency(BAND band)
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

	public int Split
	{
		get
		{
			return this.m_split;
		}
	}

	/// <summary>
	/// A frequency equal to the split counts as HIGH. Example with Ku() and LO_9750_10600(): 11000
	/// is below 11700, so it is LOW and the result is 11000 - 9750 = 1250.
	/// </summary>
	public int getIF(LO lo, int frequency)
	{
		BAND band;
		if (frequency >= this.m_split)
		{
			band = BAND.HIGH;
		}
		else
		{
			band = BAND.LOW;
		}
		BAND band2 = band;
		return frequency - lo[band2];
	}

	/// <summary>
	/// This uses the same split test as getIF, so the band shown for a frequency always matches the
	/// LO value that getIF subtracts.
	/// </summary>
	[IndexerName("Band")]
	public BAND this[int freq]
	{
		get
		{
			BAND band;
			if (freq >= this.m_split)
			{
				band = BAND.HIGH;
			}
			else
			{
				band = BAND.LOW;
			}
			BAND band2 = band;
			return band2;
		}
	}

	protected CBand(int low, int split, int high)
	{
		this.m_low = low;
		this.m_split = split;
		this.m_high = high;
	}

	protected int m_low;

	protected int m_split;

	protected int m_high;
}

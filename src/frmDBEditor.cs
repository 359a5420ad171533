/*
 * Array wrappers for reference entries and transponders, plus a transponder comparer. Each wrapper
 * adopts the caller's array, grows or shrinks it by building a new one, and finds items with ==,
 * returning -1 when an item is absent. The transponder wrapper can also insert at a position.
 * CSortTransponder orders by the chosen field and breaks ties by frequency.
 */
using System;
using System.Collections;

///////////////////////////////////////////////////////////////////////////////
/// Class to simplify read and manipulate data members in DB_Ref_Entry (1-D) /
/// equivalent to std::vector - but only pimitive operators.                /
///////////////////////////////////////////////////////////////////////////////
public class DbRefEntryVector
{
	private DB_Ref_Entry[] m_data;
	public DbRefEntryVector(DB_Ref_Entry[] data)
	{
		// The array is adopted, not copied, and every change replaces it with a new one, so the
		// caller's original keeps its old contents and the result must be read back through the
		// cast.
		m_data = data;
	}

	public int Length
	{
		get { return m_data.Length; }
	}

	public static implicit operator DB_Ref_Entry[](DbRefEntryVector data)
	{
		return data.m_data;
	}

	public int RemoveElementAt(int index)
	{
		// An out-of-range index, including -1 from Find, leaves the array untouched and returns
		// -1; otherwise later items shift down, so removing index 1 from [a,b,c] gives [a,c] and
		// returns 1.
		if ((index >= 0) && (index < m_data.Length))
		{
			int i, j;
			DB_Ref_Entry[] obj = new DB_Ref_Entry[m_data.Length - 1];
			for (i = 0, j = 0; i < m_data.Length; i++)
			{
				if (i == index)
					continue;
				obj[j] = m_data[i];
				j++;
			}
			m_data = obj;
			return index;
		}
		return -1;
	}

	public int RemoveElement(DB_Ref_Entry obj)
	{
		// Only the first match is removed; a missing object gives -1 from Find, which
		// RemoveElementAt rejects.
		return RemoveElementAt(Find(obj));
	}

	public int PushBack(DB_Ref_Entry obj)
	{
		int oldlen = m_data.Length;
		Array.Resize(ref m_data, oldlen + 1);
		m_data[oldlen] = obj;
		return (oldlen);
	}

	public int Find(DB_Ref_Entry obj)
	{
		int i;
		if (m_data != null)
			for (i = 0; i < m_data.Length; i++)
				if (m_data[i] == obj)
					return (i);

		return (-1);
	}
};

public class DbRefTransponderVector
{
	private DB_Ref_Transponder[] m_data;
	public DbRefTransponderVector(DB_Ref_Transponder[] data)
	{
		m_data = data;
	}

	public int Length
	{
		get { return m_data.Length; }
	}

	public static implicit operator DB_Ref_Transponder[](DbRefTransponderVector data)
	{
		return data.m_data;
	}

	public int RemoveElementAt(int index)
	{
		if ((index >= 0) && (index < m_data.Length))
		{
			int i, j;
			DB_Ref_Transponder[] obj = new DB_Ref_Transponder[m_data.Length - 1];
			for (i = 0, j = 0; i < m_data.Length; i++)
			{
				if (i == index)
					continue;
				obj[j] = m_data[i];
				j++;
			}
			m_data = obj;
			return index;
		}
		return -1;
	}

	public int RemoveElement(DB_Ref_Transponder obj)
	{
		return RemoveElementAt(Find(obj));
	}

	public int PushBack(DB_Ref_Transponder obj)
	{
		int oldlen = m_data.Length;
		Array.Resize(ref m_data, oldlen + 1);
		m_data[oldlen] = obj;
		return (oldlen);
	}

	public int InsertElementAt(int index, DB_Ref_Transponder obj)
	{
		// A negative index fails with -1; an index at or past the end appends and returns the old
		// length rather than the requested index. Inserting x at 1 into [a,b] gives [a,x,b].
		if (index < 0)
			return (-1);

		int oldlen = m_data.Length;
		if (index >= oldlen)
			return (PushBack(obj));

		int i, j;
		DB_Ref_Transponder[] _new = new DB_Ref_Transponder[oldlen + 1];
		for (i = 0, j = 0; i < _new.Length; i++)
		{
			if (i == index)
				_new[i] = obj;
			else
			{
				_new[i] = m_data[j];
				j++;
			}
		}
		m_data = _new;
		return (index);
	}

	public int Find(DB_Ref_Transponder obj)
	{
		int i;
		if (m_data != null)
			for (i = 0; i < m_data.Length; i++)
				if (m_data[i] == obj)
					return (i);

		return (-1);
	}
};

internal class CSortTransponder : System.Collections.IComparer
{
	public CSortTransponder(MODE mode)
	{
		m_mode = mode;
	}
	public enum MODE
	{ FREQUENCY = 0, COUNTRY, PROVIDER, POLARIZATION, ROLL_OFF, SYMBOL_RATE };
	private MODE m_mode;
	int IComparer.Compare(object x, object y)
	{
		int ret = 0;
		DB_Ref_Transponder tX = null, tY = null;

		// Only an exact DB_Ref_Transponder is used; if either side is null or another type, the
		// result is 0, equal to everything.
		if (x != null)
			if (x.GetType() == typeof(DB_Ref_Transponder))
				tX = (DB_Ref_Transponder)x;

		if (y != null)
			if (y.GetType() == typeof(DB_Ref_Transponder))
				tY = (DB_Ref_Transponder)y;

		if ((tX != null) && (tY != null))
		{
			// FREQUENCY has no case, so ret stays 0 and the frequency tie-break below decides;
			// every other mode compares its own field first.
			switch (m_mode)
			{
				case MODE.COUNTRY:
					ret = tX.Country.CompareTo(tY.Country);
					break;
				case MODE.PROVIDER:
					ret = tX.Provider.CompareTo(tY.Provider);
					break;
				case MODE.POLARIZATION:
					ret = tX.Polarization.CompareTo(tY.Polarization);
					break;
				case MODE.ROLL_OFF:
					ret = tX.RollOff.CompareTo(tY.RollOff);
					break;
				case MODE.SYMBOL_RATE:
					ret = tX.SymbolRate.CompareTo(tY.SymbolRate);
					break;
			}

			if (ret == 0)
				ret = tX.Frequency.CompareTo(tY.Frequency);
		}

		return (ret);
	}
};

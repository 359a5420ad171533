/*
 * Sorts CLongTermLog objects by ascending Hours; nulls and other types count as Int32.MaxValue, so
 * they sort after any log with fewer Hours.
 */
using System;
using System.Collections;

internal class CLtlComparer : IComparer
{
	int IComparer.Compare(Object x, Object y)
	{
		int val1 = Int32.MaxValue, val2 = Int32.MaxValue;

		if (x != null)
			if (x.GetType() == typeof(CLongTermLog))
				val1 = (x as CLongTermLog).Hours;

		if (y != null)
			if (y.GetType() == typeof(CLongTermLog))
				val2 = (y as CLongTermLog).Hours;

		return (val1.CompareTo(val2));
	}
}

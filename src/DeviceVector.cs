/*
 * A growable CDevice array: each PushBack resizes the array by the added count and returns the
 * index where the new items start, Find returns the first slot equal under == or -1, and the
 * implicit cast hands out the internal array itself.
 */
using System;

///////////////////////////////////////////////////////////////////////////////
/// Class to simplify read and manipulate data members in CDevice (1-D) /
/// equivalent to std::vector - but only pimitive operators.                /
///////////////////////////////////////////////////////////////////////////////

public class DeviceVector
{
	private CDevice[] m_data;
	public DeviceVector(int size)
	{
		m_data = new CDevice[size];
	}

	public int Length
	{
		get { return m_data.Length; }
	}

	public static implicit operator CDevice[](DeviceVector data)
	{
		return data.m_data;
	}

	public int PushBack(CDevice[] obj)
	{
		int i, oldlen = m_data.Length;
		Array.Resize<CDevice>(ref m_data, obj.Length + oldlen);
		for (i = 0; i < obj.Length; i++)
			m_data[i + oldlen] = obj[i];

		// Pushing 3 devices onto 5 returns 5, the index of the first new one.
		return (oldlen);
	}

	public int PushBack(CDevice obj)
	{
		int oldlen = m_data.Length;
		Array.Resize(ref m_data, oldlen + 1);
		m_data[oldlen] = obj;
		return (oldlen);
	}

	public int Find(CDevice obj)
	{
		int i;
		if (m_data != null)
			for (i = 0; i < m_data.Length; i++)
				if (m_data[i] == obj)
					return (i);

		return (-1);
	}
};

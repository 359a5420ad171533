/*
 * Tracks progress over a queue of weighted tasks. Each add appends a node to a singly linked list
 * and records the total weight added before it. Each node owns a CAtom whose Step changes go
 * through onAtomUpdated to the public Notify callback. The head node is the current task, and jump
 * finishes it and moves on. Percent combines the head's start offset and current step over the
 * total weight.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class CProgress : object
{
	public CProgress()
	{
		m_cnt = (uint)0;
		this.m_notify = new Action<CProgress.CAtom>(this.onAtomUpdated);
		this.UseWaitCursor = true;
	}

	public void add(string text, int count)
	{
		// Start is the running total before this task. Adding weights 30 and then 70 gives starts
		// 0 and 30 and a total of 100.
		CProgress.AtomList atomList = new CProgress.AtomList(text, (int)this.m_cnt, count, this.m_notify);
		if (this.m_head == null)
		{
			this.m_head = atomList;
		}
		else
		{
			this.m_tail.Next = atomList;
		}
		this.m_tail = atomList;
		this.m_cnt += (uint)count;
	}

	public int Percent
	{
		get
		{
			// With no weight added this returns 0, and once every task has been consumed it
			// returns 100.
			uint num = m_cnt;
			int result;
			if (num == 0u)
			{
				result = (int)num;
			}
			else
			{
				CProgress.AtomList head = this.m_head;
				if (head == null)
				{
					result = 100;
				}
				else
				{
					// Example: weights 30 and 70, with the head on the second task at Step 35,
					// give (35 + 30) * 100 / 100 = 65. Multiplying before dividing keeps integer
					// precision.
					result = (int)((head.Atom.Step + this.m_head.Start) * 100u / m_cnt);
				}
			}
			return result;
		}
	}

	public string Text
	{
		get
		{
			// Before any add, or once jump has passed the last task, the text is empty.
			if (this.m_head == null || this.m_head.Text == null)
			{
				return "";
			}
			if (this.m_head.Atom != null && this.m_head.Atom.Text != null)
			{
				return string.Concat(
					this.m_head.Text, 
					": ", 
					this.m_head.Atom.Text);
			}
			return this.m_head.Text;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool jump()
	{
		CProgress.AtomList head;
		bool result;
		if ((head = this.m_head) == null)
		{
			result = false;
		}
		else
		{
			// This forces the current task to complete and notifies listeners. It then moves the
			// head forward, so after the last task Atom returns null and Percent reports 100. It
			// returns false when the queue is already empty.
			head.Atom.Step = head.Atom.Count;
			this.onAtomUpdated(this.m_head.Atom);
			this.m_head = this.m_head.Next;
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The delegate given to every atom points here rather than at Notify itself. Notify is read at
	/// call time, so it can be assigned or replaced after tasks have been added.
	/// </summary>
	private void onAtomUpdated(CProgress.CAtom atom)
	{
		if (this.Notify != null)
		{
			this.Notify.Invoke(atom);
		}
	}

	public uint Count
	{
		get
		{
			return this.m_cnt;
		}
	}

	public CProgress.CAtom Atom
	{
		get
		{
			CProgress.AtomList head = this.m_head;
			CProgress.CAtom result;
			if (head != null)
			{
				result = head.Atom;
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	/// <summary>
	/// The constructor sets this to true. Nothing in this class reads it.
	/// </summary>
	public bool UseWaitCursor;

	public Action<CProgress.CAtom> Notify;

	private Action<CProgress.CAtom> m_notify;

	private CProgress.AtomList m_head;

	private CProgress.AtomList m_tail;

	private uint m_cnt;

	/// <summary>
	/// Progress of a single task, counted in steps from 0 to Count. The Percent setter maps onto a
	/// min..max window inside that range.
	/// </summary>
	public class CAtom : object
	{
		public CAtom(uint count)
		{
			m_step = (uint)0;
			m_count = count;
			m_min = (uint)0;
			m_max = count;
		}

		public uint Step
		{
			get
			{
				return m_step;
			}
			set
			{
				// A Step above Count is stored as Count. Each assignment fires Notify, even when
				// the value does not change.
				if (value > this.m_count)
				{
					value = this.m_count;
				}
				this.m_step = value;
				Action<CProgress.CAtom> notify;
				if ((notify = this.Notify) != null)
				{
					notify.Invoke(this);
				}
			}
		}

		public uint Percent
		{
			set
			{
				uint num = this.m_min;
				// Maps 0..100 onto the window. With min 20 and max 60, Percent 50 gives (60 - 20)
				// * 50 / 100 + 20 = 40. Results beyond Count are clamped by the Step setter.
				this.Step = (this.m_max - num) * value / 100u + num;
			}
		}

		public uint Count
		{
			get
			{
				return this.m_count;
			}
		}

		/// <summary>
		/// min is raised to the current step, so the window never starts behind progress already
		/// reported, and max is capped at Count. Example: with step 10 and count 50,
		/// setBoundaries(0, 80) stores min 10 and max 50.
		/// </summary>
		public void setBoundaries(uint min, uint max)
		{
			if (min < this.m_step)
			{
				min = this.m_step;
			}
			if (max > this.m_count)
			{
				max = this.m_count;
			}
			this.m_min = min;
			this.m_max = max;
		}

		/// <summary>
		/// A null atom is ignored. A negative step cast to uint becomes a very large value, which
		/// the Step setter clamps to Count.
		/// </summary>
		public static void setStep(CProgress.CAtom atom, string text, int step)
		{
			if (atom != null)
			{
				atom.Text = text;
				atom.Step = (uint)step;
			}
		}

		public static void setPercent(CProgress.CAtom atom, string text, int percent)
		{
			if (atom != null)
			{
				atom.Text = text;
				atom.Percent = (uint)percent;
			}
		}

		public Action<CProgress.CAtom> Notify;

		public string Text;

		private uint m_step;

		private uint m_count;

		private uint m_min;

		private uint m_max;
	}

	private class AtomList : object
	{
		public AtomList(string text, int start, int count, Action<CProgress.CAtom> notify)
		{
			// A null text is stored as an empty string.
			string text2 = ((!(text == null)) ? text : "");
			this.Text = text2;
			this.Start = (uint)start;
			CProgress.CAtom atom = new CProgress.CAtom((uint)count);
			this.Atom = atom;
			atom.Notify = notify;
			this.Next = null;
		}

		public string Text;

		public uint Start;

		public CProgress.CAtom Atom;

		public CProgress.AtomList Next;
	}
}

/*
 * Wraps a caller-supplied raw byte frame, copied unchanged into a send buffer of the same length.
 * The first constructor also sets the reply length and transfer options. The second expects no
 * reply and turns toggle on.
 */
using System.Runtime.InteropServices;

public class CCustomFrame : CFilter
{
	public CCustomFrame(byte[] frame, int rcv, [MarshalAs(UnmanagedType.U1)] bool toggle, [MarshalAs(UnmanagedType.U1)] bool init, [MarshalAs(UnmanagedType.U1)] bool term, int sleep) : base("Custom User Frame", frame.Length, rcv)
	{
		int num = 0;
		if (0 < frame.Length)
		{
			do
			{
				m_frame.send[num] = frame[num];
				num++;
			}
			while (num < frame.Length);
		}
		m_frame.toggle = toggle;
		m_frame.init = init;
		m_frame.term = term;
		m_frame.sleep = (uint)sleep;
	}
	public CCustomFrame(byte[] frame) : base("Custom User Frame", frame.Length, 0)
	{
		int num = 0;
		if (0 < frame.Length)
		{
			do
			{
				m_frame.send[num] = frame[num];
				num++;
			}
			while (num < frame.Length);
		}
		m_frame.toggle = true;
	}
	protected override int check_answer(byte[] answer)
	{
		// Any answer, including null, is accepted.
		return 0;
	}
}

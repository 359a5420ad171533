/// <summary>
/// Base for UNICABLE_I (256) filters, whose send buffer starts {224, 0, cmd} with no reply; the
/// static constructor sets shared constants.
/// </summary>
internal class CUnicableI : CFilter
{
	public static int USERBAND;
	protected static int T_OFFSET;
	protected static int PIN_INCREMENT;
	protected CUnicableI(string name, byte cmd, int sendMax) : base(name, sendMax, 0)
	{
		m_flag = 256u;
		m_frame.send[0] = 224;
		m_frame.send[1] = 0;
		m_frame.send[2] = cmd;
	}
	static CUnicableI()
	{
		CUnicableI.PIN_INCREMENT = 2;
		CUnicableI.T_OFFSET = 350;
		CUnicableI.USERBAND = 8;
	}
}

/// <summary>
/// Command 146 with subcommand 14 and no parameter bytes.
/// </summary>
public class CUniFiberSetTestModeFrame : global::CUniFiberFrame
{
    public CUniFiberSetTestModeFrame()
		: base("[UF] SetTestMode", 146, 5, 1)
	{
		base.m_frame.send[2] = 14;
		updateCrc();
	}
}

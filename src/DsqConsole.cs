/// <summary>
/// The programmer's console log: the DiSEqC traffic and programmer messages go to the console that
/// is attached (Debug > Console), or nowhere.
/// </summary>
public class DsqConsole
{
	private static DsqConsole m_instance = new DsqConsole();
	private CConsole m_console;

	public static DsqConsole getInstance()
	{
		return m_instance;
	}

	public void set(CConsole console)
	{
		m_console = console;
	}

	public void writeLog(string msg)
	{
		CConsole console = m_console;
		if (console != null)
		{
			console.writeline(msg);
		}
	}
}

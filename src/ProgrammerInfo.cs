/// <summary>
/// Holds what is known about a programmer on one interface. The detection fields start as false,
/// zero or null until other code fills them in, and the interface is fixed at construction.
/// </summary>
public class ProgrammerInfo : object
{
	public ProgrammerInfo(IFACE i)
	{
		this.detected = false;
		this.count = (uint)0;
		this.usbInstance = (uint)0;
		this.firmware = 0;
		this.buildDate = null;
		this.devName = null;
		this.m_iface = i;
	}

	public IFACE iface
	{
		get
		{
			return m_iface;
		}
	}

	public bool detected;

	public uint count;

	public uint usbInstance;

	public ushort firmware;

	public string buildDate;

	public string devName;

	private IFACE m_iface;
}

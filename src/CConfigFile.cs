/// <summary>
/// Holds the configuration read from a file as serialized bytes; an unreadable file leaves the
/// object empty with a length of zero.
/// </summary>
class CConfigFile:CLocalFile
{
	private byte[] m_arr=null;
	public CConfigFile(string fileName):base(null)
	{
		bool done=false;
		try
		{
			int[] config=read(fileName);
			if(config==null)
			{
				done=true;
				return;
			}
			m_arr=CSerialize.serialize(config);
			done=true;
		}
		finally
		{
			// Disposes the base only when read or serialize threw, so a null result still yields a
			// usable empty object.
			if(!done)
				base.Dispose(true);
		}
	}
	/// <summary>
	/// The whole file as little-endian words, or null when it can't be read.
	/// </summary>
	private static int[] read(string fileName)
	{
		try
		{
			return CSerialize.serialize(System.IO.File.ReadAllBytes(fileName));
		}
		catch(System.Exception)
		{
			return null;
		}
	}
	public override int Length
	{
		get
		{
			int cb=(m_arr!=null?m_arr.Length:0);
			return cb;
		}
	}
	public override byte[] read()
	{
		byte[] arr=m_arr;
		return arr;
	}
}

/*
 * A record of CRC32, version, name and file, serialized as four tagged fields in that order.
 */
using System;

internal class Update
{
	public uint CRC32;
	public uint Version;
	public string Name;
	public string File;

	public byte[] serialize()
	{
		CSerializer data = new CSerializer();
		data.put(CRC32);
		data.put(Version);
		data.put(Name);
		data.put(File);
		return (byte[])data;
	}
}

/// <summary>
/// Helpers of the UniFiber frames.
/// </summary>
public static class UIFunctions
{
	/// <summary>
	/// 16-bit sum of the first len bytes; the frames store it high byte first after the data.
	/// </summary>
	public static ushort checksum(byte[] data, uint len)
	{
		ushort sum = 0;
		for (uint i = 0; i < len; i++)
			sum += data[i];
		return sum;
	}
}

/// <summary>
/// Converts between 32-bit integers and byte arrays, lowest byte first, and reverses the byte order
/// of ints. serialize(int[]) and serialize(byte[]) use the same layout, so ints encoded by one come
/// back unchanged from the other. The string overload keeps only the low byte of each character,
/// and the swap overloads fill new arrays and leave their input unchanged.
/// </summary>
public class CSerialize
{
    public static byte[] serialize(uint @in)
    {
		int i, j;
		byte[] out2 = new byte[4];

		j = 0;
		i = 0;
		do
		{
			out2[j] = (byte)(@in >> i);
			j++;
			i += 8;
		}
		while (i < 32);

		return out2;
	}

    public static byte[] serialize(string @string)
    {
        int i;
		byte[] array = new byte[@string.Length];
		i = 0;
		if (i < @string.Length)
		{
			do
			{
				char c = @string[i];
				array[i] = (byte)c;
				i++;
			}
			while (i < @string.Length);
		}
		return array;
    }

    /// <summary>
    /// Inverse of serialize(byte[]): each int becomes four little-endian bytes.
    /// </summary>
    public static byte[] serialize(int[] @in)
    {
		byte[] result = new byte[@in.Length << 2];
		for (int j = 0; j < @in.Length; j++)
		{
			byte[] word = serialize((uint)@in[j]);
			word.CopyTo(result, j << 2);
		}
		return result;
    }

    public static int[] serialize(byte[] @in)
    {
		int i, j;
		// Integer division by four: 7 input bytes give one int and the last three bytes are
		// ignored.
		int[] result = new int[@in.Length >> 2];
		j = 0;
		if (0 < result.Length)
		{
			i = 2;
			do
			{
				// Starting i at 2 makes in[i-2] the lowest byte, so bytes 44 33 22 11 give
				// 0x11223344.
				result[j] = (((@in[i + 1] << 8 | @in[i]) << 8 | @in[i - 1]) << 8 | @in[i - 2]);
				j++;
				i += 4;
			}
			while (j < result.Length);
		}
		return result;
	}

    public static int swap(int @in)
    {
		byte b;
		byte b2;
		byte b3;
		byte b4;
		b4 = (byte)@in;
		b3 = (byte)(@in >> 8);
		b2 = (byte)(@in >> 16);
		b = (byte)(@in >> 24);
		// For example, 0x11223344 becomes 0x44332211.
		return (((b4 << 8 | b3) << 8 | b2) << 8 | b);
	}

    unsafe public static int[] swap(int* @in, int length)
    {
		int i;
		int k;
		int[] array = new int[length];
		i = 0;
		if (i < length)
		{
			do
			{
				k = @in[i];
				array[i] = ((((((byte)k) << 8) | ((byte)(k >> 8))) << 8) | ((byte)(k >> 16))) << 8 | ((byte)(k >> 24));
				i++;
			}
			while (i < length);
		}
		return array;
	}

    public static int[] swap(int[] @in)
    {
		int i;
		int k;
		int[] array = new int[@in.Length];
		i = 0;
		if (i < @in.Length)
		{
			do
			{
				k = @in[i];
				array[i] = ((((((byte)k) << 8) | ((byte)(k >> 8))) << 8) | ((byte)(k >> 16))) << 8 | ((byte)(k >> 24));
				i++;
			}
			while (i < @in.Length);
		}
		return array;
    }
}

/// <summary>
/// Builds a byte stream of tagged fields: each put writes a type byte (0 unsigned int, 1 string), a
/// length byte and the serialized value; append adds raw bytes, and the implicit cast yields the
/// buffer.
/// </summary>
public class CSerializer
{
	private ByteBuffer mData;
	private static byte FIELD_UNSIGNED_INT = 0;
	private static byte FIELD_STRING = 1;

	public CSerializer()
	{
		mData = new ByteBuffer(0);
	}

	public static implicit operator byte[](CSerializer data)
	{
		return (byte[])data.mData;
	}

	public void put(string data)
	{
		mData.PushBack((byte)FIELD_STRING);	// type
		mData.PushBack((byte)data.Length);	// input length
		mData.PushBack(CSerialize.serialize(data));
	}

	public void put(uint data)
	{
		mData.PushBack((byte)FIELD_UNSIGNED_INT);
		mData.PushBack((byte)4);	// input length
		mData.PushBack(CSerialize.serialize(data));
	}

	public void append(byte[] data)
	{
		mData.PushBack(data);
	}
}

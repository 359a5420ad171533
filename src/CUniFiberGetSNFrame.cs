/*
 * Reads the serial number as raw bytes with command 151, subcommand 1 and byte 1 left at zero, and
 * shows the bytes as hex.
 */
using System.ComponentModel;

public class CUniFiberGetSNFrame : global::CUniFiberFrame
{
    protected byte[] m_data;

    public CUniFiberGetSNFrame()
        : base("[UF] GetSN", 151, 5, 16)
    {
        m_frame.send[2] = 1;
        updateCrc();
    }

	[DisplayName("SN")]
    [Description("Value in HEX")]
    [Category("Response")]
    public string Hex
    {
        get
        {
			byte[] array = m_data;
			if (array != null)
			{
				return CStringConverter.ToHex(array, array.Length);
			}
			return "";
        }
    }

    protected override int check_answer(byte[] answer)
    {
        if (checkCrc(answer))
        {
			// Only the checksum is checked, so any reply of five bytes or more is accepted: 16
			// bytes yield 11 SN bytes, and 5 bytes yield none.
			int length = answer.Length - 5;
			byte[] array = new byte[length];
			int i = 0;
			if (i < length)
			{
				do
				{
					array[i] = answer[i + 3];
					i++;
				}
				while (i < length);
			}
			m_data = array;
            return 0;
        }

        return -1;
    }
}

/*
 * Sends command 149, subcommand 33, with a serial number in bytes 3 to 13 of a 16-byte frame; the
 * getter copies those 11 bytes out.
 */
using System.ComponentModel;

public class CUniFiberSetSNFrame : global::CUniFiberFrame
{
    protected byte[] m_data;

    public CUniFiberSetSNFrame()
        : base("[UF] SetSN", 149, 16, 1)
    {
        m_frame.send[2] = 33;
        m_frame.send[3] = 42;
        m_frame.send[4] = 50;
        m_frame.send[5] = 49;
        updateCrc();
    }

    [Category("Properties")]
    [DisplayName("SN")]
    public byte[] Data
    {
        get
        {
			int length = m_frame.send.Length - 5;
			byte[] array = new byte[length];
			int i = 0;
			if (i < length)
			{
				do
				{
					array[i] = m_frame.send[i + 3];
					i++;
				}
				while (i < length);
			}
			return array;
        }
        set
        {
			// Writes the value from byte 3 onward; a value shorter than 11 bytes leaves the
			// remaining earlier bytes in place.
			int i = 0;
			if (i < value.Length)
			{
				do
				{
					base.m_frame.send[i + 3] = value[i];
					i++;
				}
				while (i < value.Length);
			}
			updateCrc();
        }
    }
}

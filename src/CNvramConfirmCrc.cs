/*
 * Builds the confirm-with-CRC frame (sub-command 0x21 to the UC address), with a one-byte CRC in
 * send[2] and a 16-bit big-endian length in send[3..4]. fromArray builds an instance with both set
 * to zero and lets probe decide whether the bytes match. check_answer follows the same rule as the
 * plain confirm frame, and the write timeout is 3.2 s.
 */
using System.ComponentModel;

class CNvramConfirmCrc : CNvramFilter
{
    public static new CNvramConfirmCrc fromArray(byte[] data)
    {
        CNvramConfirmCrc pThis = new CNvramConfirmCrc(0, 0);
        return (pThis.probe(data, 2, 0)) ? pThis : null;
    }

    public static int LENGTH_MAX;
    public static int LENGTH_MIN;

    /// <summary>
    /// The crc argument is written into byte 2 and the length into bytes 3-4 of the frame.
    /// </summary>
    public CNvramConfirmCrc(byte crc, ushort length) :
        base("Confirm-CRC", ADDRESS.UC, 0x21,
            5, 2)
    {
        m_flag |= 0x08;
        m_frame.term = true;
        m_frame.timeout100ms = 0x20; // write timeout 32 * 100 ms
        CRC = crc;
        Length = length;
    }

    [Category("Properties")]
    public byte CRC
    {
        get
        {
            return m_frame.send[2];
        }
        set
        {
            m_frame.send[2] = value;
        }
    }
    [Category("Properties")]
    public ushort Length
    {
        get
        {
            byte[] buffer = m_frame.send;
            // Bytes 0x04 0x00 read as 1024.
            return (ushort)((buffer[3] << 8) | buffer[4]);
        }
        set
        {
            if (value > 0xFFFF)
                value = 0xFFFF;
            m_frame.send[3] = (byte)((uint)value >> 8);
            m_frame.send[4] = (byte)(value);
        }
    }

    static CNvramConfirmCrc()
    {
        LENGTH_MAX =  0xFFFF;
        LENGTH_MIN =  0x00;
    }//-- cctor

    protected override int check_answer(byte[] answer)
    {
        // Flag bit 0x100 skips every check and reports success.
        if ((m_flag & 0x100) != 0)
            return 0; // Ignore error !!
        int status = base.check_answer(answer);
        if (status == 0)
            status = (answer[1] == 1) ? status : -5; // confirm status
        return status;
    } //-- check_answer
}

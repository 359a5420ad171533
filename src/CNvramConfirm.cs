/*
 * Builds the NVRAM confirm frame (sub-command 0x20 to the UC address), which carries a 24-bit
 * length in send[2..4] and waits up to 3.2 s for the answer. The protected constructor lets
 * subclasses reuse the same layout and answer check under another name and sub-command, starting
 * from length 0. check_answer accepts a reply only when the base checks pass and byte 1 equals 1.
 */
using System;
using System.ComponentModel;

class CNvramConfirm : CNvramFilter
{

    public static int LENGTH_MAX;
    public static int LENGTH_MIN;
    static CNvramConfirm()
    {
        LENGTH_MAX = 0xFFFFFF;
        LENGTH_MIN = 0x00;
    }//-- cctor

    public CNvramConfirm(int length)
        : base("Confirm", ADDRESS.UC, 0x20,
            5, 2)
    {
        Support[OS.SERVICE] = 9;
        Support[OS.FACTORY_DIAG] = 0xA0000;
        Support[OS.NVRAM_WRITE] = 1;
        m_flag |= 0x08;
        m_frame.term = true;
        m_frame.timeout100ms = 0x20; // write timeout 32 * 100 ms
        Length = length;
        GC.KeepAlive(this);
    }

    protected CNvramConfirm(string name, byte sub) :
        base(name, ADDRESS.UC, sub, 5, 2)
    {

        m_flag |= 0x08;
        m_frame.term = true;
        m_frame.timeout100ms = 0x20; // write timeout 32 * 100 ms
        Length = 0;
    }

    new public static CNvramConfirm fromArray(byte[] data)
    {
        CNvramConfirm pThis = new CNvramConfirm(0);
        return (pThis.probe(data, 2, 0)) ? pThis : null;
    }//--------------------------------------------------------------------

    [Category("Properties")]
    public int Length
    {
        get
        {
            byte[] buffer = m_frame.send;
            // Big-endian 24 bits, so bytes 0x01 0x02 0x03 read as 66051.
            return ((buffer[2] << 8 | buffer[3]) << 8 | buffer[4]);
        }
        set
        {
            // Clamped to 0..0xFFFFFF so the value fits the three bytes; for example, -5 becomes 0.
            if (value < LENGTH_MIN)
                value = LENGTH_MIN;
            else if (value > LENGTH_MAX)
                value = LENGTH_MAX;
            m_frame.send[2] = (byte)(value >> 16);
            m_frame.send[3] = (byte)(value >> 8);
            m_frame.send[4] = (byte)(value);
        }
    }//--------------------------------------------------------------------

    protected override int check_answer(byte[] answer)
    {
        // With flag bit 0x100 set, any answer, even null, is accepted without inspection.
        if ((m_flag & 0x100) != 0)
            return 0; // Ignore error !!
        int status = base.check_answer(answer);
        if (status == 0)
            status = (answer[1] == 1) ? status : -5; // confirm status
        return status;
    } //-- check_answer

}

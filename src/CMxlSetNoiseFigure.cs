/*
 * Builds the command 0x92 frame that puts the device in noise figure test mode. Frequency occupies
 * send[2..3] big-endian, and Port occupies the low three bits of send[4]. Mode is encoded by the
 * frame length: a 7-byte frame carries a mode byte at send[5], and any other length means Signal.
 * Setters that write send directly must refresh the CRC afterwards. The reply is checked only as
 * an acknowledgement.
 */
using System;
using System.Linq;
using System.ComponentModel;

public class CMxlSetNoiseFigure : CCrcFrame
{

    public enum enMode : byte
    {
        Signal = 0,
        DAC_CFG_GAIN = 1,
        DAC_0DB_GAIN = 2,
    }

    public CMxlSetNoiseFigure()
        : base("Set Noise Figure Test Mode", 0x92, 3, 0x01)
    {
        Support[OS.PRODUCTION] = 0x02010119;
        m_flag = 0x40000; // check PumpControl answers

        m_shortName = "Set NFT Mode";

        // Both setters write into the frame, so the frame starts with frequency 0 and port 0.
        Frequency   = 0x0;
        Port        = 0x0;
        GC.KeepAlive(this);
    }

    public static new CMxlSetNoiseFigure fromArray(byte[] data)
    {
        CMxlSetNoiseFigure pThis = new CMxlSetNoiseFigure();

        // Set the mode to avoid the property browser to initialize this variable with 0
        if (data.Length == 7)
            pThis.Mode = enMode.DAC_0DB_GAIN;


        return (pThis.probe(data, 2, 2)) ? pThis : null;
    }



    #region Properties

    [Description("Value stored on 16 bits")]
    [MyCategory("Properties", "MHz")]
    public int Frequency
    {
        get
        {
            byte[] data = m_frame.send;
            return ((data[2] << 8) | (data[3]));
        }
        set
        {
            byte[] len;

            // Only the upper bound is clamped, so 70000 becomes 65535 and is written as 0xFF 0xFF.
            // As another example, 1550 is written as 0x06 0x0E.
            value = Math.Min(value, 0xFFFF);
            len = new byte[2];
            len[0] = (byte)(value >> 8);
            len[1] = (byte)(value);
            setDataBuffer(len);
        }
    }

    /// <summary>
    /// Value stored on 3 bits
    /// </summary>
    [Description("Value stored on 3 bits")]
    [Category("Properties")]
    public byte Port
    {
        get
        {
            return (byte)(m_frame.send[4] & 0x07);
        }
        set
        {
            // Only three bits are kept, so 9 is stored as 1. The CRC is recomputed because this
            // writes into send directly.
            m_frame.send[4] = ((byte)(value & 0x07));
            this.updateCrc();
        }
    }

    /// <summary>
    /// Signal or DAC image
    /// </summary>
    [Description("Signal or DAC image")]
    [Category("Options")]
    public enMode Mode
    {
        get
        {
            byte[] send = m_frame.send;
            // Any frame length other than 7, or a mode byte other than 1 or 2, reads as Signal.
            if(send.Length == 7)
            {
                byte size = send[5];
                if (size == (byte)enMode.DAC_CFG_GAIN)
                    return enMode.DAC_CFG_GAIN;
                else if(size == (byte)enMode.DAC_0DB_GAIN)
                    return enMode.DAC_0DB_GAIN;
            }
            return enMode.Signal;
        }
        set
        {
            if (value == enMode.Signal)
            {
                // Signal drops the mode byte by shrinking the data back to three bytes.
                if(m_frame.send.Length == 7)
                    this.setDataLength(3);
            }
            else
            {
                // Other modes grow the data to four bytes so send[5] exists before it is written.
                if (m_frame.send.Length < 7)
                    this.setDataLength(4);
                
                if (value == enMode.DAC_CFG_GAIN)
                    this.m_frame.send[5] = 1;
                else if (value == enMode.DAC_0DB_GAIN)
                    this.m_frame.send[5] = 2;
            }
            // Needed after the direct writes above so the CRC matches the new bytes.
            this.updateCrc();
        }
    }

    #endregion

    protected override int check_answer(byte[] answer)
    {
        return check_ack(answer); // returns 0 or -1
    }
}

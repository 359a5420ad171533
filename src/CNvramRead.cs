using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

/// <summary>
/// Reads up to 31 bytes back from the device. The answer must start with 0x74.
/// </summary>
class CNvramRead : CNvramFilter
{

    protected byte[] m_data;   // buffer for data answer (from SCM)


    public CNvramRead()
        : base("Read", ADDRESS.UC, 0x11, 3, 32)
    {
        Support[OS.SERVICE] = 7;
        Support[OS.FACTORY_DIAG] = 0xA0000;
        Support[OS.NVRAM_WRITE] = 1;
        m_flag |= 0x02;
        // The requested count starts from the receive size, which the setter clamps.
        Count = m_frame.receive;
        m_frame.retry = false;   // no retry
        m_frame.timeout100ms = 2; // timeout 2 * 100 ms
        GC.KeepAlive(this);
    }

    new public static CNvramRead fromArray(byte[] data)
    {
        if (data != null)
        {
            if (3 == data.Length)
            {
                CNvramRead pThis = new CNvramRead();
                return (pThis.probe(data, 2, 1)) ? pThis : null;
            }
        }
        return null;
    }

    [Category("Properties")]
    public int Count
    {
        get { return (m_frame.send[2]); }
        set
        {
            // The request is sent as len and the device returns len+1 bytes, so len is capped at
            // 31 to keep the answer at 32.
            int len = (value + 1 > 32) ? (32 - 1) : value; // send len+1
            m_frame.send[2] = (byte)(len);
        }
    }//--------------------------------------------------------------------

    [Browsable(false)]
    public byte[] Data
    {
        get { return m_data; }
    }//--------------------------------------------------------------------

    //---------------------------------------------
    // Function :Hex
    // Access :public
    // Result:    
    //   string
    //
    // Description: Return string of data in hexa
    //---------------------------------------------
    [Category("Response")]
    [DisplayName("Data")]
    public string Hex
    {
        get
        {
            byte[] buffer = m_data;
            return (buffer == null)
               ? ""
               : CStringConverter.ToHex(buffer, buffer.Length);
        }
    }

    //---------------------------------------------
    // Function :getReadData
    // Access :public
    // Description: Copy the content of the Data Buffer in the general data buffer
    //---------------------------------------------
    public override bool getReadData(List<byte> data)
    {
        byte[] bytes = m_data;
        if (bytes != null)
        {
            data.AddRange(bytes);
            return true;
        }
        return false;
    }



    //---------------------------------------------
    // Function : ResponseString
    // Access :public
    // Result:   
    //   string
    //
    // Description: Return the data copied from device
    //---------------------------------------------
    public override string ResponseString()
    {
        byte[] bytes = m_data;
        if (bytes == null)
            return "Error - no data received";
        int Size = bytes.Length;
        return String.Format("Received {0} bytes.", Size);
    }//-----------------------------------------------------------

    protected override int check_answer(byte[] answer)
    {
        m_data = null;
        if (answer == null)
        {
            return -1;
        }
        int length = answer.Length;
        if (length == 0)
            return -1; // too short
        // Any first byte other than 0x74 counts as a failed read, and Data stays null.
        if (0x74 != answer[0])
            return -1; // fail answer

        // PumpControl answer => data received
        m_data = ByteBuffer.Sub(answer, 1, length - 1);
        return 0;
    }

}

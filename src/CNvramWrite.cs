using System.Collections.Generic;

// CNvram frame to transmit data to FLASH

partial class CNvramWrite : CNvramFilter
{

    /// <summary>
    /// [7F, 10, chunk]: the chunk is at most max bytes of data from offset; Length reports how
    /// many were taken.
    /// </summary>
    public CNvramWrite(byte[] data, int offset, int max)
        : base("Write", ADDRESS.UC, 0x10, 2 + System.Math.Min(max, data.Length - offset), 0)
    {
        m_flag |= 0x04;
        for (int i = 2; i < m_frame.send.Length; ++i)
            m_frame.send[i] = data[offset + i - 2];
    }

    public static new CNvramWrite fromArray(byte[] data)
    {
        // There is no null check here: a null array throws before probe runs.
        CNvramWrite pThis = new CNvramWrite(data, 2, data.Length);
        return (pThis.probe(data, 2, 1)) ? pThis : null;
    } //-- fromArray

    public int Length
    {
        // The payload length excludes the 2 header bytes at the start of the send buffer.
        get { return m_frame.send.Length - 2; }
    }//--------------------------------------------------------------------

    public byte[] Data
    {
        get
        {
            int ii;
            byte[] buffer = m_frame.send;
            byte[] data = new byte[buffer.Length - 2];
            for (ii = 0; ii < (buffer.Length - 2); ++ii)
            {
                // The new array starts zeroed, so += here just copies the byte.
                data[ii] += buffer[ii + 2];
            }
            return data;
        }
    }//--------------------------------------------------------------------

    //---------------------------------------------
    // Function :getWriteData
    // Access :public
    // Description: Copy the frame data in the general data buffer
    //---------------------------------------------
    public override bool getWriteData(List<byte> data)
    {
        byte[] bytes = Data;
        data.AddRange(bytes);

        return true;
    }

}

using System.Collections.Generic;

// CNvram frame to transmit data to FLASH

partial class CNvramWrite : CNvramFilter
{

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

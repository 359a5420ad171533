/*
 * Represents a raw NVRAM burst sent to ADDRESS.ALL, whose send buffer is handed over whole as the
 * payload. fromArray accepts only 16- or 32-byte arrays. getWriteData appends the entire frame to
 * the caller's list, header bytes included.
 */
using System.Collections.Generic;

class CNvramWriteBurst : CNvramFilter
{

    public static new CNvramWriteBurst fromArray(byte[] data)
    {
        if (data != null)
        {
            CNvramWriteBurst pThis = new CNvramWriteBurst();
            int length = data.Length;
            // Any other length yields null without probing, as does a null array.
            if (length == 32 || length == 16)
            {
                return (pThis.probe(data, 0, 8)) ? pThis : null;
            }
        }
        return null;
    } //-- fromArray

    public byte[] Data
    {
        get { return  m_frame.send; }
        
    }
    //--------------------------------------------------------------------

    //---------------------------------------------
    // Function :getWriteData
    // Access :public
    // Description: Copy the frame in the general data buffer
    //---------------------------------------------
    public override bool getWriteData(List<byte> data)
    {
        data.AddRange(m_frame.send);
        return true;
    }


    protected CNvramWriteBurst() :
        base("Write Burst", ADDRESS.ALL, 0x00, 32, 0x00)
    {
        
    }
}

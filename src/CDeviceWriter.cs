/*
 * Builds chains of NVRAM write frames for a CRequest: an enter frame, one CNvramWrite per block of
 * the source buffer, and a closing CNvramConfirm carrying a byte count. Frames are linked through
 * each CFilter's Next, so the first frame heads the chain.
 */
using System;
using System.Runtime.InteropServices;

using BOOL = System.Boolean;
using INT = System.Int32;

public class CDeviceWriter
{
    /// <summary>
    /// RLE falls back to the plain enter frame and the raw data when CRle.encode returns null; any
    /// other compression value leaves pWriteFrame null, and the method returns null. Writes are
    /// built with a 16-byte block size and the loop runs until offset equals the buffer length.
    /// </summary>
    public static CRequest Config(COMPRESSION compression, byte[] db)
    {
        INT offset = 0;
        byte [] nvBuffer = null;

        CFilter pWriteFrame = null;
        if (compression == COMPRESSION.COMPRESSION_NONE)
        {
            pWriteFrame = new CNvramEnterPersoWo(0);
            nvBuffer = db;
        }
        else
        if(compression == COMPRESSION.COMPRESSION_RLE)
        {
            nvBuffer = CRle.encode(db);
            if(null == nvBuffer)
            {
                nvBuffer = db;
                pWriteFrame = new CNvramEnterPersoWo(0);
            }
            else
            {
                pWriteFrame = new CNvramEnterPersoWoRle(0);
            }
        }

        if(null != pWriteFrame && null != nvBuffer)
        {
            CRequest pWriteRequest = new CRequest(pWriteFrame);

            if(0 != nvBuffer.Length)
            {
                CNvramWrite pNvramWrite;
                do
                {
                    pNvramWrite = new CNvramWrite(nvBuffer, offset, 16);
                    pWriteFrame.Next = pNvramWrite;

                    offset += pNvramWrite.Length;

                    pWriteFrame = pNvramWrite;
                } while (offset != nvBuffer.Length);

            }
            // For RLE this is the encoded length, not db's; with an empty buffer the enter frame
            // is followed directly by the confirm.
            pWriteFrame.Next = new CNvramConfirm(nvBuffer.Length);

            return pWriteRequest;
        }

        return null;
    }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool WriteDeviceMemoryLZ(CFilter writeFrame, byte[] data)
        {
            INT offset = 0;

            CFilter pWriteFrame = writeFrame;
            if (null != data)
            {
                INT size = data.Length;
                if(0 != size)
                {
                    CNvramEnter pEnter;
                    if(null != (pEnter = writeFrame as CNvramEnter))
                    {
                        pEnter.getMode();
                    }

                    const INT sizeBlock = 32;
                    CNvramWrite pMemWrite;
                    do
                    {
                        pMemWrite = new CNvramWrite(data, offset, sizeBlock);
                        pWriteFrame.Next = pMemWrite;
                        offset += pMemWrite.Length;

                        pWriteFrame = pMemWrite;
                    } while (offset != 4096 && offset < size);

                    pWriteFrame.Next = new CNvramConfirm(offset);
                    return true;
                }
            }

            return false;
        }
}

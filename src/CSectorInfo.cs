using System;
using System.Collections.Generic;

#region CSectorInfo Class
class CSectorInfo
{
    /// <summary>
    /// Offset starting at OS memory layout.
    /// </summary>
    public int offset;  //Offset starting at OS memory layout
    /// <summary>
    /// Adress[23:12] of sector.
    /// </summary>
    public uint index; //Adress[23:12] of sector
    public uint crc; //CRC of whole sector
    public uint framesCount; //Count of data frames in sector
    public uint framesDataSize; //Size of data inside the frames with all frame commands
    public uint confirmDataSize; // Size of NVRAM CONFIRM command
    public uint uncomprDataSize; //Size of decompress data
    public List<byte> secData;//Sector Data Stored

    #region Write Section
    /****************************************
     * Writes the data frame fill into sector
     * inputs::::wr-> Frames commands list
     * output:: true or false success 
     * **************************************/
    public bool checkWrFramesData(CFilter wr)
    { 
        // framesCount is not reset here, so a second call adds to the earlier count.
        secData = new List<byte>();
        CFilter iter;
        // Frames are read from wr.Next onward until one supplies no write data; that frame must be
        // the confirm.
        for (iter = wr.Next; iter != null && iter.getWriteData(secData) == true; iter = iter.Next)
        {
            this.framesCount++;
        }
        this.framesDataSize = (uint)secData.Count;
        
        if (null != iter)
        {
            // Success needs the chain to stop on a confirm; running out of frames returns false.
            if (iter is CNvramConfirm)
            {
                CNvramConfirm temp = (CNvramConfirm)iter;
                this.confirmDataSize = (uint)temp.Length;
                return true;
            }
            else if (iter is CNvramConfirmCrc)
            {
                CNvramConfirmCrc temp = (CNvramConfirmCrc)iter;
                this.confirmDataSize = temp.Length;
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Read Section
    /*****************************************
     * Read NVRAM data stores in SecData
     * Input:::  Read filter name
     * Output::  Return success or failure
     * ***************************************/
    public bool checkReadFramesData(CFilter rd)
    {
        secData = new System.Collections.Generic.List<byte>();
        bool DECMPRSN = false;
        
        if (rd is CNvramFilter)
        {
            DECMPRSN =( (CNvramFilter)rd ).compression();
        }
        CFilter iter = rd.Next;
        if (iter != null)
        {
            // Reading stops at the first frame without read data or at the end of the chain.
            while (iter.getReadData(secData) == true)
            {
                this.framesCount++; 
                iter = iter.Next;
                if (iter == null) break;
            }
        }
        int BSrdCnt = (int)(this.framesDataSize = (uint)secData.Count);
        // An empty read reports failure even when frames were visited.
        if (BSrdCnt != 0)
        {
            if( DECMPRSN )
            {
                // The output buffer is one 4096-byte sector, so uncomprDataSize records the buffer
                // length, not the decompressed byte count.
                byte[] udata = new byte[4096];
                if (CModule.UCMD_LZ_decompress(this.secData.ToArray(), udata))
                {
                    this.uncomprDataSize = (uint)udata.Length;
                }
            }    
            GC.KeepAlive(this);
            return true;
        }   
        GC.KeepAlive( this);
        return false;
    }
    #endregion

    public void calcCRC(byte[] data,OS sys)
    {
        // UCODE and POWERLINUX use a 16-bit CRC seeded with -1 and IOS a 32-bit one; for any other
        // OS crc is left as it was.
        switch(sys)
        {           
            case OS.UCODE:
            case OS.POWERLINUX:           
                crc = CModule.bcm_crc16(-1, data);
                break;
            case OS.IOS:
                crc = CModule.ent_crc32(data);
                break;
        }
        Console.WriteLine("[CSectorInfo] 0x{0:X2} crc: 0x{1:X4}", index, crc);
        GC.KeepAlive(this);
    }
}
#endregion

#region CSectorInfoList Class
class CSectorInfoList
{
    //OS Type for Num of Sectors
    private OS m_sys;
    public readonly List<CSectorInfo> sectors;
    private static int SECTOR_SIZE = 4096;
    
    public CSectorInfoList(OS sys)
    {
        m_sys = sys;
        sectors = new List<CSectorInfo>();       
    }

}
#endregion

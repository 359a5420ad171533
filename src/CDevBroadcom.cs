/*
 * Device model for one chip family. The constructor sets output frequency and bandwidth limits,
 * feature flags, the DAC, AGC and power-threshold objects, and 32 channels. The overrides then
 * derive the shown name, the picture item, LZ support and the read size from Item, the serial
 * frame's year and the runtime firmware.
 */
using System;
using System.Windows.Forms;

public class CDevBroadcom : CDevice
{
    public CDevBroadcom(CDevice.TYPE type, int item, UInt32 fw, UInt32 cfg) : base(CDevice.OS.BROADCOM, type, item, fw, cfg)
    {
        m_bwMin = 1;  /* MHz */
        m_bwMax = 64; /* MHz */
        m_outFreqMin = 300;  /* MHz */
        m_outFreqMax = 2347; /* MHz */

        SupportChain = true;
        SupportWideBand = false;
        SupportRemap = true;
        SupportDlnb = true;

        DacAttenuation = new BCMDacAttenuation();
        m_agcCorrection = new BCMAgcCorrection();
        PowerThreshold = new BCMPowerThreshold();

        createChannels(32);
    }
    unsafe override public string ToString()
    {
        if (Item == 6093 && RuntimeFw >= 0x27080000) /* InvEr 6161 */
            return "6161";

        // A null SNFrame counts as year 22 or later here, whereas GetPictureItem requires a
        // present SNFrame and otherwise keeps Item.
        if (Item == 5772 &&  ((SNFrame == null) || SNFrame.getYear() >= 22))
            return "6218";

        if (Item == 5997 &&  ((SNFrame == null) || SNFrame.getYear() >= 22))
            return "6217";

        return base.ToString();
    }
    override public int GetPictureItem()
    {
        if (Item == 5772 &&  ((SNFrame != null) && SNFrame.getYear() >= 22))
            return 6217;
        if (Item == 5997 && ((SNFrame != null) && SNFrame.getYear() >= 22))
            return 6217;

        return Item;
    }
    override unsafe public bool supportLZ()
    {
        // Firmware 26.0 is the threshold shared with readSize: below it there is no LZ and the
        // read size is 15, from it LZ is on and the size is 31.
        return RuntimeFw >= BCMSTBSatTuner.CFirmware.fw(26, 0);
    }
    override unsafe public UInt32 readSize()
    {
        return RuntimeFw < BCMSTBSatTuner.CFirmware.fw(26, 0) ? 15 : (UInt32)31 ;
    }
}

/*
 * Device model for another chip family, with 800 to 2347 MHz outputs, at most 80 MHz bandwidth and
 * 32 channels. LZ is supported from runtime firmware 9.
 */
using System;

public class CDevMxlLornerex : CDevice
{
    public CDevMxlLornerex(CDevice.TYPE type, int item, UInt32 fw, UInt32 cfg) : base(CDevice.OS.MXLLORNEREX, type, item, fw, cfg)
    {
        m_bwMin = 1;  /* MHz */
        m_bwMax = 80; /* MHz */
        m_outFreqMin = 800;  /* MHz */
        m_outFreqMax = 2347; /* MHz */

        // For item 5227 only plain dynamic and fixed modes are offered; the independent and shared
        // variants are switched off.
        if (item == 5227)
        {
            /* 5227 Missing Static mode */
            SupportModeDyn = true;
            SupportModeFix = true;
            SupportModeDynInde = false;
            SupportModeDynShared = false;
            SupportModeFixInde = false;
            SupportModeFixShared = false; 
        }

        SupportChain = true;
        SupportWideBand = false;
        SupportRemap = true;
        SupportDlnb = true;

        m_agcCorrection = new MxlAgcCorrection();
        DacAttenuation = new MXLDacAttenuation();

        createChannels(32);
    }
    unsafe public override bool supportLZ()
    {
        return RuntimeFw >= 9;
    }
}

/*
 * Device model for another chip family, with one ENTDacAttenuation object serving as both DAC
 * attenuation and AGC correction. Setting the runtime config byte-swaps certain values on firmware
 * 11 to 13. Loading the database for item 5151 marks one mixed fixed setup as legacy so it must be
 * reselected. Building a request on old firmware temporarily forces static-only masks. checkConfig
 * adds spacing and bandwidth-count checks per channel.
 */
using System;

public class CDevEntropic : CDevice
{
    public CDevEntropic(CDevice.TYPE type, int item, UInt32 fw, UInt32 cfg) : base(CDevice.OS.ENTROPIC, type, item, fw, cfg)
    {
        m_bwMin = 1;  /* MHz */
        m_bwMax = 127; /* MHz */
        m_outFreqMin = 950;  /* MHz */
        m_outFreqMax = 2150; /* MHz */

        SupportChain = true;
        SupportWideBand = false;
        SupportRemap = true;
        SupportDlnb = true;

        ENTDacAttenuation dac = new ENTDacAttenuation();
        DacAttenuation = dac;
        m_agcCorrection = dac;

        createChannels(32);
    }
    public override UInt32 RuntimeCfg
    {
        get
        {
            return base.RuntimeCfg;
        }
        // The value goes through CSerialize.swap only for firmware 11 to 13 with a low byte of 20
        // and a top byte other than 0x14; every other value is stored unchanged.
        set
        {
            // fix a special bug in old devices <= FW 13
            if (RuntimeFw <= 13 && RuntimeFw > 10 && (value & 0xff) == 20 && ((value & 0xff000000) != 0x14000000))
                base.RuntimeCfg = (UInt32)CSerialize.swap((int)value);
            else
                base.RuntimeCfg = value;
        }
    }
    public override CDevice.IDatabase RuntimeDB
    {
        set
        {
            // The masks are captured before base.RuntimeDB, which can change them, so the earlier
            // values can be put back if the loaded setup is rejected.
            int mask = DiseqcMask;
            int outMask = OutputMask;
            base.RuntimeDB = value;
            if (Item == 5151)
            {
                /* 5151 6.2 */
                CDevConfig cfg = Config;
                // This is the same non-legacy FIXED combination with both masks at 0x02 that ToDsq
                // substitutes on old firmware.
                if ((cfg.Mode == CDevChannel.MODE.FIXED) && (!cfg.Legacy) && (DiseqcMask == 0x02) && (OutputMask == 0x02))
                {
                    /* mixed configuration is not correct, force the user to reselect */
                    Config.Legacy = true;
                    DiseqcMask = mask;
                    OutputMask = outMask;
                }
            }
        }
    }  
    public override CRequest ToDsq(string friendlyName)
    {
        bool backLegacy = Config.Legacy ;
        int backMask = DiseqcMask;
        int backOutMask = OutputMask;

        /* 5151, 6.2 with static outputs */
        if (Item == 5151 && Config.Mode == CDevChannel.MODE.FIXED && RuntimeFw < 10)
        {
            Module1.showWarning("The setup option \"Static + Legacy\" is not supported by the current firmware of your device.\nOnly the Static output will work.\nPlease contact Lornerex support for the latest firmware of your device.");
            Config.Legacy = false;
            DiseqcMask = 0x02;
            OutputMask = 0x02;
        }

        // The saved Legacy flag and masks are restored right after the request is built, so the
        // substitution never stays in the device's configuration.
        CRequest ret = base.ToDsq(friendlyName);
        Config.Legacy = backLegacy;
        DiseqcMask = backMask;
        OutputMask = backOutMask;
        GC.KeepAlive(this);
        return ret;
    }
    public override UInt32 readSize()
    {
        return RuntimeFw < 20 ? 15 : (UInt32)31 ;
    }
    unsafe public override bool supportLZ()
    {
        return RuntimeFw >= 21;
    }

    protected override void checkConfig(DB_DEV_Config[] cfg, int index)
    {
        base.checkConfig(cfg, index);
        if (null == cfg[index].Errors)
        {
            // Channels sharing a group that lie strictly closer than 34 MHz count as overlapping.
            // For example, 1210 and 1240 (30 apart) warn about the earlier channel, while 1210 and
            // 1244 (34 apart) pass.
            const int MinDistance = -34;
            const int MaxDistance = 34;


            /* bandwidth analysis */
            int[] bwlist = new int[4];
            int bw_cnt = 0;
            // Only earlier entries are compared. While scanning them, bwlist collects up to four
            // distinct bandwidths, with 0 marking a free slot.
            for (int i=0; i<index; ++i)
            {
                for (int j = 0; j < bwlist.Length; ++j)
                {
                    if (bwlist[j] == cfg[i].Bandwidth || bwlist[j] == 0)
                    { /* bw found or empty space found */
                        bwlist[j] = cfg[i].Bandwidth;
                        break;
                    }
                }
                DB_DEV_Config old = cfg[i];
                // Group acts as a bit mask, so any shared bit puts both channels on the same
                // group.
                if ((cfg[index].Group & old.Group) != 0)
                {
                    decimal dist = cfg[index].Frequency - old.Frequency;
                    if (dist > MinDistance && dist < MaxDistance)
                    {
                        string msg = " (keep at least 34MHz between 2 User Band Frequencies)";
                        cfg[index].Warnings = "Overlap with Channel " + (i + 1).ToString() + msg;
                        // An overlap returns before the bandwidth check, so a channel carries at
                        // most one of the two messages.
                        return;
                    }
                }
            }
            // The current bandwidth passes if it is already listed or a slot is still free. With
            // four different earlier bandwidths, a fifth sets Errors.
            for (int i = 0; i < bwlist.Length; ++i)
            {
                if (bwlist[i] == cfg[index].Bandwidth || bwlist[i] == 0)
                    return; /* ok bw found or empty space found */
            }
            cfg[index].Errors = "Too many bandwidths in the configuration\n(maximum 4 different bandwidths allowed)";
        }
    }
}

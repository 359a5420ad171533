/*
 * Script commands for the programmer board: set voltage, the 22 kHz tone or the LNB loop; read
 * firmware, status, voltages, timings or power; reset; or write five timing values. parse matches
 * tokens against two lookup tables and records the chosen action in m_cfg, m_get or m_reset, or
 * keeps the parameters for the timings write. run checks those fields in that order and performs
 * the first one that is set. Firmware and power reads also store a number in $pic.
 */
using System;

public class CNodePic : CNode {

    /// <summary>
    /// Pairs a keyword and its value with the configuration command they select.
    /// </summary>
    private class CfgArgument {
        public CfgArgument(String _param, String _value, CPic.CFG _cfg)
        {
            param = _param;
            value = _value;
            cfg = _cfg;
        }
        public String param;
        public String value;
        public CPic.CFG cfg;
    }

    /// <summary>
    /// Pairs a keyword with the read action it selects.
    /// </summary>
    private class GetArgument {
        public GetArgument(String _param, GET _get)
        {
            param = _param;
            get = _get;
        }
        public String param;
        public GET get;
    }
    
    /**
     * Pic related commands
     */
    public CNodePic(Global global)
        : base(global, null)
    {
        // These defaults mark no action, so a node left this way falls through to the timings
        // write in run.
        m_cfg = CPic.CFG.INVALID;
        m_get = GET.NOTHING;
        m_reset = false;

        // Both tables are built in every instance, including each node parse creates. parse
        // searches the template's own tables.
        CfgArgument[] cfgArg = new CfgArgument[7];
        cfgArg[0] = new CfgArgument("voltage", "0", CPic.CFG.CFG_SET_0V);
        cfgArg[1] = new CfgArgument("voltage", "13", CPic.CFG.CFG_SET_13V);
        cfgArg[2] = new CfgArgument("voltage", "18", CPic.CFG.CFG_SET_18V);
        cfgArg[3] = new CfgArgument("22kHz", "on", CPic.CFG.CFG_SET_22kHz_ON);
        cfgArg[4] = new CfgArgument("22kHz", "off", CPic.CFG.CFG_SET_22kHz_OFF);
        cfgArg[5] = new CfgArgument("LNB_loop", "on", CPic.CFG.CFG_SET_LNB_LOOP_ON);
        cfgArg[6] = new CfgArgument("LNB_loop", "off", CPic.CFG.CFG_SET_LNB_LOOP_OFF);
        m_cfgArg = cfgArg;

        GetArgument[] getArg = new GetArgument[5];
        getArg[0] = new GetArgument("firmware", GET.FIRMWARE);
        getArg[1] = new GetArgument("status", GET.STATUS);
        getArg[2] = new GetArgument("voltages", GET.VOLTAGES);
        getArg[3] = new GetArgument("timings", GET.TIMINGS);
        getArg[4] = new GetArgument("powered", GET.POWER);
        m_getArg = getArg;
    }

    public override CNode parse(string[] param)
    {
        CNodePic node = new CNodePic(m_global);

        // Two tokens: a read keyword or "reset". Here "timings" means reading timings; the
        // seven-token form below writes them.
        if (param.Length == 2)
        {
            
            int i;
            for (i = 0; i < m_getArg.Length; i++)
            {
                if (param[1] == m_getArg[i].param)
                {
                    break;
                }
            }
            if (i < m_getArg.Length)
            {
                node.m_get = m_getArg[i].get;
				return node;
            }

            if (param[1] == "reset")
            {
                node.m_reset = true;
                return node;
            }
        }
        if (param.Length == 3)
        {
            
            int i;
            for (i = 0; i < m_cfgArg.Length; i++)
            {
                // Keyword and value must both match, so "voltage 12" finds no entry, and parse
                // returns null unless another form applies.
                if ((param[1] == m_cfgArg[i].param) && (param[2] == m_cfgArg[i].value))
                {
                    break;
                }
            }
            if (i < m_cfgArg.Length)
            {
                node.m_cfg = m_cfgArg[i].cfg;
                return node;
            }
        }
        // "timings" followed by five values, each a constant or variable. Parameters 0 and 1 are
        // stored without the type check.
        if ((param.Length == 7) && (param[1] == "timings"))
        {
            node.m_params = new Param[param.Length];

            int i = 0;
            if (i < param.Length)
            {
                do
                {
                    Param par = Param.get(param, i);

                    if (i > 1)
                    {
                        Param.TYPE type = par.type;
                        if ((type != Param.TYPE.CSTE) && (type != Param.TYPE.VAR))
                        {
                            return null;
                        }
                    }

                    node.m_params[i] = par;

                    i = i + 1;
                }
                while (i < param.Length);
            }
            return node;
        }

        return null;
    }

    public override void run()
    {
        // r stays -1 unless a firmware or power read sets it, and only non-negative values are
        // written to $pic.
        int r = -1;

        if (m_cfg != CPic.CFG.INVALID)
        {
            String cfg = m_cfg.ToString();
            String inter = "NODE PROG "; 
            output(inter + cfg);
            m_global.Pic.send_cmd(m_cfg, false);
        }
        else if (m_get != GET.NOTHING)
        {
            String out_ = null;

            String get = m_get.ToString();
            String inter = "NODE PROG ";
            output(inter + get);

            switch (m_get)
            {
            case GET.FIRMWARE:  
                {
                    r = m_global.Pic.read_firmware();
                    // The firmware word is formatted from its low 16 bits, with '.' as separator.
                    out_ = CStringConverter.firmware((ushort)r, '.');
                }
                break;
            case GET.STATUS:    
                {
                    out_ = m_global.Pic.read_status().ToString();
                }
                break;
            case GET.VOLTAGES:
                {
                    double[] voltages = m_global.Pic.read_voltages();
                    out_ = (voltages == null) ? ("") : CStringConverter.FormatDoubles(voltages, voltages.Length);
                }
                break;
            case GET.TIMINGS:
                {
                    UInt32[] timings = m_global.Pic.read_timings();
                    out_ = (timings == null) ? ("") : CStringConverter.FormatUInts(timings, timings.Length);
                }
                break;
            case GET.POWER:
                {
                    // Power is stored as 1 when plugged and 0 otherwise.
                    r = m_global.Pic.DevicePowered ? (1) : (0);

                    String a = "Plugged";
                    String plug_ = (r != 0) ? ("") : ("NOT ");
                    out_ = plug_ + a;
                }
                break;
            }

            output(out_);
        }
        else if (m_reset != false)
        {
            output("NODE PROG Reset");
            m_global.Pic.reset_programmer();
        }
        else    // timings
        {
            // Reached only by nodes from the seven-token form, so m - 2 gives five timing values,
            // taken from parameters 2 to 6.
            int m = m_params.Length;
            
            UInt32[] timings;
            timings = new UInt32[m - 2];

            int i = 2;
            if (i < m)
            {
                do
                {
                    UInt32 par = (UInt32)this[i].value(m_global.Dict);
                    timings[i - 2] = par;
                    i = i + 1;
                }
                while (i < m_params.Length);
            }

            String timings_ = (timings == null) ? ("") : CStringConverter.FormatUInts(timings, timings.Length);
            String inter_ = "NODE PROG Set Timings   ";
            output(inter_ + timings_);

            m_global.Pic.send_timings(timings);
        }

        if (r >= 0)
        {
            m_global.Dict["$pic"] = r;
        }
    }

    /// <summary>
    /// The values are distinct bits, but parse only ever sets one of them.
    /// </summary>
    private enum GET {
        NOTHING = 0x00,
        FIRMWARE = 0x01,
        STATUS = 0x02,
        VOLTAGES = 0x04,
        TIMINGS = 0x08,
        POWER = 0x10
    };

    CfgArgument[] m_cfgArg;
    GetArgument[] m_getArg;

    CPic.CFG m_cfg;
    GET m_get;
    bool m_reset;
}

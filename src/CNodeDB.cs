/*
 * Implements the "db" script command, which loads a channel configuration from the probe into two
 * global slot tables and then answers queries about them. A "load" node clears both tables, loads
 * the probe through the version object and, for a dynamic configuration, fills EN50494 slots in
 * order and EN50607 slots by a bit map. Query nodes ("available", "frequency", "pin") need an
 * earlier successful load, pick a table by a system number (1 or 2) and read a slot number.
 * Failures are reported by storing an error code in $errno rather than by throwing.
 */
using System;

public class CNodeDB : CNode {
    private CNodeDB(Global global, String[] param)
        : base(global, param)
    {
    }
    public CNodeDB(Global global)
        : base(global, null)
    {
    }

    /// <summary>
    /// Accepts exactly "db load", or a query verb followed by a system argument that must be a
    /// constant or variable and a slot argument that may also have type NONE. Any other shape
    /// yields null, so the caller can try another node type.
    /// </summary>
    public override CNode parse(string[] param)
    {
        int l = param.Length;

        if (l == 2)
        {
            if (param[1] == "load")
            {
                return new CNodeDB(m_global, param);
            }
        }
        else if (l >= 3)
        {
            if (param[1] != "available" && param[1] != "frequency" && param[1] != "pin")
            {
                return null;
            }

            CNodeDB node;
            node = new CNodeDB(m_global, param);

            Param.TYPE type = node[2].type;

            if ((type != Param.TYPE.CSTE) && (type != Param.TYPE.VAR))
            {
                return null;
            }
            type = node[3].type;
            if ((type != Param.TYPE.NONE)
                && (type != Param.TYPE.CSTE) && (type != Param.TYPE.VAR))
            {
                return null;
            }

            return node;
        }

        return null;
    }

    public override void run()
    {
        String fct;

        fct = "load";
        if (this[1].var == fct)
        {
            output("NODE DB Load");

            // Both tables are cleared first, so entries from an earlier load do not survive a load
            // that fails or finds a non-dynamic configuration.
            for (int i = 0; i < m_global.EN50494.Length; i++)
            {
                m_global.EN50494[i] = null;
            }
            for (int i = 0; i < m_global.EN50607.Length; i++)
            {
                m_global.EN50607[i] = null;
            }

            m_global.Probe = m_global.Version.load(m_global.Pic, null);

            Global _global = m_global;
            CVersion.Probe probe = _global.Probe;
            if (probe != null)
            {
                CDevice[] devices = probe.Devices;
                if ((devices != null) && (devices.Length != 0))
                {
                    // Only the first device's current channel configuration is used. If it is
                    // missing, the error code is set and Probe keeps the loaded value.
                    CDevChannel.Config cfg = devices[0].CurrentChannelConfig;
                    if (cfg == null)
                    {
                        m_global.Dict["$errno"] = unchecked((int)0x80004003);
                        GC.KeepAlive(this);
                        return;
                    }
                    if (cfg.mode == CDevChannel.MODE.DYNAMIC)
                    {
                        uint cnt = 0;
                        // A map of 0 is treated as all 32 bits free.
                        uint map = ((cfg.map) == 0) ? (uint.MaxValue) : (cfg.map);

                        for (int i = 0; i < cfg.cfg.Length; i++)
                        {
                            DB_DEV_Config c = cfg.cfg[i];
                            if (c.Available == true)
                            {
                                _global = m_global;
                                // An entry is used only if it is available and its Group shares at
                                // least one bit with the probe's Group.
                                if ((_global.Probe.Group & c.Group) != 0)
                                {
                                    // EN50494 entries are packed into consecutive slots, in the
                                    // order they appear, counted by cnt.
                                    if ((c._Standard & STANDARD.EN50494) > 0)
                                    {
                                        _global.EN50494[cnt] = c;
                                        cnt++;
                                    }
                                    c = cfg.cfg[i];
                                    if (((c._Standard & STANDARD.EN50607) > 0) && (map != 0))
                                    {
                                        int num;
                                        // Each EN50607 entry goes to the lowest bit still set in
                                        // map, and that bit is then cleared. With map 0b1010 the
                                        // first entry lands in slot 1 and the second in slot 3.
                                        // Any further entries are skipped because map is then 0.
                                        for (num = 0; num < 32; num++)
                                        {
                                            if (((1u << num) & map) != 0)
                                            {
                                                break;
                                            }
                                        }
                                        m_global.EN50607[num] = c;
                                        map &= ~(1u << num);
                                    }
                                }
                            }
                        }
                    }
                    // A non-dynamic configuration also ends here as success, with both tables left
                    // empty.
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Reached when there is no probe or no device. Probe is reset, so later queries fail
            // the probe check.
            _global.Dict["$errno"] = unchecked((int)0x80004005);
            m_global.Probe = null;
        }
        else
        {
            Global _global = m_global;
            if (_global.Probe == null)
            {
                _global.Dict["$errno"] = unchecked((int)0x80004002);
                GC.KeepAlive(this);
                return;
            }
            if ((this[2] == null) || (this[3] == null))
            {
                m_global.Dict["$errno"] = unchecked((int)0x80070057);
                GC.KeepAlive(this);
                return;
            }

            DB_DEV_Config[] cfg;

            int system_ = this[2].value(m_global.Dict);
            // System 2 selects EN50607 and 1 selects EN50494; any other value sets the error code.
            if (system_ == 2)
            {
                cfg = m_global.EN50607;
            }
            else
            {
                _global = m_global;
                cfg = _global.EN50494;

                if (system_ != 1)
                {
                    _global.Dict["$errno"] = unchecked((int)0x80070057);
                    GC.KeepAlive(this);
                    return;
                }
            }

            int nr = this[3].value(m_global.Dict);
            // nr is one-based for slot reads, so nr == cfg.Length addresses the last slot. nr 0 is
            // accepted but names no slot.
            if ((nr < 0) || (nr > cfg.Length))
            {
                m_global.Dict["$errno"] = unchecked((int)0x80070057);
                GC.KeepAlive(this);
                return;
            }

            String fct_ = this[1].var;
            String inter_ = "NODE DB ";
            // Logged only after all checks pass, so a rejected query prints nothing.
            output(inter_ + fct_);

            fct = "available";
            if (this[1].var == fct)
            {
                m_global.Dict["$return"] = (int)Global.getgroup(cfg, nr);
            }
            else if (this[1].var == "frequency")
            {
                // Reads slot nr - 1, so nr 2 returns the Frequency of cfg[1]. nr 0 or an empty
                // slot gives 0.
                m_global.Dict["$return"] = (nr != 0) ? ((int)(((cfg[nr - 1]) != null) ? (cfg[nr - 1].Frequency) : (0))) : (0);
            }
            else if (this[1].var == "pin")
            {
                // Same lookup as frequency, but 256 is returned for nr 0 or an empty slot.
                m_global.Dict["$return"] = (nr != 0) ? ((int)(((cfg[nr - 1]) != null) ? (cfg[nr - 1].Pin) : (256))) : (256);
            }
            else
            {
                m_global.Dict["$errno"] = unchecked((int)0x80070057);
            }
            GC.KeepAlive(this);
        }
    }
}

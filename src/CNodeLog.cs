/*
 * Handles "log start", "log stop" and "log time", which turn the global Print flag on or off or
 * set Timestamp. Any other form, including one with extra tokens, fails to parse.
 */
using System;

public class CNodeLog : CNode {
    private CNodeLog(Global global, String[] param)
        : base(global, param)
    {
    }
    public CNodeLog(Global global)
        : base(global, null)
    {
    }

    public override CNode parse(string[] param)
    {
        if (param.Length == 2)
        {
            if (param[1] == "start" || param[1] == "time" || param[1] == "stop")
            {
                return new CNodeLog(m_global, param);
            }
        }
        return null;
    }

    public override void run()
    {
        String var = this[1].var;

        if (var == "start")
        {
            m_global.Print = true;

            output("NODE Log Start");
        }
        else if (var == "stop")
        {
            m_global.Print = false;

            output("NODE Log Stop");
        }
        else if (var == "time")
        {
            output("NODE Log Time");

            // Timestamp is only ever set by this node, never cleared.
            m_global.Timestamp = true;
        }
    }
}

/*
 * Pauses the script for parameter 1 times m_scale, labelled in milliseconds. The scale is fixed
 * when the template is created and copied into every node it parses.
 */
using System;

public class CNodeSleep : CNode {

    private int m_scale;

    private CNodeSleep(Global global, int scale, String[] param)
        : base(global, param)
    {
        m_scale = scale;
    }
    public CNodeSleep(Global global, int scale)
        : base(global, null)
    {
        m_scale = scale;
    }

    public override CNode parse(string[] param)
    {
        CNodeSleep node = new CNodeSleep(m_global, m_scale, param);

        Param.TYPE type = node[1].type;
        if ((type != Param.TYPE.CSTE) && (type != Param.TYPE.VAR))
        {
            return null;
        }

        return node;
    }

    public override void run()
    {
        int out_ = this[1].value(m_global.Dict);
        int scale = m_scale;
        // Scale 1 prints "ms", 1000 prints "s", and any other value, such as 10, prints "x10ms".
        // With scale 1000 and value 2 the node logs "NODE Sleep 2s" and sleeps 2000.
        String scale_ = (scale == 0x01) ? "ms" : ((scale == 1000) ? "s" : ("x" + (int)scale + "ms"));

        output("NODE Sleep " + out_ + scale_);

        Module1.Sleep((uint)(m_scale * out_));

        GC.KeepAlive(this);
    }
}

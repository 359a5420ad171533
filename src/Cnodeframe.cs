/*
 * Sends a raw frame to the programmer. Parameter 1 sets toggle, the value of parameter 2 is the
 * second Frame constructor argument, and the remaining tokens are payload bytes, with named DiSEqC
 * commands accepted in place of numbers. The reply only decides between [OK] and [ERROR]; nothing
 * is stored in the dictionary.
 */
using System;


public class CNodeFrame : CNode {

    private CNodeFrame(Global global, String[] param)
        : base(global, param)
    {
    }
    public CNodeFrame(Global global)
        : base(global, null)
    {
    }

    public override CNode parse(string[] param)
    {
        // At least one payload token is required after the two leading arguments.
        if (param.Length <= 3)
        {
            return null;
        }

		CNodeFrame node = new CNodeFrame(m_global, param);
		if ((node[1].type != Param.TYPE.CSTE) && (node[1].type != Param.TYPE.VAR))
        {
            return null;
        }
        if ((node[2].type != Param.TYPE.CSTE) && (node[2].type != Param.TYPE.VAR))
        {
            return null;
        }

        int m = 3;
        if (m < param.Length)
        {
            byte command = 0;
            Param par;
            do
            {
                // Recognised command names replace the default parameter with one carrying the
                // command byte.
                if (CDiseqcFile.parse(param[m], ref command))
                {
                    par = new Param(param[m], command);
                    node.m_params[m] = par;
                }

                m = m + 1;
            }
            while (m < param.Length);
        }

        return node;
    }

    public override void run()
    {
        CPic.Frame frame;
        // Payload length is the token count minus 3, so "frame 1 3 E0 10 38" gives 3 bytes.
        frame = new CPic.Frame(m_params.Length - 3, this[2].value(m_global.Dict));

        frame.init = false;
        frame.term = false;
        // Any nonzero value sets toggle.
        frame.toggle = (this[1].value(m_global.Dict) == 0) ? (false) : (true);

        int i = 3;
        if (i < m_params.Length)
        {
            do
            {
                // Only the low 8 bits of each value are kept.
                byte par = (byte)this[i].value(m_global.Dict);
                frame.send[i - 3] = par;
                i = i + 1;
            }
            while (i < m_params.Length);
        }

        String inter_ = ")";
        String toggle = "), toggle(" + frame.toggle;
        String r = "), receive(" + frame.receive;
        String f = frame.ToString();
        String node = "NODE Frame send(" + f + r + toggle + inter_;
        output(node);

        byte[] r_ = m_global.Pic.send_frame(frame);
        if (r_ == null)
        {
            output("[ERROR]");
        }
        else
        {
            output("[OK]");
        }
    }
}

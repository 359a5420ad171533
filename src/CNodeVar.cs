using System;

public class CNodeVar : CNode {
    private CNodeVar(Global global, String[] param)
        : base(global, param)
    {
    }
    public CNodeVar(Global global)
        : base(global, null)
    {
    }

    public override CNode parse(string[] param)
    {
        int l = param.Length;

        // An assignment is name, operator and an odd-length expression, so the total token count
        // is odd and at least 3; "x = a + 1" has 5.
        if ((l < 3) || ((l & 0x01) == 0))
        {
            return null;
        }

        CNodeVar node = new CNodeVar(m_global, param);

        if (node[0].type != Param.TYPE.VAR)
        {
            return null;
        }
        if (node[1].op != Param.OP.ASSIGN)
        {
            return null;
        }
        if (node.checkOperation(2) == false)
        {
            return null;
        }

        return node;
    }

    public override void run()
    {
        // The expression from parameter 2 is evaluated, and its result is stored under the
        // variable's name in the global dictionary.
        int r = evaluate(2);

        String inter_ = " = ";
        String node = "NODE Variable " + m_params[0].var + inter_;
        output(node + r);

        m_global.Dict[m_params[0].var] = r;
    }
}

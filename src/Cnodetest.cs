using System;

public class CNodeTest : CNode {

    private CNodeTest(Global global, String[] param)
        : base(global, param)
    {
    }
    public CNodeTest(Global global)
        : base(global, null)
    {
    }

    public override CNode parse(string[] param)
    {
        int l = param.Length;

        // Needs the keyword plus an odd-length expression, so the token count is even and at least
        // 2, as in "test a == 1".
        if ((l < 2) || ((l & 0x01) != 0))
        {
            return null;
        }

        CNodeTest node = new CNodeTest(m_global, param);

        if (!node.checkOperation(1))
        {
            return null;
        }

        return node;
    }

    public override void run()
    {
        int r = evaluate(1);
        // The log shows the raw result, while $test holds it as 0 or 1; a result of 5 is stored as
        // 1.
        int out_ = (r == 0) ? (0) : (1);

        output("NODE Test " + r);

        m_global.Dict["$test"] = out_;
    }
}

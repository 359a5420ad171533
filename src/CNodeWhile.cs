/*
 * Loop node whose Condition evaluates the expression from parameter 1 again on every read, unlike
 * the If node's one-shot flag. run only logs the first token of that expression.
 */
using System;

public partial class CNodeWhile : CNodeSequence {

    public CNodeWhile(Global global)
        : base(global)
    {
    }
    private CNodeWhile(Global global, String[] param)
        : base(global, param)
    {
    }

    public override bool Condition
    {
        get
        {
            bool r = (evaluate(1) != 0) ? (true) : (false);

            return r;
        }
    }

    public override CNode parse(string[] param)
    {
        CNodeWhile node = new CNodeWhile(m_global, param);

        return node.checkOperation(1) ? (node) : (null);
    }

    public override void run()
    {
        String node = "NODE While ";
        String var = this[1].var;

        output(node + var);
    }
}

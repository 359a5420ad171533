public partial class CNodeIf : CNodeSequence {

    public CNodeIf(Global global)
        : base(global)
    {
    }
    private CNodeIf(Global global, string[] param)
        : base(global, param)
    {
    }

    public override bool Condition
    {
        get
        {
            // True only on the first read after run, and only if the expression from parameter 1
            // is nonzero. The flag is cleared on every read, so the body runs at most once per
            // execution of the If.
            bool r = ((m_condition == true) && (evaluate(1) != 0)) ? (true) : (false);
            m_condition = false;

            return r;
        }
    }

    public override CNode parse(string[] param)
    {
        CNodeIf node = new CNodeIf(m_global, param);

        return node.checkOperation(1) ? (node) : (null);
    }

    public override void run()
    {
        m_condition = true;
        bool r = (evaluate(1) != 0) ? (true) : (false);

        output("NODE If " + r);
    }

    private bool m_condition;
}

public partial class CNodeRepeat : CNodeSequence {

    public CNodeRepeat(Global global)
        : base(global)
    {
    }
    private CNodeRepeat(Global global, string[] param)
        : base(global, param)
    {
    }

    public override bool Condition
    {
        get
        {
            // The post-increment counts passes. After run sets m_start to 0 and m_stop to 3, reads
            // return true for 0, 1 and 2 and false at 3, which gives three passes.
            return (m_start++ < m_stop) ?  (true) : (false);
        }
    }

    public override CNode parse(string[] param)
    {
        CNodeRepeat node = new CNodeRepeat(m_global, param);

        Param.TYPE type = node[1].type;
        if ((type != Param.TYPE.CSTE) && (type != Param.TYPE.VAR))
        {
            return null;
        }

        return node;
    }

    public override void run()
    {
        m_start = 0;
        // The count is read once per run, so later changes to a variable do not change the number
        // of passes.
        int out_ = this[1].value(m_global.Dict);
        m_stop = out_;

        output("NODE Repeat " + out_);
    }

    private int m_start;
    private int m_stop;
}

/*
 * Base for block nodes such as CNodeIf, CNodeRepeat and CNodeWhile. It holds the block body in
 * m_seq and a Condition that subclasses override, which defaults to false.
 */
using System;

public abstract class CNodeSequence : CNode {

    protected CNode m_seq;
    protected CNodeSequence(Global global, String[] param)
        : base(global, param)
    {
        // Nodes built from a script line start with an empty body, while the template made by the
        // public constructor has none.
        m_seq = new CNodeEmpty(global);
    }
    public CNodeSequence(Global global)
        : base(global, null)
    {
        m_seq = null;
    }

    public CNode Sequence
    {
        get
        {
            return m_seq;
        }
    }

    public virtual bool Condition
    {
        get
        {
            return false;
        }
    }

    protected bool parse()
    {
        return checkOperation(1);
    }

    protected bool evaluate()
    {
        bool r = (evaluate(1) != 0) ? (true) : (false);

        return r;
    }
}

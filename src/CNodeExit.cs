/// <summary>
/// Parses any "exit" line into a node that logs, calls dump and sets the global Exit flag.
/// </summary>
public class CNodeExit : CNode {
    public CNodeExit(Global global)
        : base(global, null)
    {
    }

    public override CNode parse(string[] param)
    {
        return new CNodeExit(m_global);
    }

    public override void run()
    {
        output("NODE Exit");
        dump();

        m_global.Exit = true;
    }
}

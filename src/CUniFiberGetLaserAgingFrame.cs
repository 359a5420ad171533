/*
 * Reads the laser aging level with subcommand 16 and a six-byte reply. The level is byte 3, kept
 * only when the base check accepts the reply.
 */
using System.ComponentModel;

public class CUniFiberGetLaserAgingFrame : global::CUniFiberGetFrame
{
    protected byte aging;

    public CUniFiberGetLaserAgingFrame()
        : base("[UF] GetLaserAgingLvl", 16, 6)
    {
    }

    [Description("")]
    [Category("Response")]
    public byte LaserAgingLevel
    {
        get
        {
            return aging;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int rc = base.check_answer(answer);
        if (rc == 0)
        {
            aging = answer[3];
        }

        return rc;
    }
}

/*
 * Reads the laser type name with subcommand 13 and a 13-byte reply: three header bytes, eight name
 * bytes and two checksum bytes.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;

public class CUniFiberGetLaserTypeNameFrame : global::CUniFiberGetFrame
{
    protected string tname;

    public CUniFiberGetLaserTypeNameFrame()
        : base("[UF] GetLaserName", 13, 13)
    {
    }

    [Category("Response")]
    [Description("")]
    public string LaserName
    {
        get
        {
            return tname;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int rc = base.check_answer(answer);
        if (rc == 0)
        {
            StringBuilder sb = new StringBuilder();

            int i = 0;
            do
            {
				// Each byte becomes the character with the same code; trailing zero bytes stay in
				// the string as characters.
				sb.Append((char)answer[i + 3]);
                i = i + 1;
            }
            while (i < 8);
            tname = sb.ToString();
        }
        return rc;
    }
}

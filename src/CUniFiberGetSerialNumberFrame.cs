/*
 * Reads the serial number as text with subcommand 17 and a 15-byte reply: three header bytes, ten
 * characters and two checksum bytes.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;

public class CUniFiberGetSerialNumberFrame : global::CUniFiberGetFrame
{
	protected string tname;

	public CUniFiberGetSerialNumberFrame()
		: base("[UF] GetSerialNumber", 17, 15)
	{
	}

    [Category("Response")]
    [Description("Serial Number")]
    public string SerialNumber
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
				// Each byte maps to the character with the same code, with nothing trimmed.
				sb.Append((char)answer[i + 3]);
				i = i + 1;
			}
			while (i < 10);
			tname = sb.ToString();
		}
		return rc;
	}
}

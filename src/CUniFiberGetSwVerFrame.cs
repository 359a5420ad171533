/*
 * Reads the software version and the uptime in seconds with subcommand 2 and an 11-byte reply.
 */
using System.ComponentModel;
using System.Linq;

public class CUniFiberGetSwVerFrame : global::CUniFiberGetFrame
{
    protected uint time;
    protected ushort swVersion;

    public CUniFiberGetSwVerFrame()
    : base("[UF] GetSwVersion", 2, 11)
    {
    }

    [Category("Response")]
	[Description("Device uptime from the power on in seconds.")]
	public uint Time
    {
        get
        {
            return time;
        }
    }

    [Description("Device software version")]
    [Category("Response")]
    public string SwVersion
    {
        get
        {
			return CStringConverter.firmware(swVersion, '.');
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int rc = base.check_answer(answer);
        if (rc == 0)
        {
            // Uptime is little-endian in bytes 5 to 8, so bytes 10 00 00 00 give 16 seconds.
            time = (uint)((((answer[8] << 8 | answer[7]) << 8 | answer[6]) << 8) | answer[5]);
            // Unlike the uptime, the version is stored high byte first, in bytes 3 and 4.
            swVersion = (ushort)(answer[3] << 8 | answer[4]);
        }

        return rc;
    }
}

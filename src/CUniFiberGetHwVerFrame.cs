/*
 * Reads the device type and hardware version with subcommand 1 and a 16-byte reply. The version
 * comes from bytes 12 and 13, high byte first, and is formatted by CStringConverter.firmware with
 * a dot separator.
 */
using System.ComponentModel;

public class CUniFiberGetHwVerFrame : global::CUniFiberGetFrame
{
    protected byte deviceType;
    protected ushort hwVersion;

    public CUniFiberGetHwVerFrame()
    : base("[UF] GetHwVersion", 1, 16)
    {
    }

    [Category("Response")]
    public byte DeviceType
    {
        get
        {
            return deviceType;
        }
    }

    [Description("Device hardware version.")]
    [Category("Response")]
    public string HwVersion
    {
        get
        {
            return CStringConverter.firmware(hwVersion, '.');
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int rc = base.check_answer(answer);
        if (rc == 0)
        {
            deviceType = answer[3];
            hwVersion = (ushort)(answer[12] << 8 | answer[13]);
        }

        return rc;
    }
}

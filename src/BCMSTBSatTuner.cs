/// <summary>
/// Firmware numbering of the Broadcom tuner: version major.minor is the word major &lt;&lt; 16 |
/// minor &lt;&lt; 8 (the form CTabDevStatus decodes the firmware word into).
/// </summary>
public class BCMSTBSatTuner
{
    public class CFirmware
    {
        public static uint fw(int major, int minor)
        {
            return (uint)(major << 16 | minor << 8);
        }
    }
}

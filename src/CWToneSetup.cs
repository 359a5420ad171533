/*
 * Formats three tone setup entries, packed two bytes each in data, as a frequency plus polarity or
 * as "disabled", joined by commas.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

public class CWToneSetup
{
    private uint dbVer;
    private byte[] data;

    public CWToneSetup(byte[] v)
    {
        dbVer = 0;
        data = v;
    }

    /// <summary>
    /// Entry i reads data[2i+1] and data[2i+2], and lof is added to each frequency.
    /// </summary>
    public string toString(uint lof)
    {
        uint i;
        StringBuilder WLText = new StringBuilder();

        for (i = 0; i < 3; i++)
        {
            if (enabled(i))
            {
                float val = (float)((double)intFreq(i) + (float)lof);
                String pol = "H";

                // Bit 0 of the input field, which is bit 6 of the first byte, selects V over H.
                if ((input(i) & 1) != 0)
				{
                    pol = "V";
				}

                WLText.Append(val);
				WLText.Append(pol);
            }
            else
            {
                WLText.Append("disabled");
            }

            if (i < 2)
			{
                WLText.Append(", ");
			}
        }

        return WLText.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
	private bool enabled(uint idx)
	{
		idx <<= 1;

        // An entry that lies beyond the end of data counts as disabled, and two 0xFF bytes mark an
        // unused entry.
        if (data.Length > (idx + 2))
        {
            if (data[idx + 1] == 0xff && data[idx + 2] == 0xff)
                return false;

            return true;
        }

		return false;
    }

    private int input(uint idx)
    {
        idx <<= 1;

        if (data.Length > (idx + 1))
        {
            // The top two bits of the first byte.
            return ((data[idx + 1]) >> 6);
        }

        return 0;
    }

    private float intFreq(uint idx)
    {
        idx <<= 1;

        // Takes 14 bits, the low 6 of the first byte and all of the second, as eighths and adds
        // 300: bytes 0x01, 0x40 give 320 * 0.125 + 300 = 340, and with lof 10600 toString prints
        // 10940H.
        if (data.Length > (idx + 2))
        {
            /* TONE Setup = (idx(0, 1, 2))<<16 | (cmd1<<8) | (cmd2) */
            float val = (float)((uint)(((data[idx + 1]) & 0x3F) << 8 | data[idx + 2])) * 0.125f;
            return val + 300;
        }

        return 0;
    }
}

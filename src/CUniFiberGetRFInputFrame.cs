/*
 * Reads the transmitter's RF input levels, line and DTT powering voltages, temperature and two
 * diagnostic bytes with subcommand 4 and a 14-byte reply: three header bytes, nine data bytes and
 * two checksum bytes. check_answer lets the base class check the checksum and length, then copies
 * single reply bytes into the fields. The getters show levels as integers, voltages in tenths and
 * the diagnostic bytes as two hex digits. Fifteen boolean properties each test one bit: bits 0 to
 * 7 of DIAG1 and bits 0 to 6 of DIAG2.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

public class CUniFiberGetRFInputFrame : global::CUniFiberGetFrame
{
    /// <summary>
    /// Each field holds one reply byte, widened to uint or kept as sbyte for the temperature.
    /// </summary>
    protected uint satRfInputLevel;
    protected uint satHorLineVoltage;
    protected uint satVerLineVoltage;
    protected uint dttPwrVoltage;
    protected uint dttRFInputLevel;
    protected sbyte temp;
    protected uint diag1;
    protected uint diag2;

    public CUniFiberGetRFInputFrame()
        : base("[UF] GetRFInputVersion", 4, 14)
    {
    }

    [Description("Device internal temperature in degrees of Celsius")]
    [Category("Response")]
    public int Temperature
    {
        get
        {
            // Returns the signed value, so a raw 0xE2 reads as -30.
            return temp;
        }
    }

	[Category("Response")]
	[Description("SAT RF input level per transponder in dBuV. This value shows the RF signal level connected to the opticaltransmitter.")]
    public string SatRFInputLevel
    {
        get
        {
            uint temp = satRfInputLevel;
            return temp.ToString();
        }
    }

	[Description("H_VOLTAGE: SAT H line powering output voltage.")]
    [Category("Response")]
    public string SatHorizontalLineVoltage
    {
        get
        {
            // Tenths of a volt: raw 185 gives "18.5" in a culture that uses a dot as the decimal
            // separator.
            float temp = satHorLineVoltage / 10f;
            return temp.ToString();
        }
    }

	[Description("V_VOLTAGE : SAT V line powering output voltage.")]
    [Category("Response")]
    public string SatVerticalLineVoltage
    {
        get
        {
            float temp = satVerLineVoltage / 10f;
            return temp.ToString();
        }
    }

	[Description("DTT_VOLTAGE : DTT powering output voltage")]
    [Category("Response")]
    public string DTT_PowerVoltage
    {
        get
        {
            float temp = dttPwrVoltage / 10f;
            return temp.ToString();
        }
    }

	[Category("Response")]
	[Description("DTT_RF_PWR: DTT RF input level per channel in dBuV. This value shows the RF signal level connected to the optical transmitter which comes directly from the external DTT converter.")]
    public string DTT_RFInputLevel
    {
        get
        {
            uint temp = dttRFInputLevel;
            return temp.ToString();
        }
    }

	[Category("Response")]
	[Description("DIAG1: System diagnostics_1 byte")]
    public string Diag1
    {
        get
        {
            uint temp = diag1;
            // X2 gives two uppercase hex digits, so 165 becomes A5; a byte never needs more than
            // two.
            return temp.ToString("X2");
        }
    }

	[Description("DIAG2: System diagnostics_2 byte")]
    [Category("Response")]
    public string Diag2
    {
        get
        {
            uint temp = diag2;
            return temp.ToString("X2");
        }
    }

    // DIAG 1

	[Description("SAT RF input level is too low.")]
    [Category("Response")]
    public bool SAT_RF_LOW
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // Bit 0 of DIAG1. A DIAG1 of 0x05 sets this flag and DTT_PwrOverload (bit 2).
            byte b = (byte)(diag1 & 1U);
            return b != 0;
        }
    }

    [Category("Response")]
	[Description("SAT RF input level is too high.")]
    public bool SAT_RF_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			// Shift, then mask with 1, picks bit 1; the following properties use the same pattern
			// with shifts 2 to 7.
			byte b = (byte)(diag1 >> 1 & 1U);
            return b != 0;
        }
    }

	[Category("Response")]
	[Description("Optical transmitter DTT powering overload.")]
    public bool DTT_PwrOverload
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag1 >> 2 & 1U);
            return b != 0;
        }
    }

	[Description("Laser normal aging exceeded 100%.")]
    [Category("Response")]
    public bool LaserAgingExceeded
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			// A DIAG1 of 0x08 sets only this flag.
			byte b = (byte)(diag1 >> 3 & 1U);
			return b != 0;
		}
    }

    [Category("Response")]
	[Description("Laser failure.")]
    public bool LaserFailure
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag1 >> 4 & 1U);
			return b != 0;
		}
    }

    [Category("Response")]
	[Description("Optical transmitter DC power voltage is too low.")]
    public bool OPT_TRANS_VOLTAGE_LOW
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag1 >> 5 & 1U);
			return b != 0;
		}
    }

    [Category("Response")]
	[Description("Optical transmitter DC power voltage is too high.")]
    public bool OPT_TRANS_VOLTAGE_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag1 >> 6 & 1U);
			return b != 0;
		}
    }

	[Category("Response")]
	[Description("Optical transmitter internal temperature is too high.")]
    public bool OPT_TRANS_TEMP_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			// Bit 7 is the top bit of DIAG1, so any value of 128 or more sets it.
			byte b = (byte)(diag1 >> 7 & 1U);
			return b != 0;
		}
    }

    // DIAG 2

	[Category("Response")]
	[Description("Optical transmitter DTT RF input level is too low.")]
    public bool DTT_RF_LOW
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // DIAG2 follows the same layout from bit 0; this class has no property for its bit 7.
            byte b = (byte)(diag2 & 1U);
            return b != 0;
        }
    }

	[Description("Optical transmitter DTT RF input level is too high.")]
    [Category("Response")]
    public bool DTT_RF_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag2 >> 1 & 1U);
			return b != 0;
		}
    }

    [Category("Response")]
	[Description("External DTT converter UHF RF input level is too low.")]
    public bool EXT_DTT_UHF_RF_LOW
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag2 >> 2 & 1U);
            return b != 0;
        }
    }

	[Description("External DTT converter UHF RF input level is too high.")]
    [Category("Response")]
    public bool EXT_DTT_UHF_RF_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag2 >> 3 & 1U);
			return b != 0;
		}
    }

	[Description("External DTT converter input powering voltage is too low.")]
    [Category("Response")]
    public bool EXT_DTT_VOLTAGE_LOW
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag2 >> 4 & 1U);
			return b != 0;
		}
    }

	[Description("External DTT converter input powering voltage is too high.")]
    [Category("Response")]
    public bool EXT_DTT_VOLTAGE_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			byte b = (byte)(diag2 >> 5 & 1U);
			return b != 0;
		}
    }

	[Description("External DTT converter internal temperature is too high.")]
    [Category("Response")]
    public bool EXT_DTT_TEMP_HIGH
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
			// A DIAG2 of 0x40 sets only this flag.
			byte b = (byte)(diag2 >> 6 & 1U);
			return b != 0;
		}
    }

    protected override int check_answer(byte[] answer)
    {
        // Fields change only when the base check succeeds, so a failed reply keeps the last
        // decoded values.
        int rc = base.check_answer(answer);
        if (rc == 0)
        {
            // Offsets do not follow property order: byte 4 is the horizontal line voltage, byte 8
            // the vertical one, byte 5 the DTT powering voltage and byte 9 the DTT RF level.
            satRfInputLevel = answer[3];
            satHorLineVoltage = answer[4];
            satVerLineVoltage = answer[8];

            dttPwrVoltage = answer[5];
            dttRFInputLevel = answer[9];

            // Byte 7 is reinterpreted as signed so that temperatures below zero keep their sign.
            temp = (sbyte)answer[7];

            // Bytes 10 and 11 are decoded bit by bit by the boolean properties.
            diag1 = answer[10];
            diag2 = answer[11];
        }
        return rc;
    }
}

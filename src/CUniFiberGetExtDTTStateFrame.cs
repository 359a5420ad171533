/*
 * Requests the external DTT converter state with a get frame of subcommand 8 and shows the decoded
 * reply as read-only properties grouped under Response. check_answer lets the base class validate
 * the checksum and length first, then copies reply bytes 3 to 9 into the fields. A rejected reply
 * leaves the previously decoded values in place.
 */
using System.ComponentModel;
using System.Linq;

public class CUniFiberGetExtDTTStateFrame : global::CUniFiberGetFrame
{
    protected sbyte temp;
    protected byte dttState;
    protected byte uhfInputLevel;
    protected byte uhfVoltage;
    protected byte chanSel;
    protected byte chanSet;
    protected byte dttType;

    /// <summary>
    /// A receive size of 12 matches three header bytes, seven data bytes and two checksum bytes.
    /// </summary>
    public CUniFiberGetExtDTTStateFrame()
        : base("[UF] GetExternDTTState", 8, 12)
    {
    }

    [Category("Response")]
    [Description("DTT_STATE: Data connection state from the external DTT converter to the optical transmitter.\n “1”- the converter is connected and parameters are being received.\n “0” – data connection failure or external DTT converter is disconnected.")]
    public string DTT_STATE
    {
        get
        {
            string temp;

            // Any non-zero state byte reads as OK.
            if (dttState == 0)
                temp = "ERR";
            else
                temp = "OK";

            return temp;
        }
    }

	[Description("DTT_TEMP: External DTT converter internal temperature in degrees of Celsius")]
    [Category("Response")]
    public int Temperature
    {
        get
        {
            // The field is a signed byte, so a raw 0xF6 reads as -10.
            return temp;
        }
    }

	[Description("UHF_RF: External DTT converter UHF RF input level per channel in dBV.\nThis value shows the RF signal level connected to the external DTT converter UHF input.")]
    [Category("Response")]
    public string UHFInputLevel
    {
        get
        {
            byte temp = uhfInputLevel;
            return temp.ToString();
        }
    }

    [Category("Response")]
	[Description("UHF PWR: External DTT converter powering input voltage.")]
    public string UHFPowerVoltage
    {
        get
        {
            // The byte counts tenths, so raw 123 gives 12.3, formatted with the current culture's
            // decimal separator.
            float temp = ((float)uhfVoltage / (float)10);
            return temp.ToString();
        }
    }

	[Description("CH_SEL: Shows external DTT converter UHF RF input channels count rotary switch position.\n Position “0” means that user remotely adjusted UHF RF channels count (CH_SET) is being used.\n Position “1” to “15” is used for selecting UHF RF channels count by rotary switch itself.")]
    [Category("Response")]
    public byte ChannelSelect
    {
        get
        {
            return chanSel;
        }
    }

	[Category("Response")]
	[Description("CH_SET: Remotely controlled UHF RF input channels count. This parameter’s value is used as UHF RF input channels count if rotary switch is in the position “0”.\n Otherwise this parameter is ignored and the rotary switch channels count value CH_SEL is used instead.")]
    public byte ChannelSet
    {
        get
        {
            return chanSet;
        }
    }

	[Category("Response")]
	[Description("DTT_TYPE: External DTT converter type. Value “0” – converter type is “L”. Value “1” – converter type is “T”.")]
    public byte DTT_Type
    {
        get
        {
            return dttType;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int rc = base.check_answer(answer);
        if (rc == 0)
        {
            // Data starts at byte 3, after the response command ID in byte 2.
            dttState = answer[3];
            temp = (sbyte)answer[4];
            uhfInputLevel = answer[5];
            uhfVoltage = answer[6];

            chanSel = answer[7];
            chanSet = answer[8];

            dttType = answer[9];
        }
        return rc;
    }
}

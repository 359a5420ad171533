/*
 * Requests the device temperature with command 0x91. One byte of the reply is stored as degrees
 * Celsius, or INVALID_TEMPERATURE is stored when the reply fails its checks.
 */
using System;

public class CFrameGetTemperature : CCrcFrame
{

    /// <summary>
    /// 0x100 (256) lies outside the 0..255 range a single reply byte can give, so it marks a failed
    /// read.
    /// </summary>
    public static int INVALID_TEMPERATURE = 0x100;

    public CFrameGetTemperature() :
       base("Get Temperature", 0x91, 4)
    {
        Support[OS.PRODUCTION] = 0x02010119;
        Support[OS.SERVICE] = 11;
        Support[OS.FACTORY_DIAG] = 0x100000;
        Support[OS.NVRAM_WRITE] = 1;
        m_flag = 0x10000; // check PumpControl answers
        GC.KeepAlive(this);
    }

    new public static CFrameGetTemperature fromArray(byte[] data)
    {
        CFrameGetTemperature pThis = new CFrameGetTemperature();
        return (pThis.probe(data, 2, 3)) ? pThis : null;
    }

    protected int m_temperature; // temperature value



    [MyCategory("Response", "°C")]
    public int Temperature
    {
        get
        {
            return m_temperature;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int temperature;
        int status = base.check_answer(answer);
        // Byte 2 is read unsigned, so 0xF0 gives 240, not -16.
        if (0 != status)
            temperature = INVALID_TEMPERATURE;
        else
            temperature = (int)answer[2];
        m_temperature = temperature;
        return status;

    }
}

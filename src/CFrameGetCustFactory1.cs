/*
 * Specialises the factory read for command 0x95, passing 19 as the receive maximum and using the
 * short name Get HWID1.
 */
using System;

public class CFrameGetCustFactory1 : CFrameGetFactory
{
    public CFrameGetCustFactory1() :
       base("Get Customer Factory Version-1", 0x95, 19)
    {
        m_shortName = "Get HWID1";
    }

    new public static CFrameGetCustFactory1 fromArray(byte[] data)
    {
        CFrameGetCustFactory1 pThis = new CFrameGetCustFactory1();
        return (pThis.probe(data, 2, 3)) ? pThis : null;
    }
}

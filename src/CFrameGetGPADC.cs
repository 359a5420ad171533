/*
 * Requests a GPADC reading with command 0x94 and exposes the result in millivolts.
 */
using System;
using System.ComponentModel;

public class CFrameGetGPADC : CCrcFrame
{

   public CFrameGetGPADC()
      : base("Get GPADC Value", 0x94, 0x5)
   {
      m_flag = 0x10000;   // check PumpControl answers
      Support[OS.PRODUCTION] = 0x02010119;
      Support[OS.FACTORY_DIAG] = 0x100000;
      Support[OS.NVRAM_WRITE] = 1;
      GC.KeepAlive(this);
   }

   new public static CFrameGetGPADC fromArray(byte[] data)
   {
      CFrameGetGPADC pThis = new CFrameGetGPADC();
      return (pThis.probe(data, 2, 3)) ? pThis : null;
   }

   // variables
   protected int m_gpadc; // GPADC value

   [Description("Value in mV")]
   [MyCategory("Response", "mV")]
   public int GPADC
   {
      get { return m_gpadc; }
   }

   protected override int check_answer(byte[] answer)
   {
      int value;
      int status = base.check_answer(answer);
      // Bytes 2-3 of the reply are an unsigned big-endian value, so 0x0C 0x80 gives 3200 mV. A
      // failing status stores 0.
      value = (0 == status)
         ? ((answer[2] << 8) | answer[3])
         : 0x00;
      m_gpadc = value;
      return status;
   }
};

/*
 * Base for frames that read a block of factory data and show it as ASCII and hex text. The
 * constructor passes the name, command and receive size through and sets the support levels.
 * check_answer keeps the data part of a successful reply in m_data and clears it on failure, so
 * both views reflect only the last answer.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

public class CFrameGetFactory : CCrcFrame
{

   protected byte[] m_data;	// buffer for data answer (from SCM)
   public CFrameGetFactory(string name, byte cmd, int rcvMax) :
      base(name, cmd, rcvMax)
   {
      Support[OS.PRODUCTION] = 0x02010119;
      Support[OS.SERVICE] = 11;
      Support[OS.FACTORY_DIAG] = 0x100000;
      Support[OS.NVRAM_WRITE] = 1;
      m_flag = 0x10000;   // check PumpControl answers
      GC.KeepAlive(this);
   }

   [DisplayName("AsciiData")]
   [Category("Response")]
   public string Ascii
   {
      get
      {
         return CStringConverter.ToAscii(m_data);
      }
   }//-----------------------------------------------------------

   [DisplayName("HexData")]
   [Category("Response")]
   public string Hex
   {
      get
      {
         byte[] buffer = m_data;
         // Null data, before any answer or after a failed one, shows as an empty string.
         return (buffer == null)
            ? ""
            : CStringConverter.ToHex(buffer, buffer.Length);
      }
   }

   protected override int check_answer(byte[] answer)
   {
      int status = base.check_answer(answer);
      m_data = (0 == status) ? getDataBuffer(answer) : null;
      return status;
   }
}

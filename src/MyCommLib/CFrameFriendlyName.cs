/*
 * Builds the 0xBF request that reads the module's name, and keeps the data bytes of an accepted
 * answer so they can be shown as ASCII text through Ascii and ResponseString.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace MyCommLib
{
    /// <summary>
    /// Frame type to retrieve the Friendly Name of the module
    /// </summary>
    public class CFrameFriendlyName:CCrcFrame
    {
        /// <summary>
        /// Raw name bytes from the last accepted answer; null before any answer and after a
        /// rejected one.
        /// </summary>
        protected byte[] m_name;
        public CFrameFriendlyName():base("Get Friendly Name",0xBF,15)
        {
            this.Support[OS.SC2] = OS.SC2_v3_3;
            this.Support[OS.AVR32] = OS.AVR32_MK2_GPADC;
            this.Support[OS.RAWAPI] = OS.RAWAPI_1_5;
            m_flag = def.CMD_FLAG_RESPONSE_EXPECTED;
            GC.KeepAlive(this);
        }
        public static CFrameFriendlyName fromArray(byte[] data)
        {
            CFrameFriendlyName frame = new CFrameFriendlyName();
            if (frame.probe(data, 2, 3))
                return frame;
            return null;
        }

        public override string ResponseString()
        {
            string r = Ascii;
            return "Name=" + r;
        }
        [DisplayName("Name"), Category("Response")]
        public string Ascii
        {
            get { return CStringConverter.ToAscii(m_name); }
        }

        protected override int check_answer(byte[] answer)
        {
            int err = base.check_answer(answer);
            // The data buffer is stored only when the base check passed, so Ascii and
            // ResponseString show nothing from a failed reply.
            m_name = (err == 0) ? getDataBuffer(answer) : null;
            return err;
        }
    }
}

/*
 * Defines the two set-level commands for the GPADC warning thresholds, 0xBB for low and 0xBC for
 * high, which differ only in command byte and name. Both mark the same AVR32 and RAWAPI support
 * levels and accept a reply as soon as check_ack passes, storing nothing from it.
 */
using System;

namespace MyCommLib
{
    /// <summary>
    /// Set GPADC Warning Level (BBh)
    /// </summary>
    public class CFrameSetGPADCLow : CCrcFrame
    {
        public CFrameSetGPADCLow ()
            : base("Set GPADC Low",0xbb,1)
        {
            Support[OS.AVR32] = OS.AVR32_MK2_GPADC;
            Support[OS.RAWAPI] = OS.RAWAPI_1_5;
            GC.KeepAlive(this);
        }

        public static CFrameSetGPADCLow fromArray(byte[] data)
        {
            CFrameSetGPADCLow frame = new CFrameSetGPADCLow();
            if (frame.probe(data, 2, 3))
                return frame;
            return null;
        }
        protected override int check_answer(byte[] answer)
        {
            // An acknowledge is the whole result; there is no response property to fill.
            return check_ack(answer);
        }

    }
    /// <summary>
    /// Set GPADC Warning Level (BCh)
    /// </summary>
    public class CFrameSetGPADCHigh : CCrcFrame
    {
        public CFrameSetGPADCHigh()
            : base("Set GPADC High",0xbc,1)
        {
            Support[OS.AVR32] = OS.AVR32_MK2_GPADC;
            Support[OS.RAWAPI] = OS.RAWAPI_1_5;
            GC.KeepAlive(this);
        }

        public static CFrameSetGPADCHigh fromArray(byte[] data)
        {
            CFrameSetGPADCHigh frame = new CFrameSetGPADCHigh();
            // Same probe arguments as the low-level frame.
            if (frame.probe(data, 2, 3))
                return frame;
            return null;
        }
        protected override int check_answer(byte[] answer)
        {
            return check_ack(answer);
        }

    }
}

/*
 * Builds the spectrum acquisition frame (sub-command 0x07 to the UC address) and packs its
 * settings into send[2..6]. send[2] holds band (bit 0), polarization (bit 1), position (mask
 * 0x0C), run passes (mask 0x38) and wideband (bit 6). send[3..5] hold the two 12-bit frequencies,
 * and send[6] holds the sample count in units of 16. Setting Samples or RunPasses recomputes
 * m_frame.sleep, the wait for the answer, from both values. The Start and Stop setters push each
 * other so Start stays at or below Stop.
 */
using System;
using System.Linq;
using System.ComponentModel;

public class CSpectrumAcquisitionRun : CNvramFilter
{

   public static int FREQ_MIN;
   public static int FREQ_MAX;
   public static int SAMPLES_MIN;
   public static int SAMPLES_MAX;
   static CSpectrumAcquisitionRun()
   {
      // 4096 is the most the one-byte sample field can encode: (255 + 1) * 16.
      SAMPLES_MAX = 4096;
      SAMPLES_MIN = 16;
      // 4095 is the largest 12-bit frequency the frame can hold.
      FREQ_MAX = 4095;
      FREQ_MIN = 000;
   } //-- cctor

   public CSpectrumAcquisitionRun()
      : base("Spectrum Acquisition Run", ADDRESS.UC, 0x07, 7, 1)
   {
      m_shortName = "Spectrum Run";
      m_frame.toggle = true;
      m_frame.sleep = 1; // wait for answer from PumpControl during 1 second by default

      CBand freq0 = CBand.Ku();
      LO lo0 = new LO(9750, 10600);

      // Samples goes first because it also refreshes sleep through RunPasses. Start is set before
      // Stop: if Stop still reads lower, the Start setter raises it, and the next line then sets
      // it to 2150.
      Samples = 1200;
      Start = 950;
      Stop = 2150;

   }

   public new static CSpectrumAcquisitionRun fromArray(byte[] data)
   {
      if (data != null)
      {
         int length = data.Length;
         // A 7-byte frame is probed directly; an 8-byte one must also end with 0xAA.
         if (length == 7 || length == 8)
         {
            CSpectrumAcquisitionRun frame = new CSpectrumAcquisitionRun();
            length = data.Length;
            if (length == 7)
            {
               if (frame.probe(data, 2, 1))
                  return frame;
            }
            else if (length == 8)
            {
               if (data[7] == 0xAA && frame.probe(data, 2, 8))
                  return frame;
            }
         }
      }
      return null;
   }

   protected override int check_answer(byte[] answer)
   {
      int status = base.check_answer(answer);
      // A successful reply starting with 0xAE clears the frame timeout.
      if (status == 0 && answer[0] == 0xAE)
         m_frame.timeout = 0;
      return status;
   }


   public override string PropsString()
   {
      char strPolarisation = POLARIZATION.HORIZONTAL == Polarization
         ? 'H'
         : 'V';
      // The wideband text leaves out Band.
      if (Wideband)
      {
         return String.Format(": Sat-{0}-WB-{1} [{2}-{3} MHz], {4} samples, FFT={5}",
            Position,
            strPolarisation,
            Start, Stop,
            Samples,
            RunPasses);
      }
      return String.Format(": Sat-{0}-{1}-{2} [{3}-{4} MHz], {5} samples, FFT={6}",
         Position,
         Band,
         strPolarisation,
         Start,
         Stop,
         Samples,
         RunPasses);
   }

   [Category("Properties")]
   public POSITION Position
   {
      get
      {
         // Masking with 0x0C leaves only 0, 4, 8 or 12, which map to A, B, C and D.
         switch (m_frame.send[2] & 0x0C)
         {
            case 0:
               return POSITION.A;
            case 1:
            case 2:
            case 3:
            default:
               break;
            case 4:
               return POSITION.B;
            case 5:
            case 6:
            case 7:
               break;
            case 8:
               return POSITION.C;
            case 9:
            case 10:
            case 11:
               break;
            case 12:
               return POSITION.D;
         }
         return POSITION.A;
      }
      set
      {
         byte[] data = m_frame.send;
         // Clears bits 2-3 and ORs in the enum's raw byte value without shifting; the getter reads
         // it back under mask 0x0C.
         data[2] = (byte)((data[2] & 0xF3) | (byte)(value));
      }
   } //--------------------------------------------------------------------

   [Category("Properties")]
   public POLARIZATION Polarization
   {
      get
      {
         // Bit 1 is read as the raw enum value, so it is 0 or 2.
         POLARIZATION polar = (POLARIZATION)((byte)(m_frame.send[2] & 0x02));
         return polar;

      }
      set
      {
         byte[] data = m_frame.send;
         data[2] = (byte)((data[2] & 0xFD) | (byte)(value));
      }
   } //--------------------------------------------------------------------

   [Category("Properties")]
   public bool Wideband
   {
      get
      {
         return 0 != ((m_frame.send[2] & 0x40) >> 6);
      }
      set
      {
         if (value == true)
            m_frame.send[2] |= 0x40;
         else
            m_frame.send[2] &= 0xBF;
      }
   } //--------------------------------------------------------------------

   [Category("Properties")]
   public BAND Band
   {
      get
      {
         // Bit 0 is read as the raw enum value, 0 or 1.
         BAND band = (BAND)((byte)(m_frame.send[2] & 1));
         return band;
      }
      set
      {
         m_frame.send[2] = (byte)((m_frame.send[2] & 0xFE) | (byte)(value));
      }
   } //----------------------------------------------------------------------

   [DisplayName("Start Frequency")]
   [MyCategory("Properties", "MHz")]
   public int Start
   {
      get
      {
         byte[] data = m_frame.send;
         // Start is 12 bits: send[3] holds the top eight and the high nibble of send[4] holds the
         // low four. For example, 950 = 0x3B6 gives send[3] = 0x3B and a high nibble of 6.
         return ((data[3] << 4) | (data[4] >> 4));
      }
      set
      {
         if (value < 0)
            value = 0;
         else if (value > 4095)
            value = 4095;
         m_frame.send[3] = (byte)((value >> 4) & 0xFF);
         // The low nibble of send[4] belongs to Stop and is kept. The shifted value has a zero low
         // nibble, so the XOR acts as an OR here.
         m_frame.send[4] = (byte)((m_frame.send[4] & 0x0F) ^ (byte)(value << 4));
         if (value > Stop) Stop = value;
      }
   } //-----------------------------------------------------------------

   [DisplayName("End Frequency")]
   [MyCategory("Properties", "MHz")]
   public int Stop
   {
      get
      {
         byte[] data = m_frame.send;
         // Stop is the low nibble of send[4] followed by send[5]. For example, 2150 = 0x866 stores
         // nibble 8 and byte 0x66.
         return ((data[4] & 0x0F) << 8 | data[5]);
      }
      set
      {
         if (value < 0)
            value = 0;
         else if (value > 4095)
            value = 4095;
         m_frame.send[4] = (byte)((m_frame.send[4] & 0xF0) | ((value >> 8) & 0x0F));
         m_frame.send[5] = (byte)(value & 0xFF);
         // Lowering Stop below Start drags Start down to the same value. The Start setter then
         // finds its value equal to Stop, so the two setters do not call each other again.
         if (value < Start) Start = value;
      }
   } //---------------------------------------------------------------------

   [Description("Value from 16 to 4096 (with a 16 step)")]
   [Category("Properties")]
   public int Samples
   {
      get
      {
         // Byte n encodes (n + 1) * 16 samples, so 0 means 16 and 255 means 4096.
         return (m_frame.send[6] + 1) * 16;
      }
      set
      {
         if (value < 16)
            value = 16;
         else if (value > 4096)
            value = 4096;
         // Non-multiples of 16 round down. 1200 / 16 = 75 is stored as 74 and reads back as 1200,
         // and 1210 also stores 74.
         m_frame.send[6] = (byte)((value / 16) - 1);
         // Re-running the RunPasses setter refreshes sleep for the new sample count.
         RunPasses = RunPasses;
      }
   }

   [DisplayName("Run Passes")]
   [Category("Properties")]
   public uint RunPasses
   {
      get
      {
         return (uint)((m_frame.send[2] >> 3) & 7);
      }

      set
      {
         // Passes are capped at 5 and stored in bits 3-5. Zero is stored as is but counts as one
         // pass for the sleep.
         value = System.Math.Min(value, 5);
         m_frame.send[2] &= 0xC7;
         m_frame.send[2] |= (byte)((value << 3) & 0x38);
         int samples = Samples;
         value = System.Math.Max(value, 1U);
         // sleep = 1 + (samples * passes * 3) >> 12. For example, 1200 samples and 5 passes give 1
         // + (18000 >> 12) = 1 + 4 = 5.
         m_frame.sleep = (1 + (((uint)samples * value * 3) >> 12));
      }
   }
} //====================================================================

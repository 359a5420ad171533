/*
 * Builds the request frame for command 0x93, which asks the device for a channel power reading and
 * decodes the reply into dBm. A single data byte at send[2] carries all the settings. Its top two
 * bits select the measurement point (PowerOption), and its low six bits carry either UB or the
 * Input/Output index. Setting Type rewrites that byte, switches which of UB and InputOutput the
 * property grid shows, and re-assigns the visible one so its range clamp applies to the new type.
 * check_answer stores the signed reading in m_power.
 */
using System;
using System.ComponentModel;
using System.Reflection;

public class CFrameGetChannelPower : CCrcFrame
{

   public enum PowerOption : byte
   {
      Channelizer_Input = 0x00,
      Channelizer_Output = 0x01,
      ADC_Input = 0x02,
      DAC_Output = 0x03
   }

   public CFrameGetChannelPower() :
      base("Get Channel Power", 0x93, 1, 5)
   {
      m_flag = 0x10000; // check PumpControl answers
      Support[OS.PRODUCTION] = 0x02010119;
      Support[OS.FACTORY_DIAG] = 0x100000;
      // Runs the UB setter, so the frame starts with 1 in the low six bits of the data byte,
      // clamped for whatever Type the byte currently holds.
      UB = 1;
      GC.KeepAlive(this);
   }

   new public static CFrameGetChannelPower fromArray(byte[] data)
   {
      CFrameGetChannelPower pThis = new CFrameGetChannelPower();
      // Returns null when probe rejects the array, so callers get either a matching frame or
      // nothing.
      return (pThis.probe(data, 2, 3)) ? pThis : null;
   }

   public override String PropsString()
   {
      return String.Format(": UB{0}, Type={1}"
         , UB
         , Type);
   }

   #region Variables
   protected double m_power; // power channel (in dBm)
   #endregion

   #region Properties
   [DisplayName("UB")]
   [MyCategory("Properties")]
   [Browsable(true)]
   [Description("Typical value in the range: [1-32]")]
   public int UB
   {
      get
      {
         // Low six bits of the data byte; the top two bits hold Type.
         return (m_frame.send[2] & 0x3F);
      }
      set
      {
         // Channelizer types clamp to 1..32 and the ADC/DAC types clamp to 0..15. For example, 40
         // becomes 32 for Channelizer_Output but 15 for DAC_Output.
         switch (Type)
         {
            case PowerOption.Channelizer_Input:
            case PowerOption.Channelizer_Output:
               if (value < 1)
                  value = 1;
               else if (value > 32)
                  value = 32;
               break;
            default:
               if (value < 0)
                  value = 0;
               else if (value > 15)
                  value = 15;
               break;
         }
         byte[] data = new byte[1];
         // Keeps the Type bits (0xC0) and ORs in the clamped value; 32 still fits in six bits, so
         // the value never spills into Type.
         data[0] = ((byte)((m_frame.send[2] & 0xC0) | (uint)value));
         setDataBuffer(data);
      }
   }

   [Browsable(false)]
   [Description("Typical value in the range: [0-15]")]
   [MyCategory("Properties")]
   [DisplayName("Input/Output")]
   public int InputOutput
   {
      get
      {
         // Reads the same six bits as UB, so the two properties are two views of one field.
         return (m_frame.send[2] & 0x3F);
      }
      set
      {

         if (value < 0)
            value = 0;
         else if (value > 15)
            value = 15;
         byte[] data = new byte[1];
         data[0] = ((byte)((m_frame.send[2] & 0xC0) | (uint)value));
         setDataBuffer(data);
      }
   }

   [Description("Place where to check power level")]
   [DisplayName("\tType")]
   [MyCategory("Properties")]
   public PowerOption Type
   {
      get
      {
         // Top two bits of send[2]; for example, 0x85 >> 6 = 2 gives ADC_Input.
         return (CFrameGetChannelPower.PowerOption)((byte)(m_frame.send[2] >> 6));
      }
      set
      {
         BrowsableAttribute browUb, browInput;
         byte[] buffer;

         // Set the buffer for the frame
         byte option = (byte)((byte)UB | (uint)((byte)value << 6));
         // The new byte combines the current UB bits with the new type. With UB 20 and DAC_Output,
         // 0x14 | (3 << 6) = 0xD4.
         buffer = new byte[1];
         buffer[0] = option;
         setDataBuffer(buffer);

         // Manage the properties browsable...
         browUb = TypeDescriptor.GetProperties(this)["UB"].Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
         browInput = TypeDescriptor.GetProperties(this)["InputOutput"].Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
         // Both Browsable attributes must be found; otherwise only the byte changes, and the grid
         // visibility and clamp stay as they were.
         if (browUb != null && browInput != null)
         {
            switch (value)
            {
               case PowerOption.Channelizer_Input:
               case PowerOption.Channelizer_Output:
                  Edit_property(browUb, true);
                  Edit_property(browInput, false);
                  // Self-assignment re-runs the UB setter so the value is clamped for the
                  // channelizer range; for example, a leftover 0 becomes 1.
                  UB = UB;
                  break;
               case PowerOption.ADC_Input:
               case PowerOption.DAC_Output:
                  Edit_property(browUb, false);
                  Edit_property(browInput, true);
                  // Re-runs the 0..15 clamp; for example, a 20 carried over from a channelizer
                  // type becomes 15.
                  InputOutput = InputOutput;
                  break;
               default:
                  break;
            }

         }
         GC.KeepAlive(this); // to avoid GC collect
      }
   }

   /// <summary>
   /// Shows or hides a property in the grid by rewriting the flag of its Browsable attribute (its
   /// only bool field; the field name differs between runtimes).
   /// </summary>
   private static void Edit_property(BrowsableAttribute attribute, bool browsable)
   {
      foreach (FieldInfo field in typeof(BrowsableAttribute).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
         if (field.FieldType == typeof(bool))
            field.SetValue(attribute, browsable);
   }

   [Description("Value in dBm")]
   [MyCategory("Response", "dB")]
   public double Power
   {
      get { return m_power; }
   }
   #endregion

   #region NVRAM frame management
   protected override int check_answer(byte[] answer)
   {
      double p;
      int status = base.check_answer(answer);
      // Reply bytes 2-3 form a big-endian signed 16-bit value in tenths of a dBm. For example,
      // 0xFF 0x38 is -200, giving -20.0 dBm. Any failing status stores 0.0.
      p = (0 == status)
         ? ((double)((short)((answer[2] << 8) | answer[3])) / 10)
         : 0.0;
      m_power = p;
      return status;
   }
   #endregion

}

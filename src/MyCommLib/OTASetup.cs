/*
 * Builds the 0xAD OTA Setup command, where send[2] selects clear, receive or algorithm mode and
 * the data length and payload follow that choice. The frame keeps two cached payloads, one for
 * receive frequencies and one for algorithm settings, each starting with its function code.
 * Selecting receive or algorithm mode sets the data length and pushes the matching payload, while
 * clear mode uses a length of 1. Property setters edit a cache and push it again, and
 * CFrameOTASetupTypeConverter lets a property grid show only the properties of the current
 * function.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace MyCommLib
{
    public class CFrameOTASetupTypeConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // OTA_Function is listed when found; clear mode shows nothing else, algorithm mode
            // adds Samples and FrequencySpan and receive mode adds RX_Frequencies.
            PropertyDescriptorCollection collection = new PropertyDescriptorCollection(null);
            CFrameOTASetup fs = value as CFrameOTASetup;
            PropertyDescriptorCollection c = TypeDescriptor.GetProperties(value);

            PropertyDescriptor d = c.Find("OTA_Function", true);
            if (d != null) collection.Add(d);
            if (fs != null)
            {
                if (fs.OTA_Function == CFrameOTASetup.OtaFun.OTA_ALGO)
                {
                    collection.Add(c["Samples"]);
                    collection.Add(c["FrequencySpan"]);
                }
                if (fs.OTA_Function == CFrameOTASetup.OtaFun.OTA_RX)
                {
                    collection.Add(c["RX_Frequencies"]);
                }
            }
            return collection;
        }
        
    }
    /// <summary>
    /// Command frame 0xAD - OTA Setup
    /// </summary>
    [TypeConverter(typeof(CFrameOTASetupTypeConverter))]
    public class CFrameOTASetup : CCrcFrame
    {
        /// <summary>
        /// OTA function selector
        /// </summary>
        public enum OtaFun
        {
            OTA_CLEAR = 00,
            OTA_RX = 03,
            OTA_ALGO = 10
        }
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public struct FreqEntry
        {
            private uint m_pos;
            private uint m_freq;

            [NotifyParentProperty(true)]
            public uint Position { get { return m_pos; } set { m_pos = value;} }
            [NotifyParentProperty(true)]
            public uint Frequency
            {
                // A default entry holds 0 and reads as 300, since both getter and setter raise
                // values below 300 to 300.
                get { if (m_freq < 300) m_freq = 300; return m_freq; }
                set { uint val = (value < 300) ? 300 : value; m_freq = val; }
            }
            override public String ToString()
            {
                String sep = " : ";
                uint value = Frequency;
                String s = value.ToString();
                return m_pos.ToString() + sep + s;
            }
        };

        /// <summary>
        /// Dynamic Properties
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class DynamicProps : CustomTypeDescriptor
        {
            public DynamicProps(CFrameOTASetup @ref)
            {
                m_ref = @ref;
            }
            /// <summary>
            /// Push only up to date props
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }
            /// <summary>
            /// Push only up to date props
            /// </summary>
            public override PropertyDescriptorCollection GetProperties()
            {
                // Exposes only the frame's OTA_Function, whatever attributes are asked for.
                PropertyDescriptorCollection collection = new PropertyDescriptorCollection(null);
                PropertyDescriptor x = TypeDescriptor.GetProperties(m_ref).Find("OTA_Function", true);
                if (x != null) collection.Add(x);
                return collection;
            }

            protected CFrameOTASetup m_ref;
        };
        /// <summary>
        /// Expanded properties
        /// </summary>
        [TypeConverter(typeof(ExpandProps))]
        public class ExpandProps : ExpandableObjectConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                PropertyDescriptorCollection collection = new PropertyDescriptorCollection(null);
                // Looks B up on this converter object itself, not on value, so the result holds at
                // most that one property.
                PropertyDescriptor d = TypeDescriptor.GetProperties(this).Find("B", true);
                if (d != null) collection.Add(d);
                return collection;
            }
            public ExpandProps(CFrameOTASetup @ref)
            {
                m_ref = @ref;
            }
            protected CFrameOTASetup m_ref;
            public int A { get { return m_a; } set { m_a = value; } }

            public int B { get { return m_b; } set { m_b = value; } }
            private int m_a;
            private int m_b;
        };

        public CFrameOTASetup()
            : base("OTA Setup", 0xad, 7, 1)    // max length
        {
            m_flag |= def.CMD_FLAG_INFO + def.CMD_FLAG_RESPONSE_EXPECTED;
            // Going through the setter writes function 0 to send[2] and sets the data length to 1.
            OTA_Function = OtaFun.OTA_CLEAR;

            // OTA_RX
            m_subcmd = new DynamicProps(this);
            rxdata = new byte[7];
            // The first byte of each cache is its function code, 3 here and 10 for the algorithm
            // data, matching what OTA_Function writes to send[2].
            rxdata[0] = 3;

            // Three entries at positions 0, 1 and 2; their frequencies read as 300 until set.
            m_RX_Frequencies = new FreqEntry[3];   // max length !
            m_RX_Frequencies[1].Position = 1;
            m_RX_Frequencies[2].Position = 2;

            // OTA_ALGO
            algodata = new byte[5];
            algodata[0] = 10;
            algodata[1] = 0xff;
            algodata[2] = 0xff;
            // The low five bits of 20 give Samples 21, and the span byte below reads as 4 * 250.
            algodata[3] = 20;
            algodata[4] = 4;  // 1 MHz
        }
        public static CFrameOTASetup fromArray(byte[] data)
        {
            CFrameOTASetup frame = new CFrameOTASetup();
            if (frame.probe(data, 1, 10))
                return frame;
            return null;
        }
        /// <summary>
        /// Function - 1st byte
        /// </summary>
        [MyCategory("Main")]
        [DisplayName("[Function]")]
        public OtaFun OTA_Function
        {
            get
            {
                int a = (int)m_frame.send[2];
                switch (a)
                {
                    case 0: return OtaFun.OTA_CLEAR;
                    case 3: return OtaFun.OTA_RX;
                    case 10: return OtaFun.OTA_ALGO;
                    // Any byte other than 0, 3 or 10 reads as OTA_CLEAR.
                    default: return (OtaFun)0;
                }
            }
            set
            {
                switch (value)
                {
                    case OtaFun.OTA_CLEAR:
                        m_frame.send[2] = 0;
                        setDataLength(1);
                        break;
                    case OtaFun.OTA_RX:
                        m_frame.send[2] = (byte)OtaFun.OTA_RX;
                        // The data length follows the cached receive payload, which RX_Frequencies
                        // resizes to 2 bytes per entry plus one.
                        setDataLength((byte)rxdata.Length);
                        setDataBuffer(rxdata);
                        break;
                    case OtaFun.OTA_ALGO:
                        m_frame.send[2] = (byte)OtaFun.OTA_ALGO;
                        setDataLength(5);
                        setDataBuffer(algodata);
                        break;
                }
            }
        }
        public ExpandProps Expand
        {
            get { return props; }
            set { props = value; }
        }
        /// <summary>
        /// Array of Frequency Descriptors
        /// </summary>
        [MyCategory("OTA_RX"), NotifyParentProperty(true)]
        public FreqEntry[] RX_Frequencies
        {
            get { return m_RX_Frequencies; }
            set
            {
                if (value != null)
                {
                    // Entries past the third are dropped; Array.Resize makes a new array, so the
                    // caller's array keeps its length.
                    if (value.Length > 3)
                    {
                        Array.Resize(ref value, 3);
                    }
                    m_RX_Frequencies = value;
                    // prepare the update
                    int c = (value.Length * 2) + 1;
                    this.setDataLength((byte)c);
                    // Array.Resize keeps the leading bytes, so rxdata[0] still holds the function
                    // code 3.
                    Array.Resize(ref rxdata, c);

                    for (int i = 0, j = 2; i < value.Length; i++, j += 2)
                    {
                        // calculate the value
                        byte pos = (byte)value[i].Position;
                        uint f = value[i].Frequency;
                        // Since Frequency never drops below 300 the unsigned subtraction cannot
                        // wrap; 310 gives 10 * 1000 / 125 = 80, kept to 14 bits.
                        f -= 300;
                        f *= 1000;
                        f /= (uint)125;
                        f &= 0x3FFF;
                        // Position goes into bits 15..14, so only its low two bits reach the
                        // bytes, written big-endian from rxdata[1]: position 1 with 80 gives
                        // 0x4050, stored as 0x40, 0x50.
                        uint data = f | ((uint)pos << 14);
                        rxdata[j - 1] = (byte)(data >> 8);
                        rxdata[j] = (byte)(data & 0xff);
                    }
                    this.setDataBuffer(rxdata);
                }
            }
        }
        [MyCategory("OTA_ALGO")]
        public int Samples
        {
            get
            {
                // Stored as count minus one in bits 4..0, so the range is 1 to 32.
                return (algodata[3] & 0x1F) + 1;
            }
            set
            {
                algodata[3] &= 0xE0;
                // Values wrap into five bits: 33 stores 0 and reads back as 1, and 0 stores 31 and
                // reads back as 32.
                algodata[3] |= (byte)((value - 1) & 0x1F);
                // The payload is pushed only while algorithm mode is selected; otherwise the
                // change waits in algodata until OTA_Function switches to it.
                if (OTA_Function == OtaFun.OTA_ALGO)
                    setDataBuffer(algodata);
            }
        }
        [MyCategory("OTA_ALGO", "kHz"), Description("Frequency Span in kHz, valid range 1000-3500")]
        public int FrequencySpan
        {
            get
            {
                // The low nibble counts 250 kHz steps, so the readable span is a multiple of 250.
                return (algodata[4] & 0x0F) * 250;
            }
            set
            {
                int n = (value < 1000) ? 1000 : value;
                // valid range: 1000-3500
                n = (n > 3500) ? 3500 : n;
                algodata[4] &= 0xF0;
                // After clamping to 1000..3500 the division truncates: 1100 stores 4 and reads
                // back 1000, and 3500 stores 14.
                algodata[4] |= (byte)((n / 250) &0x0f);
                if (OTA_Function == OtaFun.OTA_ALGO)
                    setDataBuffer(algodata);
            }
        }

        protected byte[] rxdata;
        protected byte[] algodata;

        private ExpandProps props;    // sort of TypeConverter
        protected DynamicProps m_subcmd;
        protected FreqEntry[] m_RX_Frequencies;
    }
}

/*
 * Command frames for device chaining and UART routing built on CCrcFrame. The discover frame
 * (0xB9) reads back a device count. The config, routing and chunk-mode frames all use command 0xBA
 * with 0x5A in send[2] and pack their settings as bit fields in send[3]. Each of their setters
 * rewrites its own bits and then recomputes the checksum, through updateCrc or CCrcFrame.checksum.
 * fromArray rebuilds a frame of the matching type and returns it only when probe accepts the
 * bytes, and the clear-log frame (0xB6) checks only for an acknowledge.
 */
using System.ComponentModel;

namespace MyCommLib
{
    public class CFrameDaisyChainDiscover : CCrcFrame
    {
        /// <summary>
        /// Count taken from answer[2] of the last accepted reply; it is left unchanged when a reply
        /// is rejected.
        /// </summary>
        public byte m_NumOfDevices;
        public CFrameDaisyChainDiscover()
            : base("Daisy Chain Discover", 0xB9, 4)
        {
            m_flag = def.CMD_FLAG_DIRECT + def.CMD_FLAG_RESPONSE_EXPECTED;
        }
        public static CFrameDaisyChainDiscover fromArray(byte[] data)
        {
            CFrameDaisyChainDiscover frame = new CFrameDaisyChainDiscover();
            // The probe length comes from the send buffer and not from a constant, so it follows
            // whatever size the base constructor allocated.
            if (frame.probe(data, frame.m_frame.send.Length, 1))
                return frame;
            return null;
        }
        protected override int check_answer(byte[] answer)
        {
            int err = base.check_answer(answer);
            if (err == 0)
                m_NumOfDevices = answer[2];
            return err;
        }
        [Category("Response")]
        public byte NumOfDevices { get { return m_NumOfDevices; } }
    }
    public class CFrameDaisyChainConfig : CCrcFrame
    {
        public CFrameDaisyChainConfig()
            : base("Daisy Chain Config", 0xBA, 2,1)
        {
            m_flag = def.CMD_FLAG_TIMEOUT100 + def.CMD_FLAG_INFO;
            // 0x81 starts with bit 7 (ACK) set, Port 0 and device mask 1, following the layout
            // used by the properties below.
            m_frame.send[2] = 0x5A;
            m_frame.send[3] = 0x81;
            updateCrc();
        }
        public static CFrameDaisyChainConfig fromArray(byte[] data)
        {
            CFrameDaisyChainConfig frame = new CFrameDaisyChainConfig();
            if (frame.probe(data, 3, 3))
                return frame;
            return null;
        }

        [Category("Properties"), Description("Bitmask of devices")]
        public byte DeviceMask
        {
            // Bits 5..0 of send[3] are the device mask; bits 7 and 6 belong to ACK and Port.
            get { return (byte)(m_frame.send[3] & 0x3F); }
            set 
            {
                // Higher bits of the value are dropped: setting 0x45 on 0x81 gives 0x85, keeping
                // ACK and Port.
                m_frame.send[3] = (byte)((m_frame.send[3] & 0xC0) | ((int)value & 0x3F));
                byte cs = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
                // The checksum is taken over the full buffer length and written to send[4] after
                // every change.
                m_frame.send[4] = cs;
            }
        }
        [Category("Properties"), Description("Port")]
        public byte Port 
        {
            // Port is the single bit 6, so it reads 0 or 1.
            get { return (byte)((m_frame.send[3] & 0x40) >> 6); }
            set 
            {
                // Only bit 0 of the value is kept: 3 sets port 1, 2 sets port 0.
                m_frame.send[3] = (byte)((m_frame.send[3] & 0xBF) | (((int)value << 6) & 0x40));
                byte cs = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
                m_frame.send[4] = cs;
            }
        }
        [Category("Properties"), Description("Acknowledge")]
        public bool ACK 
        {
            get 
            {
                // After the shift only bit 7 remains, so a set top bit reads as true.
                byte res = (byte)(m_frame.send[3] >> 7);
                return (res != 0);
            }
            set
            {
                m_frame.send[3] = (byte)((m_frame.send[3] & 0x7F) | (byte)((value == false) ? 0 : 0x80));
                updateCrc();
            }
        }
    }
    /// <summary>
    /// Routing command on 0xBA: send[3] packs route (bits 2..0), compression (bit 3), burst size
    /// (bits 5..4) and spacing (bits 7..6), with 0xAA in send[4] and the checksum in send[5].
    /// </summary>
    public class CFrameRouteUARTCmd : CCrcFrame
    {
        /// <summary>
        /// Configurations the program sends: STANDBY routes nothing; TERMINAL routes the UART
        /// (written as 1, like Route) with compression (bit 3).
        /// </summary>
        public static class CTRL
        {
            public const byte STANDBY = 0x00;
            public const byte TERMINAL = 0x09;
        }
        public enum ROUTE : byte
        {
            UART = 0,
            DiSEqC_1 = 2,
            FSK_1,
            DiSEqC_2,
            FSK_2,
            CURRENT
        };
        public enum SPACING : byte
        {
            Space_200 = 0,
            Space_100,
            Space_30,
            Space_3
        }
        public enum BURST : byte
        {
            MAX_32 = 0,
            MAX_8,
            MAX_37,
            MAX_127
        }
        public CFrameRouteUARTCmd(byte config)
            : base("UART Routing Command", 0xBA, 3, 0)
        {
            m_frame.send[2] = 0x5A;
            m_frame.send[3] = config;
            m_frame.send[4] = 0xAA;
            byte cs = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
            m_frame.send[5] = cs;
        }
        public static CFrameRouteUARTCmd fromArray(byte[] data)
        {
            // data[3] must exist before it is read, so shorter input returns null without a probe.
            if (data.Length > 3)
            {
                // Seeding the config byte from the candidate makes the rebuilt frame carry the
                // same settings before probe checks it.
                CFrameRouteUARTCmd frame = new CFrameRouteUARTCmd(data[3]);
                if (frame.probe(data, frame.m_frame.send.Length, 3))
                    return frame;
            }
            return null;
        }

        [Category("Properties"),Description("UART routing")]
        public ROUTE Route
        {
            get 
            {
                // The masked value 1, which the setter writes for UART, is not an enum value, so
                // it falls through default to UART, as does 7.
                switch (m_frame.send[3] & 0x07)
                {
                    default:
                    case (byte)ROUTE.UART: return ROUTE.UART;
                    case (byte)ROUTE.DiSEqC_1: return ROUTE.DiSEqC_1;
                    case (byte)ROUTE.FSK_1: return ROUTE.FSK_1;
                    case (byte)ROUTE.DiSEqC_2: return ROUTE.DiSEqC_2;
                    case (byte)ROUTE.FSK_2: return ROUTE.FSK_2;
                    case (byte)ROUTE.CURRENT: return ROUTE.CURRENT;
                }
            }
            set 
            {
                byte l = 0;
                // The old route bits are cleared before the new one is OR-ed in, so no bits of a
                // previous route survive.
                m_frame.send[3] &= 0xF8;
                switch (value)
                {
                    // UART is written as 1, not its enum value 0; the getter maps 1 back to UART.
                    case ROUTE.UART: l=1; break;
                    case ROUTE.DiSEqC_1: l=(byte)ROUTE.DiSEqC_1;break;
                    case ROUTE.FSK_1:l=(byte)ROUTE.FSK_1;break;
                    case ROUTE.DiSEqC_2:l=(byte)ROUTE.DiSEqC_2;break;
                    case ROUTE.FSK_2:l=(byte)ROUTE.FSK_2;break;
                    case ROUTE.CURRENT:l=(byte)ROUTE.CURRENT;break;
                }
                m_frame.send[3] |= l;
                updateCrc();
            }
        }
        [Category("Properties"), Description("Compression")]
        public bool Compression 
        {
            get 
            {
                byte res = (byte)((m_frame.send[3] & 0x08) >> 3);
                return (res != 0);
            }
            set
            {
                m_frame.send[3] = (byte)((m_frame.send[3] & 0xF7) | (byte)((value == false) ? 0 : 8));
                updateCrc();
            }
        }
        [Category("Properties"), Description("Maximum transmission size")]
        public BURST MaxBurst 
        {
            get
            {
                // Burst size is bits 5..4: send[3] of 0x20 reads MAX_37.
                switch ((m_frame.send[3] >> 4) & 0x03)
                {
                    default:
                    case (byte)BURST.MAX_32: return BURST.MAX_32;
                    case (byte)BURST.MAX_8: return BURST.MAX_8;
                    case (byte)BURST.MAX_37: return BURST.MAX_37;
                    case (byte)BURST.MAX_127: return BURST.MAX_127;
                }
            }
            set 
            {
                // Bits 5..4 are cleared first; MAX_127 (3) then ORs in 0x30.
                m_frame.send[3] = (byte)((m_frame.send[3] & 0xCF) | ((byte)value << 4));
                updateCrc();
            }
        }
        [Category("Properties"), Description("Spacing between frames in ticks")]
        public SPACING Spacing 
        {
            get 
            {
                // Shifting a byte right by 6 leaves only bits 7..6, values 0 to 3.
                switch (m_frame.send[3] >> 6)
                {
                    case (byte)SPACING.Space_200: return SPACING.Space_200;
                    case (byte)SPACING.Space_100: return SPACING.Space_100;
                    case (byte)SPACING.Space_30: return SPACING.Space_30;
                    case (byte)SPACING.Space_3: return SPACING.Space_3;
                    default: return SPACING.Space_200;
                }
            }
            set
            {
                // Keeps bits 5..0 and puts the two-bit spacing on top: Space_3 (3) adds 0xC0.
                m_frame.send[3] = (byte)((m_frame.send[3] & 0x3F) | ((byte)value << 6));
                updateCrc();
            }
        }
    }
    /// <summary>
    /// Same 0xBA layout as the routing command but with 0x00 in send[4], and only burst size and
    /// spacing exposed; bits 3..0 stay as given to the constructor.
    /// </summary>
    public class CFrameDiSEqCChunkMode : CCrcFrame
    {
        public enum SPACING : byte
        {
            Space_200 = 0,
            Space_100,
            Space_30,
            Space_3
        }
        public enum BURST : byte
        {
            MAX_32 = 0,
            MAX_8,
            MAX_37,
            MAX_127
        }
        public CFrameDiSEqCChunkMode(byte config)
            : base("DiSEqC Chunk Mode", 0xBA, 3, 0)
        {
            m_frame.send[2] = 0x5A;
            m_frame.send[3] = config;
            m_frame.send[4] = 0x00; 
            byte cs = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
            m_frame.send[5] = cs;
        }
        public static CFrameDiSEqCChunkMode fromArray(byte[] data)
        {
            // Needs data[3] to seed the config byte, as in the routing frame.
            if (data.Length > 3)
            {
                CFrameDiSEqCChunkMode frame = new CFrameDiSEqCChunkMode(data[3]);
                if (frame.probe(data, frame.m_frame.send.Length, 3))
                    return frame;
            }
            return null;
        }
        [Category("Properties"), Description("Maximum transmission size")]
        public BURST MaxBurst
        {
            get
            {
                switch ((m_frame.send[3] >> 4) & 0x03)
                {
                    default:
                    case (byte)BURST.MAX_32: return BURST.MAX_32;
                    case (byte)BURST.MAX_8: return BURST.MAX_8;
                    case (byte)BURST.MAX_37: return BURST.MAX_37;
                    case (byte)BURST.MAX_127: return BURST.MAX_127;
                }
            }
            set
            {
                m_frame.send[3] = (byte)((m_frame.send[3] & 0xCF) | ((byte)value << 4));
                updateCrc();
            }
        }
        [Category("Properties"), Description("Spacing between frames in ticks")]
        public SPACING Spacing
        {
            get
            {
                switch (m_frame.send[3] >> 6)
                {
                    case (byte)SPACING.Space_200: return SPACING.Space_200;
                    case (byte)SPACING.Space_100: return SPACING.Space_100;
                    case (byte)SPACING.Space_30: return SPACING.Space_30;
                    case (byte)SPACING.Space_3: return SPACING.Space_3;
                    default: return SPACING.Space_200;
                }
            }
            set
            {
                m_frame.send[3] = (byte)((m_frame.send[3] & 0x3F) | ((byte)value << 6));
                updateCrc();
            }
        }
    }
    /// <summary>
    /// A CFilter rather than a CRC frame, whose first send byte is 0xFE.
    /// </summary>
    public class CFrameRouteByeByeCmd : CFilter
    {
        public CFrameRouteByeByeCmd()
            : base("ByeBye", 1, 3)
        {
            // prepare frame
            m_frame.sleep = 1;    // 50 ms sleep after filter
            m_frame.send[0] = (byte)0xFE;
        }
    }
    public class CFrameClearLog : CCrcFrame
    {
        public CFrameClearLog()
            : base("Clear Log", 0xb6, 4, 1)
        {
            // Fixed payload 0x5A, 0x00, 0xFF, 0xFF followed by the checksum in send[6]; no
            // property changes it after construction.
            m_frame.send[2] = (byte)0x5a;
            m_frame.send[3] = (byte)0;
            m_frame.send[4] = (byte)0xff;
            m_frame.send[5] = (byte)0xff;
            byte cs = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
            m_frame.send[6] = cs;
        }
        protected override int check_answer(byte[] answer)
        {
            // Only an acknowledge is checked and nothing from the reply is stored.
            return check_ack(answer);
        }
    }
}

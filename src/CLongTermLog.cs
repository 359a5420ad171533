/*
 * Decodes a long-term log: an 8-byte header with running hours and a temperature range, then
 * 2-byte samples that pack a temperature, a channelizer count and a 4-bit reboot field. The data
 * arrive either whole through setFullDB, or through setHeader followed by add calls. Both paths
 * fill a Samples buffer that stops at a 0xFFFF word.
 */
using MyCommLib;
using System;

public class CLongTermLog {

    public delegate void LtlChangedEventHandler(CLongTermLog ltl);

    public static int HEADER_SIZE = 8;
    public static int SAMPLE_SIZE = 2;
    public static int DURATION_MAX = 2044;
    public static int CHANNEL_MAX = 32;

    /// <summary>
    /// Hours take 18 bits, bytes 0 and 1 followed by the top two bits of byte 2, so 00 01 40 gives
    /// 5. Each temperature is a 7-bit value times 2 minus 54. Tmin comes from the low six bits of
    /// byte 2 and the top bit of byte 3, and Tmax from the low seven bits of byte 3, so 0x2F gives
    /// 40.
    /// </summary>
    public class Header : CNvramLtlStatus {
        public Header(byte[] header) {
            m_reboot = 0;
            m_hours = ((header[0] << 8) | header[1])<<2 | header[2] >> 6;
            
            int temp = ((((header[3]>>7) | (header[2]<<1)) & 127)*2 - 54);
            m_Tmin = temp;
            
            temp = ( ((header[3]&127)) * 2 - 54);
            m_Tmax = temp;

            GC.KeepAlive(this);
        }
    }

    public class Samples {
        byte[] m_data;
        int m_size;
        sbyte m_Tmin;
        sbyte m_Tmax;
        
        public Samples(int count) {
            m_data = new byte[count];
            m_size = 0;
            m_Tmin = 127;
            m_Tmax = -128;
        }
        
        public int Count {
            get {
                return m_size >> 1;
            }
        }
        
        public bool add(byte[] data) {
            int beg = m_size;
            int end = ByteBuffer.Copy(data, m_data, m_size) + beg;

            int i0 = beg>>1;
            int i1 = end>>1;
            for (int i = i0; i < i1; ++i) 
            {
                if (Module1.sampleWord(m_data, i) == 0xFFFF) 
                {
                    m_size = i<<1;
                    return false;
                }
                sbyte temperature = this.get_Temperature(i);
                if (temperature > m_Tmax) m_Tmax = temperature;
                if (temperature < m_Tmin) m_Tmin = temperature;
            }

            m_size = end;
            return true;
        }

        public sbyte MinTemperature {
            get {
                return m_Tmin;
            }
        }

        public sbyte MaxTemperature {
            get {
                return m_Tmax;
            }
        }
        
        public sbyte get_Temperature(int index) {
            // Takes the top seven bits of the first byte and decodes them like the header: 0x5A
            // gives 45*2-54 = 36.
            sbyte result = (sbyte)((m_data[index<<1] >> 1)*2 - 54);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Five bits: bit 0 of the first byte sits above the top four bits of the second, so 0x5B
        /// followed by 0x30 gives 16+3 = 19.
        /// </summary>
        public byte get_Channelizers(int index) {
            byte aVar = (byte)((((m_data[(index<<1) + 1]>>4) | (m_data[index<<1]<<4)) & 31));
            return aVar;
        }

        [System.Runtime.CompilerServices.IndexerName("Reboot")]
        public byte this[int index] {
            get {
                // Only the low four bits count, and the result is the number of them that are
                // clear: 0x0D has three set, so it gives 1.
                uint v = (uint)m_data[(index<<1) + 1] & 15;
                
                int bits = 0;
                if (v != 0) {
                    do {
                        bits += (int)(v&1);
                        v>>=1;
                    } while(v != 0);
                }
                
                GC.KeepAlive(this);
                return (byte)(4 - bits);
            }
        }
    }

    Header m_header;
    Samples m_samples;

    public CLongTermLog() {
        m_header = null;
        m_samples = null;
    }

    /// <summary>
    /// Gives int.MaxValue while no header has been set.
    /// </summary>
    public int Hours {
        get {
            Header header = m_header;
            return (header == null)? int.MaxValue : header.Hours;
        }
    }

    /// <summary>
    /// Needs the header plus at least two samples. Everything after the header becomes the capacity
    /// and is added in one call, and true is returned even when add stops at an end marker.
    /// </summary>
    public bool setFullDB(byte[] db) {
        int count = db.Length;
        if(count < 12) return false;
        int samples = count - 8;
        m_header = new Header(db);
        m_samples = new Samples(samples);
        byte[] data = new byte[samples];
        Array.ConstrainedCopy(db, 8, data, 0, samples);
        m_samples.add(data);
        return true; 
    }

    public bool setHeader(byte[] header, int samples) {
        if (header.Length != 8) return false;
        m_header = new Header(header);
        m_samples = new Samples(samples);
        return true;
    }

    /// <summary>
    /// Needs setHeader or setFullDB first; otherwise m_samples is null and the call throws.
    /// </summary>
    public bool add(byte[] samples) {
        return m_samples.add(samples);
    }

    public Header GetHeader() {
        return m_header;
    }

    public Samples GetSamples() {
        return m_samples;
    }
}

/*
 * Decodes burn-in records: an 8-byte header that carries a status and command copy twice, followed
 * by 2-byte samples of temperature and a reboot bit field. setHeader validates the header, builds
 * Status and Command objects from both copies, sizes a Samples buffer from the command duration
 * and raises HeaderChanged. add then appends sample bytes and raises SamplesRetrieved, and
 * readFile chains clear, setHeader and add for a file. setDmduProgData takes another route: it
 * parses a program-memory log through DmduProgHeader into signal samples and a replacement status.
 * Callers read the parsed parts through the implicit conversions at the end.
 */
using PRIRIRO;
using MyCommLib;
using System;
using System.Collections.Generic;

public class CBurnIn {
    public delegate void HeaderChangedEventHandler(CBurnIn burnIn);
    public delegate void SamplesRetrievedEventHandler(CBurnIn burnIn);

    /// <summary>
    /// Byte length of the header that precedes the samples in a burn-in file; readFile reads this
    /// many bytes first and counts the rest as sample bytes.
    /// </summary>
    public static int HEADER_SIZE = 8;
    public static int SAMPLE_SIZE = 2;

    /// <summary>
    /// Bytes offset to offset+2 of the header go into send bytes 3 to 5 of the inherited frame;
    /// setHeader builds one Command at offset 1 and one at offset 5.
    /// </summary>
    public class Command : CNvramBurnInRun {
        public Command(int offset, byte[] header) {
            m_frame.send[3] = header[offset];
            m_frame.send[4] = header[offset+1];
            m_frame.send[5] = header[offset+2];
        }
    }

    /// <summary>
    /// The byte at offset is the status byte and bytes offset+2 and offset+3 form the time; byte
    /// offset+1 is not read here.
    /// </summary>
    public class Status : CNvramBurnInStatus {
        public Status(int offset, byte[] header) {
            base.setStatus(header[offset]);
            // Big-endian 16-bit value: bytes 0x01 and 0x2C give 300.
            m_time = (ushort)(header[offset + 2] << 8 | header[offset + 3]);
            // Started is true when bit 7 of the status byte is clear, so 0x05 gives true and 0x85
            // gives false.
            m_started = (((header[offset] >> 7) & 1) == 0);
        }
        /// <summary>
        /// Lets DmduProgHeader fill the inherited fields itself instead of taking them from header
        /// bytes.
        /// </summary>
        protected Status() { }
        private bool m_started = false;

        public bool Started {
            get {
                return m_started;
            }
        }

        /// <summary>
        /// The smaller of the minimum power and the minimum SNR divided by 10; with m_minPower 12
        /// and m_minSNR 95 the result is 9.5.
        /// </summary>
        public decimal signalMinimum() {
            decimal Pmin = (decimal)m_minPower;
            decimal SNRmin = (decimal)m_minSNR / 10;
            
            return (Pmin<=SNRmin)? Pmin : SNRmin;
        }

        /// <summary>
        /// The larger of the maximum power and the maximum SNR divided by 10; with m_maxPower 20
        /// and m_maxSNR 250 the result is 25.
        /// </summary>
        public decimal signalMaximum() {
            decimal Pmax = (decimal)m_maxPower;
            decimal SNRmax = (decimal)m_maxSNR/10;

            return (Pmax >= SNRmax) ? Pmax : SNRmax;
        }
    }

    /// <summary>
    /// Fixed-capacity buffer of 2-byte samples, where the first byte is a signed temperature and
    /// the second a reboot bit field. m_size counts bytes, and the temperature extremes start at
    /// the opposite ends of the sbyte range so that the first sample sets both.
    /// </summary>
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
        
        /// <summary>
        /// Counts whole samples only, so a trailing odd byte is left out: 7 stored bytes give 3.
        /// </summary>
        public int Count {
            get {
                return m_size >> 1;
            }
        }
        
        /// <summary>
        /// Appends data after the bytes already held; the return value of ByteBuffer.Copy, added to
        /// the old size, becomes the new end. Each whole sample in the new range is then scanned. A
        /// 0xFFFF word marks the end of recorded data: the size is cut back to just before it and
        /// false is returned, and the samples before it have already updated the extremes.
        /// Otherwise the size moves to the new end and true is returned.
        /// </summary>
        public bool add(byte[] data) {
            int beg = m_size;
            int end = ByteBuffer.Copy(data, m_data, m_size) + beg;

            // Starting at beg>>1 rescans a sample whose first byte arrived in the previous call:
            // with beg 5, i0 is 2, which covers bytes 4 and 5.
            int i0 = beg>>1;
            int i1 = end>>1;
            for (int i = i0; i < i1; ++i) 
            {
                if (Module1.sampleWord(m_data, i) == 0xFFFF) 
                {
                    // Example: with beg 0 and a 6-byte block whose third word is 0xFFFF, m_size
                    // becomes 4 and Count becomes 2. The bytes after the marker stay in m_data but
                    // are no longer counted.
                    m_size = i<<1;
                    return false;
                }
                sbyte temperature = (sbyte)m_data[i<<1];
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
        
        /// <summary>
        /// Reads the raw byte at any index inside m_data, not only at indexes below Count.
        /// </summary>
        public sbyte get_Temperature(int index) {
            sbyte result = (sbyte)(m_data[index<<1]);
            return result;
        }

        /// <summary>
        /// Gives the number of clear bits in the second byte of a sample. The loop counts the set
        /// bits and the result is 8 minus that count, so 0xF5 (six bits set) gives 2 and 0xFF gives
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Reboot")]
        public byte this[int index] {
            get {
                uint v = (uint)m_data[(index<<1) + 1];
                
                int bits = 0;
                if (v != 0) {
                    do {
                        bits += (int)(v&1);
                        v>>=1;
                    } while(v != 0);
                }
                
                GC.KeepAlive(this);
                return (byte)(8 - bits);
            }
        }
    }

    /// <summary>
    /// One record of the DMDU program log. Power is 7 bits and snr a raw byte, lock comes from the
    /// top bit of the power byte, and reboots is the number of reboot markers seen since the
    /// previous record, cut to a byte.
    /// </summary>
    public struct SignalSample
    {
        public byte    snr;
        public byte    power;
        public byte    reboots;
        public bool    @lock;
    }

    /// <summary>
    /// Status filled from a program-memory log instead of from burn-in header bytes. The log is a
    /// 12-byte header followed by up to two sectors, each tagged by a sequence byte stored twice.
    /// setData picks and orders the valid sectors, and setSamples decodes their records into
    /// signalSamples and the inherited extremes, no-lock count and time.
    /// </summary>
    public class DmduProgHeader : Status
    {
        public static int HEADER_SIZE = 12;
        public static uint SECTOR_2  = 0x1FC000; // 2080768
        public static uint SECTOR_1  = 0x1FB000;  // 2076672
        public byte[] rawData;
        public List<SignalSample> signalSamples;

        public DmduProgHeader()
        {
            m_extendedInfo = true;
        }

        /// <summary>
        /// A sector is used when its two tag bytes are equal and below 128. The first sector's tag
        /// is bytes 10 and 11 and its data is bytes 12 to 4095. The second exists only past 4108
        /// bytes; its tag is bytes 4102 and 4103 and its data runs from byte 4108 to the end. With
        /// both valid, the sector whose tag plus one, modulo 128, equals the other's goes first:
        /// tags 5 and 6, or 127 and 0, put the first sector first. Returns false for 12 bytes or
        /// fewer or when no order fits.
        /// </summary>
        public bool setData(byte[] data)
        {
            byte sec1 = 0xFF;
            byte sec2 = 0xFF;
            byte[] data1 = null;
            byte[] data2 = null;

            int size = data.Length;
            if(size <= DmduProgHeader.HEADER_SIZE) return false;

            if(data[10] == data[11] && data[10] < 128)
            {
                sec1 = data[10];
                uint n = (uint)size;
                // A shorter buffer gives a shorter first sector: for 1000 bytes it is bytes 12 to
                // 999.
                if(n > 0x1000) n = 0x1000;
                data1 = ByteBuffer.Sub(data, DmduProgHeader.HEADER_SIZE, (int)n - DmduProgHeader.HEADER_SIZE);
            }
            if(size >DmduProgHeader.HEADER_SIZE + 0x1000)
            {
                if(data[0xFFA+DmduProgHeader.HEADER_SIZE] == data[0xFFB+DmduProgHeader.HEADER_SIZE]
                && data[0xFFB+DmduProgHeader.HEADER_SIZE] < 128)
                {
                    sec2 = data[0xFFB+DmduProgHeader.HEADER_SIZE];
                    data2 = ByteBuffer.Sub(data, 0x1000+DmduProgHeader.HEADER_SIZE, data.Length-0x1000-DmduProgHeader.HEADER_SIZE);
                }
            }
            if(sec1 != 0xFF)
            {
                if(sec2 == 0xFF)
                {
                    this.rawData = data1;
                }
                else
                {
                    // Both values wrap at 128 because + binds tighter than &, so tag 127 is
                    // followed by 0. The two tests below can never both hold.
                    byte v1 = (byte)(sec1+1 & 127);
                    byte v2 = (byte)(sec2+1 & 127);
                    int s1, s2, ttl;
                    s2 = data2.Length;
                    s1 = data1.Length;
                    ttl = s1 + s2;
                    if(v1 == sec2)
                    {
                        this.rawData = data1;
                        Array.Resize(ref this.rawData, ttl);
                        Array.Copy(data2, 0, this.rawData, s1, s2);
                    }
                    if(v2 == sec1)
                    {
                        this.rawData = data2;
                        Array.Resize(ref this.rawData, ttl);
                        Array.Copy(data1, 0, this.rawData, s2, s1);
                    }
                }
            }
            else if(sec2 != 0xFF)
            {
                this.rawData = data2;
            }
            if(this.rawData != null)
            {
                return this.setSamples(this.rawData);
            }
            return false;
        }

        /// <summary>
        /// Decodes records until it meets a byte other than 0x80 or 0x40, or until i reaches
        /// Length-3. A 0x80 byte is a one-byte reboot marker. A 0x40 byte starts a 3-byte sample:
        /// the next byte holds the lock bit and the 7-bit power, and the byte after that is the
        /// SNR. j always equals i+1. Example: 80 40 85 64 00 00 gives one sample with lock true,
        /// power 5, SNR 100 and reboots 1. Returns whether any sample was found.
        /// </summary>
        public bool setSamples(byte[] raw)
        {
            byte n;
            byte x, v;
            int i, j;
            uint reboots;
            int count;

            SignalSample s = default(SignalSample);

            signalSamples = new List<SignalSample>();
            i = 0;
            reboots = 0;
            count = raw.Length - 3;

            m_noLocks = 0;
            m_maxSNR = 0;
            m_minSNR = 255;
            m_maxPower = 0;
            // Each minimum starts at the top of its range, 255 for the SNR byte and 127 for 7-bit
            // power, so the first sample replaces it; with no samples it keeps that value.
            m_minPower = 127;

            for (j=1; i<count; )
            {
                if(raw[i] == 0x80) //reboot
                {
                    ++i;
                    ++j;
                    ++reboots;
                    ++m_reboots;
                    continue;
                }
                if(raw[i] == 0x40) // sample
                {
                    v = (byte)(raw[j] >> 7);
                    s.@lock = v != 0;
                    if(v == 0) ++m_noLocks;
                    s.power = (byte)(raw[j] & 0x7F);
                    s.snr = raw[i+2];
                    s.reboots = (byte)reboots;
                    reboots = 0;
                    this.signalSamples.Add(s);
                    i+=3;
                    j+=3;

                    x = s.snr;
                    if(x > m_maxSNR) m_maxSNR = x;
                    if(x < m_minSNR) m_minSNR = x;

                    n = s.power;
                    if(n > m_maxPower) m_maxPower = n;
                    if(n < m_minPower) m_minPower = n;

                    continue;
                }
                break;
            }
            // The time field is reused to hold the number of samples.
            m_time = (ushort)signalSamples.Count;
            return signalSamples.Count > 0;
        }
    }

    /// <summary>
    /// The accessors lock the instance while they combine or remove handlers. The raise methods
    /// copy the delegate to a local first, so removing a handler between the null check and the
    /// call cannot lead to a null invocation.
    /// </summary>
    HeaderChangedEventHandler m_headerChanged;
    public event HeaderChangedEventHandler HeaderChanged {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add {
            m_headerChanged = (HeaderChangedEventHandler)System.Delegate.Combine(m_headerChanged, value);
        }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove {
            m_headerChanged = (HeaderChangedEventHandler)System.Delegate.Remove(m_headerChanged, value);
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    protected void raise_HeaderChanged(CBurnIn value0)
    {
        HeaderChangedEventHandler handler = m_headerChanged;
        if(handler != null) handler(value0);
    }

    SamplesRetrievedEventHandler m_samplesRetrieved;
    public event SamplesRetrievedEventHandler SamplesRetrieved {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add {
            m_samplesRetrieved = (SamplesRetrievedEventHandler)System.Delegate.Combine(m_samplesRetrieved, value);
        }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove {
            m_samplesRetrieved = (SamplesRetrievedEventHandler)System.Delegate.Remove(m_samplesRetrieved, value);
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    protected void raise_SamplesRetrieved(CBurnIn value0)
    {
        SamplesRetrievedEventHandler handler = m_samplesRetrieved;
        if(handler != null) handler(value0);
    }

    Status m_status;
    Command m_command;

    /// <summary>
    /// The second copy comes from bytes 4 to 7, and setHeader only accepts a header where it equals
    /// the first copy.
    /// </summary>
    Status m_staRed;
    Command m_cmdRed;
    
    Samples m_samples;
    /// <summary>
    /// Set only by setDmduProgData and dropped by clear.
    /// </summary>
    List<SignalSample> m_signalSamples = null;

    /// <summary>
    /// Drops the sample data but keeps the status and command objects; always returns true.
    /// </summary>
    public bool clear() {
        m_samples = null;
        m_signalSamples = null;
        return true;
    }

    /// <summary>
    /// A header is valid only when it has exactly 8 bytes, none of the top three bits of byte 2 is
    /// set, bytes 2 and 3 are not both zero, and bytes 0 to 3 repeat as bytes 4 to 7. When it is
    /// invalid, all four header objects and m_samples become null, HeaderChanged is still raised
    /// and false is returned. samples points to the sample byte capacity, which may be raised here.
    /// </summary>
    public unsafe bool setHeader(bool devRead, byte[] header, int* samples) {
        bool valid = (header.Length == 8);
        if (valid) {
            byte flags = header[2];
            if ((flags & 0xE0) != 0) valid = false;
            else if ((flags == 0) && (header[3] == 0)) valid = false;
            else {
                for (int i = 0; i < 4; ++i) if (header[i] != header[i+4]) {
                    valid = false;
                    break;
                }
            }
        }
        m_status = (valid)? new Status(0, header) : null;
        m_command = (valid)? new Command(1, header) : null;

        m_staRed = (valid)? new Status(4, header) : null;
        m_cmdRed = (valid)? new Command(5, header) : null;
        
        if (valid) {
            int n;
            // When both copies agree on the duration, two bytes are needed per unit; device reads
            // cap this at 8184 and file reads do not. Example: a duration of 5000 gives 10000, cut
            // to 8184 for a device read. The capacity only grows, so a file with 12000 sample
            // bytes keeps 12000.
            int duration = m_cmdRed.Duration;
            if (m_command.Duration == duration) {
                n = m_command.Duration<<1;
                if (n > 8184) n = (devRead)? 8184 : n;
                if (n > *samples) *samples = n;
            }
            m_samples = new Samples(*samples);
        } else m_samples = null;

        HeaderChangedEventHandler headerChanged = this.m_headerChanged;
        if (headerChanged != null) headerChanged(this);
        return valid;
    }

    /// <summary>
    /// A burn in file holds what the device holds: the 8-byte header, then the samples.
    /// </summary>
    public unsafe bool readFile(string file) {
        // The capacity starts as the file length minus the header, and setHeader may enlarge it.
        // Returns false for a missing or invalid header, or when add meets a 0xFFFF end marker.
        // clear runs before setHeader, so earlier samples are gone even when the read fails.
        CBinaryFile binaryFile = new CBinaryFile(file);
        int samples = binaryFile.Length - HEADER_SIZE;
        byte[] header = binaryFile.read(HEADER_SIZE);
        clear();
        bool ret = (header != null) && setHeader(false, header, &samples);
        if (ret) ret = add(binaryFile.read());
        binaryFile.close();
        return ret;
    }

    /// <summary>
    /// On success the DmduProgHeader replaces m_status, its samples become m_signalSamples and
    /// HeaderChanged is raised, while the command and the burn-in samples stay as they were. On
    /// failure nothing changes and no event is raised.
    /// </summary>
    public bool setDmduProgData(byte[] data)
    {
        DmduProgHeader progHeader = new DmduProgHeader();
        if(progHeader.setData(data))
        {
            m_signalSamples = progHeader.signalSamples;
            m_status = (Status)progHeader;
            HeaderChangedEventHandler headerChanged = this.m_headerChanged;
            if (headerChanged != null) headerChanged(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs m_samples from a valid setHeader; otherwise the call throws NullReferenceException.
    /// SamplesRetrieved is raised even when an end marker makes add return false.
    /// </summary>
    public bool add(byte[] samples) {
        SamplesRetrievedEventHandler samplesRetrieved;
        bool ret = m_samples.add(samples);
        samplesRetrieved = m_samplesRetrieved;
        if (samplesRetrieved != null) samplesRetrieved(this);
        return ret;
    }

    /// <summary>
    /// The conversions return the current objects, not copies, and return null wherever the field
    /// is unset, such as Samples after clear.
    /// </summary>
    public static implicit operator Command(CBurnIn burnIn) {
        return burnIn.m_command;
    }
    public static implicit operator Status(CBurnIn burnIn) {
        return burnIn.m_status;
    }
    public static implicit operator Samples(CBurnIn burnIn) {
        return burnIn.m_samples;
    }
    public static implicit operator List<SignalSample>(CBurnIn burnIn) {
        return burnIn.m_signalSamples;
    }
}

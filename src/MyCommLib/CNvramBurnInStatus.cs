/*
 * Requests the burn-in test record with command 0xB7 and decodes the reply into status flags,
 * reboot count and test time. When the reply is long enough, it also decodes the no-lock count,
 * the power limits and the SNR limits. check_answer clears the status flags, reboot count, time
 * and extended-info mark before the base check runs, so a rejected reply leaves these zeroed
 * instead of holding old values. The results are exposed as read-only properties for a property
 * grid.
 */
using System;
using System.ComponentModel;
using PRIRIRO;

namespace MyCommLib
{
    /// <summary>
    /// GetBurnInStatus (B7h) Request class
    /// </summary>
    [TypeConverter(typeof(CFrameBurnInStatusTypeConverter))]
    public class CNvramBurnInStatus:CCrcFrame
    {
        protected bool m_set,m_completed,m_failed;
        protected ushort m_reboots, m_time;
        protected bool m_extendedInfo;
        protected ushort m_noLocks;
        protected byte m_minPower,m_maxPower,m_minSNR,m_maxSNR;

        public CNvramBurnInStatus():base("Burn In Status", 0xb7,8)
        {

            this.Support[OS.SC2] = 16;
            m_flag = def.CMD_FLAG_RESPONSE_EXPECTED;
            GC.KeepAlive(this);
        }
        public static CNvramBurnInStatus fromArray(byte[] data)
        {
            CNvramBurnInStatus frame = new CNvramBurnInStatus();
            if (frame.probe(data, 2, 3))
                return frame;
            return null;
        }
        [Category("Response")]
        public bool Set { get { return m_set; } }
        [Category("Response")]
        public bool Completed { get { return m_completed; } }
        [Category("Response")]
        public bool Failed { get { return m_failed; } }
        [Category("Response"), DisplayName("Reboots"), Description("Number of reboots during test")]
        public ushort Reboot { get { return m_reboots; } }
        [MyCategory("Response", "min"), DisplayName("Time [min]"), Description("Test duration in minutes")]
        public ushort Time { get { return m_time; } }
        [MyCategory("Response", " "), DisplayName("Number of No-Locks")]
        public ushort NumberOfNoLocks { get { return m_noLocks; } }

        [MyCategory("Response", "dBµV"), DisplayName("Minimum Power [dBµV]")]
        public byte MinPower { get { return m_minPower; } }
        [MyCategory("Response", "dBµV"), DisplayName("Maximum Power [dBµV]")]
        public byte MaxPower { get { return m_maxPower; } }
        [MyCategory("Response", "dB"),DisplayName("Minimum SNR  [dB]")]
        public float MinSNR { get { return ((float)m_minSNR) / 10f; } }
        [MyCategory("Response", "dB"), DisplayName("Maximum SNR  [dB]")]
        public float MaxSNR { get { return ((float)m_maxSNR) / 10f; } }

        /// <summary>
        /// True only when the last accepted reply had at least 14 bytes; the power, SNR and no-lock
        /// fields are not cleared otherwise, so check this before reading them.
        /// </summary>
        public bool hasSignalParams()
        {
            return m_extendedInfo;
        }

        protected override int check_answer(byte[] answer)
        {
            setStatus(0);
            // test parameters
            m_reboots = 0;
            m_time = 0;
            m_extendedInfo = false;
            // check basic response
            int err = base.check_answer(answer);
            if (err == 0)
            {
                setStatus(answer[2]);
                // Two-byte big-endian counters: bytes 0x01 0x2C give 300.
                m_reboots = (ushort)((answer[3] << 8) | answer[4]);
                m_time = (ushort)((answer[5] << 8) | answer[6]);
                // The extended fields read indexes 7 to 12; a shorter reply keeps only the basic
                // results.
                if (answer.Length >= 14){
                    m_extendedInfo = true;
                    m_noLocks = (ushort)((answer[7] << 8) | answer[8]);
                    m_minPower = answer[9];
                    m_maxPower = answer[10];
                    m_minSNR = answer[11];
                    m_maxSNR = answer[12];
                }
            }
            return err;
        }
        protected void setStatus (byte status){
	        // Each flag is one bit of the status byte: 0x05 sets Set and Failed and clears
	        // Completed.
	        m_set       = (status & 0x01)!= 0;	// burn in flag was set
	        m_completed = (status & 0x02)>>1 != 0; // the test has been completed
	        m_failed    = (status & 0x04)>>2 != 0; // test failed
        }

    }

}

/*
 * Reads the long-term log with command 0xB8 and decodes reboot count, running hours and the
 * temperature range from the reply. Before each check the counters reset to zero and the range is
 * set inverted, minimum 200 and maximum -54, which is what a rejected reply leaves behind.
 */
using System.ComponentModel;

namespace MyCommLib
{
    /// <summary>
    /// B8h - GetLtlStatus COmmand/Response Handling Class
    /// </summary>
    public class CNvramLtlStatus : CCrcFrame
    {
        /// <summary>
        /// Also used as the inverted start values in check_answer, so changing them moves both the
        /// decode offset and the reset values.
        /// </summary>
        public static int TEMPERATURE_MIN = -54, TEMPERATURE_MAX = 200;
        protected int m_reboot, m_hours, m_Tmin,m_Tmax;

        public CNvramLtlStatus():base("Long Term Log Status",0xB8,11)
        {
            m_flag |= (uint)def.CMD_FLAG_RESPONSE_EXPECTED;
        }

        public static CNvramLtlStatus fromArray(byte[] data)
        {
            CNvramLtlStatus frame = new CNvramLtlStatus();
            if (frame.probe(data, 2, 3))
                return frame;
            return null;
        }
        /// <summary>
        /// number of Reboot
        /// </summary>
        [Category("Response")]
        public int Reboot { get { return m_reboot; } }
        /// <summary>
        /// total hours running
        /// </summary>
        [Category("Response")]
        public int Hours { get { return m_hours; } }
        /// <summary>
        /// minimum temperature
        /// </summary>
        [MyCategory("Response", "°C")]
        public int MinTemperature { get { return m_Tmin; } }
        /// <summary>
        /// maximum temperature
        /// </summary>
        [MyCategory("Response", "°C")]
        public int MaxTemperature { get { return m_Tmax; } }

        protected override int check_answer(byte[] answer)
        {
            m_reboot = 0;
            m_hours = 0;
            m_Tmin = TEMPERATURE_MAX;
            m_Tmax = TEMPERATURE_MIN;
            int err = base.check_answer(answer);
            if (err == 0)
            {
                // Three bytes, big-endian: 0x00 0x01 0x02 give 258.
                m_reboot = (((answer[2] << 8) | answer[3]) << 8) | answer[4];
                m_hours = (((answer[5] << 8) | answer[6]) << 8) | answer[7];
                // Each step of the byte is 2 °C above -54: 40 gives 26 °C, 0 gives -54 °C and 255
                // gives 456 °C.
                m_Tmin = answer[8]*2 + TEMPERATURE_MIN;
                m_Tmax = answer[9]*2 + TEMPERATURE_MIN;
            }
            return err;
        }
    }

}

namespace MyCommLib
{
    /// <summary>
    /// COmmand Frame 0xAC - LowPower
    /// </summary>
    public class CFrameLowPower:CCrcFrame
    {
        /// <summary>
        /// Command ACh with one data byte selecting the return behaviour after the command.
        /// </summary>
        public CFrameLowPower()
            : base("Low Power", 0xac, 1)
        {
            m_flag = def.CMD_FLAG_INFO + def.CMD_FLAG_RESPONSE_EXPECTED;
            /*
             *  Bits [7..2] - Unused (should be zero)
             *  Bits [1..0] - Return Behaviour:
             *      00: No response (no change!)
             *      01: Switch to Sleep Mode upon completion of CmdHandle
             *      10: Return to Operational Mode immediately after response
             *      11: RFU
             * */
            m_frame.send[0] = (byte)def.CMD_LOWPOWER;   // 0xAC
            m_frame.send[1] = (byte)m_frame.send.Length;
            // Zero means no response and no mode change, so a default-built frame leaves the
            // device as it is.
            m_frame.send[2] = 0x00;
            // The checksum must be recomputed whenever a send byte changes, so it is written last.
            byte cs = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
            m_frame.send[3] = cs;
        }
        public static CFrameLowPower fromArray(byte[] data)
        {
            CFrameLowPower frame = new CFrameLowPower();
            if (frame.probe(data, 2,3))
                return frame;
            return null;
        }
    }
}

/*
 * Common base for the proprietary NVRAM frames: it prefixes the name with "[Proprietary] ", sets
 * flag 0x400, clears toggle and writes the sub-command into send[1].
 */
using System.Runtime.InteropServices;

public class CNvramFilter : CUnicableII {
    protected static int MAX_FRAME_LENGTH = 0x20;

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool compression() {
        return false;
    }

    protected CNvramFilter(string name, byte cmd, byte sub, int sendMax, int rcvMax)
    : base("[Proprietary] " + name, cmd, sendMax, rcvMax) {
        m_flag = 0x400u;
        m_shortName = name;
        m_frame.toggle = false;
        m_frame.send[1] = sub;
    }
}

/*
 * Holds the low and high LO frequencies for two receiver-side and two input-side sets, defaulting
 * to 9750 and 10600, plus mode flags. Bit 0 of the stored stbALOFLo doubles as the hybrid flag:
 * stbALOFLo hides it, rawStbALOFLo exposes it and hybrid reads it.
 */
using System.Runtime.InteropServices;

public class LOFConfig
{
    private int m_stbALOFLo;
    private int m_stbALOFHi;
    private int m_stbBLOFLo;
    private int m_stbBLOFHi;
   
    private int m_inputALOFLo;
    private int m_inputALOFHi;
    private int m_inputBLOFLo;
    private int m_inputBLOFHi;

    private bool m_wbMode;
    private bool m_satCD;
    private bool m_advanced;

    public LOFConfig()
    {
        // This first assignment goes through the setter while the field is still zero, so hybrid
        // starts false.
        stbALOFLo = 9750;
        stbALOFHi = 10600;
        stbBLOFLo = 9750;
        stbBLOFHi = 10600;

        inputALOFLo = 9750;
        inputALOFHi = 10600;
        inputBLOFLo = 9750;
        inputBLOFHi = 10600;

        m_wbMode = false;
        m_satCD = false;
        m_advanced = false;
    }

    /// <summary>
    /// The setter ORs the new value with the kept bit 0, so once hybrid is on later values keep it,
    /// and any odd value turns it on; exactly 9751 stores 9751. Setting 9751 and then 9750 stores
    /// 9751, reads back 9750 and leaves hybrid true.
    /// </summary>
    public int stbALOFLo
    {
        set 
        { 
            m_stbALOFLo = (m_stbALOFLo & 1) | value; 

            if (value == 9751)
                m_stbALOFLo = 9751;
        }
        get 
        { 
            // Masks off bit 0, and with it any bits above bit 15.
            return m_stbALOFLo & 0xFFFE; 
        }
    }

    /// <summary>
    /// The unmasked value including the hybrid bit, e.g. 9751 when hybrid is on.
    /// </summary>
    public int rawStbALOFLo
    {
        get
        {
            return m_stbALOFLo;
        }
    }

    public int stbALOFHi
    {
        set 
        { 
            m_stbALOFHi = value; 
        }
        get 
        { 
            return m_stbALOFHi; 
        }
    }

    public int stbBLOFLo
    {
        set 
        { 
            m_stbBLOFLo = value; 
        }
        get 
        { 
            return m_stbBLOFLo; 
        }
    }

    public int stbBLOFHi
    {
        set 
        { 
            m_stbBLOFHi = value; 
        }
        get 
        { 
            return m_stbBLOFHi; 
        }
    }

    public int inputALOFLo
    {
        set 
        { 
            m_inputALOFLo = value; 
        }
        get 
        { 
            return m_inputALOFLo; 
        }
    }

    public int inputALOFHi
    {
        set 
        { 
            m_inputALOFHi = value; 
        }
        get 
        { 
            return m_inputALOFHi; 
        }
    }

    public int inputBLOFLo
    {
        set 
        { 
            m_inputBLOFLo = value; 
        }
        get 
        { 
            return m_inputBLOFLo; 
        }
    }

    public int inputBLOFHi
    {
        set 
        { 
            m_inputBLOFHi = value; 
        }
        get 
        { 
            return m_inputBLOFHi; 
        }
    }
    
    public bool widebandMode
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set 
        { 
            m_wbMode = value; 
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get 
        { 
            return m_wbMode; 
        }
    }

    public bool satCD
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set 
        { 
            m_satCD = value; 
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get 
        { 
            return m_satCD; 
        }
    }

    public bool advanced
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set 
        { 
            m_advanced = value; 
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get 
        { 
            return m_advanced; 
        }
    }

    /// <summary>
    /// There is no setter; hybrid changes only through stbALOFLo.
    /// </summary>
    public bool hybrid
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get 
        { 
            return (m_stbALOFLo & 1) != 0; 
        }
    }
}

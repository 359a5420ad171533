/*
 * Stores a version ID, a hardware ID and an UpdatedOnce flag through plain get/set properties; the
 * flag's bool crosses interop as a single byte.
 */
using System.Runtime.InteropServices;

public class DLNB_Status
{
    private int versionId;

    private int hwId;

    private bool updatedOnce;

    public int VersionID
    {
        get
        {
            return this.versionId;
        }
        set
        {
            this.versionId = value;
        }
    }

    public int HWID
    {
        get
        {
            return this.hwId;
        }
        set
        {
            this.hwId = value;
        }
    }


    public bool UpdatedOnce
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.updatedOnce;
        }

        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.updatedOnce = value;
        }
    }
}

using System;

internal partial class ParseLib
{
    #region DelegateDefinitions

    /// <summary>
    /// Progress is reported in tenths of a percent, from 0 to 1000.
    /// </summary>
    public delegate void ProgressDelegate(int promil);
    #endregion
    #region Variables
    private CProgress.CAtom m_progress;

    private ProgressDelegate progressDelegate;
    #endregion
    #region Constructors
    public ParseLib(CProgress.CAtom prog)
    {
        this.m_progress = prog;
        // Keeps the delegate in a field so it lives as long as this object.
        this.progressDelegate = new ProgressDelegate(this.onProgress);
    }
    #endregion
    #region Functions
    /// <summary>
    /// Each native call is followed by GC.KeepAlive so this object cannot be collected while the
    /// call runs.
    /// </summary>
    public unsafe bool openBootloader()
    {
        bool ok = Module1.ParseLib_openBootloader(Module1.ParseLib_instance());
        GC.KeepAlive((object)this);
        return ok;
    }

    public unsafe void closeBootloader()
    {
        Module1.ParseLib_closeBootloader(Module1.ParseLib_instance());
        GC.KeepAlive((object)this);
    }

    public unsafe ushort bootloaderVersion()
    {
        ushort num = Module1.ParseLib_bootloaderVersion(Module1.ParseLib_instance());
        GC.KeepAlive((object)this);
        return num;
    }

    /// <summary>
    /// Converts tenths of a percent to percent by integer division, so 999 becomes 99. Does nothing
    /// when no progress atom was given.
    /// </summary>
    public void onProgress(int promil)
    {
        CProgress.CAtom mProgress = this.m_progress;
        if (mProgress != null)
            mProgress.Percent = (uint)(promil / 10);
    }
    #endregion
}

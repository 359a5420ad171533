using System.Configuration;

/// <summary>
/// Frame generator settings kept between runs: the checked frame groups and the two splitter
/// positions.
/// </summary>
public sealed class FrameGenSettings : ApplicationSettingsBase
{
    private static FrameGenSettings m_default = (FrameGenSettings)Synchronized(new FrameGenSettings());

    public static FrameGenSettings Default
    {
        get { return m_default; }
    }

    /// <summary>
    /// Starts with EN50494, EN50607 and MAIN (0x10300) checked, so the list has frames at once.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("66304")]
    public int GroupMask
    {
        get { return (int)this["GroupMask"]; }
        set { this["GroupMask"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("500")]
    public int VertSplitterDistance
    {
        get { return (int)this["VertSplitterDistance"]; }
        set { this["VertSplitterDistance"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("538")]
    public int HorizSplitterDistance
    {
        get { return (int)this["HorizSplitterDistance"]; }
        set { this["HorizSplitterDistance"] = value; }
    }
}

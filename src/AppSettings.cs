using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// User settings kept between runs: window size, position and state, the last Bluetooth
/// address, MQTT device id and MQTT broker.
/// </summary>
public sealed class AppSettings : ApplicationSettingsBase
{
    private static AppSettings m_default = (AppSettings)Synchronized(new AppSettings());

    public static AppSettings Default
    {
        get { return m_default; }
    }

    /// <summary>
    /// Mono writes a string setting that was not assigned during the run as an empty value, which
    /// would lose the broker whenever the MQTT dialog was not used; assigning it first keeps it.
    /// </summary>
    public override void Save()
    {
        MqttBroker = MqttBroker;
        base.Save();
    }

    [UserScopedSetting]
    [DefaultSettingValue("1184, 761")]
    public Size ClientSize
    {
        get { return (Size)this["ClientSize"]; }
        set { this["ClientSize"] = value; }
    }

    /// <summary>
    /// Top-left corner of the window on screen.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("100, 100")]
    public Point StartPosition
    {
        get { return (Point)this["StartPosition"]; }
        set { this["StartPosition"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("Normal")]
    public FormWindowState WindowState
    {
        get { return (FormWindowState)this["WindowState"]; }
        set { this["WindowState"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public ulong BleAdr
    {
        get { return (ulong)this["BleAdr"]; }
        set { this["BleAdr"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string MqttDevUID
    {
        get { return (string)this["MqttDevUID"]; }
        set { this["MqttDevUID"] = value; }
    }

    /// <summary>
    /// Address of the MQTT broker the remote programmer is reached through.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("localhost")]
    public string MqttBroker
    {
        get { return (string)this["MqttBroker"]; }
        set { this["MqttBroker"] = value; }
    }
}

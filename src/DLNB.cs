/*
 * Holds the settings of a dLNB. Its identifiers and file-generation switches are exposed as
 * properties with DisplayName captions; level, os and signalLevel are plain public fields without
 * captions.
 */
using System;
using System.ComponentModel;

public class DLNB
{
    private bool m_genTSFile;
    private bool m_genDLNFile;
    private byte m_oemid;
    private ushort m_pid;
    private byte m_hwid;
    private byte m_sid;
    private byte m_ubid;
    public ushort level;
    public OS os;
    public float signalLevel;

    /// <summary>
    /// Copies each of the ten fields from other; a null other throws NullReferenceException.
    /// </summary>
    public DLNB(DLNB other)
    {
        this.level = other.level;
        this.m_pid = other.m_pid;
        this.m_sid = other.m_sid;
        this.m_ubid = other.m_ubid;
        this.m_hwid = other.m_hwid;
        this.m_oemid = other.m_oemid;
        this.m_genDLNFile = other.m_genDLNFile;
        this.m_genTSFile = other.m_genTSFile;
        this.os = other.os;
        this.signalLevel = other.signalLevel;
    }

    /// <summary>
    /// Leaves every field at its default: false, zero or null.
    /// </summary>
    public DLNB()
    {
    }

    /// <summary>
    /// DisplayName sets the caption a PropertyGrid shows instead of the property name.
    /// </summary>
    [DisplayName("Generate TS file")]
    public bool genTSFile
    {
        get
        {
            return this.m_genTSFile;
        }
        set
        {
            this.m_genTSFile = value;
        }
    }

    [DisplayName("Generate Raw file")]
    public bool genDLNFile
    {
        get
        {
            return this.m_genDLNFile;
        }
        set
        {
            this.m_genDLNFile = value;
        }
    }

    [DisplayName("OEM ID")]
    public byte oemid
    {
        get
        {
            return this.m_oemid;
        }
        set
        {
            this.m_oemid = value;
        }
    }

    [DisplayName("PID")]
    public ushort pid
    {
        get
        {
            return this.m_pid;
        }
        set
        {
            this.m_pid = value;
        }
    }

    [DisplayName("HWID")]
    public byte hwid
    {
        get
        {
            return this.m_hwid;
        }
        set
        {
            this.m_hwid = value;
        }
    }

    /// <summary>
    /// ParseLib.genDlnbFile writes this value as the ID of the Config Request and Commit frames.
    /// </summary>
    [DisplayName("Session ID")]
    public byte sid
    {
        get
        {
            return this.m_sid;
        }
        set
        {
            this.m_sid = value;
        }
    }

    /// <summary>
    /// ParseLib.genDlnbFile writes this value as the Version of the Config Request and Commit
    /// frames.
    /// </summary>
    [DisplayName("Version ID")]
    public byte ubid
    {
        get
        {
            return this.m_ubid;
        }
        set
        {
            this.m_ubid = value;
        }
    }
}

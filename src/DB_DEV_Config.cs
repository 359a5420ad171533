/*
 * Holds one channel's settings and keeps tuned values inside the attached CRange. The Frequency,
 * Bandwidth and Transponder setters clamp through Range, and Frequency and Transponder also snap
 * to steps of 1/8. Range must therefore be assigned before those setters or the AGC setter run.
 * Setting Standard, Index, Frequency or Bandwidth notifies subscribers, and ConfigChanged always
 * fires last. AGC is stored in configured form and converted through Range.AgcCorrection on each
 * read and write, with a validity flag and a bit-20 flag kept alongside.
 */
using System;
using System.Runtime.InteropServices;

public class DB_DEV_Config
{
    public event MapChangedEventHandler MapChanged;
    public delegate void MapChangedEventHandler(DB_DEV_Config sender, int index);
    public event StandardChangedEventHandler StandardChanged;
    public delegate void StandardChangedEventHandler(DB_DEV_Config sender, STANDARD standard);
    public event ConfigChangedEventHandler ConfigChanged;
    public delegate void ConfigChangedEventHandler(DB_DEV_Config sender);
    /// <summary>
    /// Constructor
    /// </summary>
    ///
    /// <param name="index">
    /// Index of channel to be during initalisation.
    /// </param>
    public DB_DEV_Config(int index)
    {
        // Channelizer is one-based text, so index 0 gives "1".
        _Channel = index;
        Channelizer = (index + 1).ToString();
    }

    public string Channelizer
    {

        get
        {
            return m_Channelizer;
        }
        set
        {
            m_Channelizer = value;
        }
    }
    string m_Channelizer;

    public string EN50494
    {
        get
        {
            return m_EN50494;
        }
        set
        {
            m_EN50494 = value;
        }
    }
    string m_EN50494;
    public bool Available;
    public bool Cloned;

    public string EN50607
    {
        get
        {
            return m_EN50607;
        }
        set
        {
           m_EN50607 = value;
        }
    }
    string m_EN50607;
    public int Group;

    public System.Drawing.Image Checked
    {
        get
        {
            return m_Checked;
        }
        set
        {
            m_Checked = value;
        }
    }
    System.Drawing.Image m_Checked;

    public POSITION Position
    {
        get
        {
            return m_Position;
        }
        set
        {
            m_Position = value;
        }
    }
    POSITION m_Position;
    public CRange Range;
    public bool Handled;

    public POLARIZATION Polarization
    {
        get
        {
            return m_Polarization;
        }
        set
        {
            m_Polarization = value;
        }
    }
    POLARIZATION m_Polarization;

    public int Pin
    {
        get
        {
            return m_Pin;
        }
        set
        {
            m_Pin = value;
        }
    }
    int m_Pin;

    public int _Channel;

    public STANDARD Standard
    {

        get
        {
            return _Standard;
        }

        set
        {
            // StandardChanged handlers receive the new value before ConfigChanged fires; the
            // getter returns whatever _Standard holds.
            if (StandardChanged != null)
            {
                StandardChanged(this, value);
            }
            if (ConfigChanged != null)
            {
                ConfigChanged(this);
            }
        }
    }

    public int Index
    {

        get
        {
            return _Index;
        }

        set
        {
            // MapChanged gets the new index before ConfigChanged; the getter returns _Index.
            if (MapChanged != null)
            {
                MapChanged(this, value);
            }
            if (ConfigChanged != null)
            {
                ConfigChanged(this);
            }
        }
    }

    public decimal Frequency
    {

        get
        {
            return m_frequency;
        }
        set
        {

            // Clamps to the CRange output limits OutFreqMin and OutFreqMax, not to FrequencyMin
            // and FrequencyMax.
            if (value < Range.OutFreqMin)
            {
                value = Range.OutFreqMin;
            }
            if (value > Range.OutFreqMax)
            {
                value = Range.OutFreqMax;
            }

            // Truncating value * 8 and dividing by 8 drops to the 1/8 step at or below the value,
            // and a remainder above 0.062 moves up one step. For example, 1000.1 gives 8000.8,
            // truncated to 8000, so 1000 with remainder 0.1, giving 1000.125. 1000.05 leaves a
            // remainder of 0.05 and stays at 1000.
            int factor = 8;                         // transponder unit factor
            m_frequency = (decimal)(int)(value * factor);
            m_frequency /= factor;                  // transponder unit

            decimal delta;
            delta = value - m_frequency;
            if (delta > (decimal).062)                 // significantly above
            {
                m_frequency += Decimal.One / factor; // next transponder slot
            }

            if (ConfigChanged != null)
            {
                ConfigChanged(this);
            }
        }
    }

    public int Bandwidth
    {

        get
        {
            return m_bandwidth;
        }

        set
        {
            CRange range = Range;
          

            // getBandwidth clamps into Range.BandwidthMin to BandwidthMax.
            m_bandwidth = range.getBandwidth(value);

            if (ConfigChanged != null)
            {
                ConfigChanged(this);
            }
        }
    }

    public decimal Transponder
    {

        get
        {
            return m_transponder;
        }

        set
        {
            int factor = 8;                         // transponder unit factor

            // Clamps to the CRange transponder limits and then steps like Frequency. This setter
            // raises no ConfigChanged.
            decimal tunerRange =  Range.getTransponder(value);
            
            m_transponder = (decimal)(int)(tunerRange * factor);
            m_transponder /= factor;                  // transponder unit
            
            decimal delta;
            delta = tunerRange - m_transponder;
            if (delta > (decimal).062)                 // significantly above
            {
                m_transponder += Decimal.One / factor; // next transponder slot
            }
        }
    }

    public decimal AGC
    {
        get
        {
            int agc = 0;                        // default value
            // An invalid AGC reads as 0 whatever _AGC holds. A valid one goes through getUsrValue
            // at the integer part of m_frequency, so 1000.125 is passed as 1000.
            if (m_AgcValid)                   // user has value
            {
                agc = _AGC;
                // correct for frequecy, i.e. show expected raw data value
                CAgcCorrection agcCorrection = Range.AgcCorrection;
                if (null != agcCorrection)
                {
                    return agcCorrection.getUsrValue(agc, (int)m_frequency);
                }
            }

            return agc;
        }
        set
        {
            int empty = 0;

            // correct for frequecy before setting, i.e. store expected raw data value in conf
            CAgcCorrection  agcCorrection = Range.AgcCorrection;
            if (null != agcCorrection)
            {
                // Without a correction, the decimal is truncated to int.
                _AGC = agcCorrection.getCfgValue(value, (int)m_frequency);
            }
            else
            {
                _AGC = (int)value;
            }

            // Both flags become true when the new value is nonzero or AGC was already valid.
            // Writing 0 to a valid AGC therefore keeps it valid, and only a 0 written while
            // invalid leaves it invalid.
            byte wanted = (byte)(value != empty || m_AgcValid ? 1 : 0);

            m_AgcValid = (1 == wanted);
            m_AgcBit20 = (1 == wanted);
        }
    }

    public int Power
    {

        get
        {
            return m_power;
        }
        set
        {
            m_power = value;
        }
    }

    /// <summary>
    /// Returns the stored form, skipping the validity check and AgcCorrection.
    /// </summary>
    public int rawAGC()
    {
        return _AGC;
    }
    /// <summary>
    /// With thres, the reading is shifted and scaled and marked valid: a = 1030 gives (1030 - 1024)
    /// * 512 = 3072. Otherwise a is stored as given and marked invalid. bit20 is stored in both
    /// cases.
    /// </summary>
    public void setRawAgc(int a, [MarshalAs(UnmanagedType.U1)] bool bit20,[MarshalAs(UnmanagedType.U1)] bool thres)
    {
     m_AgcBit20 = bit20;
     if (thres == true)
     {
         _AGC = ((a - 1024) * 512);
         m_AgcValid = true;
     }
     else
     {
         _AGC = a;
         m_AgcValid = false;
     }
     
    }
    /// <summary>
    /// MarshalAs U1 makes the bool cross into unmanaged code as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool AgcValid()
    {
        return m_AgcValid;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool AgcBit20()
    {
        return m_AgcBit20;
    }

    #region private

    decimal m_frequency;
    int m_bandwidth;
    decimal m_transponder;
    public int _Index;
    public STANDARD _Standard;

    int m_power;
    int _AGC;

    bool m_AgcValid;
    bool m_AgcBit20;

    public string Warnings;
    public string Errors;

    #endregion private
}

/// <summary>
/// Derives a range's limits from a CBand and an LO. The transponder minimum is the band's LOW
/// frequency, or band.Split when that lies below lo[BAND.LOW], and the maximum is its HIGH
/// frequency. Each frequency limit is a transponder limit minus the lo entry for the BAND that
/// band[] gives it. getFrequency and getTransponder clamp into those limits: with limits 100 and
/// 200, 250 returns 200 and 150 is unchanged. getBandwidth clamps to the public BandwidthMin and
/// BandwidthMax fields, which start at zero, so until they are set every bandwidth comes back as 0.
/// </summary>
public class CRange
{
    public int BandwidthMin;
    public int BandwidthMax;
    public int OutFreqMin;
    public int OutFreqMax;
    public CAgcCorrection AgcCorrection;

    public CRange(CBand band, LO lo)
    {
        m_band = band;
        m_lo = lo;
        m_tLow = band.get_Frequency(BAND.LOW);
        
        if (m_tLow < lo[BAND.LOW])
        {
            m_tLow = band.Split;
        }
        m_tHigh = band.get_Frequency(BAND.HIGH);
       
        m_fLow = m_tLow - lo[band[m_tLow]];
        m_fHigh = m_tHigh - lo[band[m_tHigh]];
    }

    public LO Lo
    {
        get
        {
            return m_lo;
        }
    }

    [System.Runtime.CompilerServices.IndexerName("Band")]
    public BAND this[int freq]
    {
        get
        {
            return m_band[freq];
        }
    }

    public int TransponderMin
    {
        get
        {
            return m_tLow;
        }
    }

    public int TransponderMax
    {
        get
        {
            return m_tHigh;
        }
    }

    public int FrequencyMin
    {
        get
        {
            return m_fLow;
        }
    }

    public int FrequencyMax
    {
        get
        {
            return m_fHigh;
        }
    }

    public decimal getFrequency(decimal frequency)
    {
        if (frequency < m_fLow)
        {
            frequency = m_fLow;
        }
        if (frequency > m_fHigh)
        {
            frequency = m_fHigh;
        }
        return frequency;
    }

    public decimal getTransponder(decimal frequency)
    {
        if (frequency < m_tLow)
        {
            frequency = m_tLow;
        }
        if (frequency > m_tHigh)
        {
            frequency = m_tHigh;
        }
        return frequency;
    }


    public int getBandwidth(int bandwidth)
    {

        if (bandwidth < BandwidthMin)
        {
            bandwidth = BandwidthMin;
        }
        if (bandwidth > BandwidthMax)
        {
            bandwidth = BandwidthMax;
        }
        return bandwidth;
    }


    #region private

    CBand m_band;
    LO m_lo;
    int m_fLow;
    int m_fHigh;
    int m_tLow;
    int m_tHigh;

    #endregion private
}

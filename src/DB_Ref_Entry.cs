/*
 * Defines reference transponder lists. DB_Ref_Transponder holds one transponder's frequency,
 * symbol rate, roll-off and polarisation, derives two integer figures from them and gives a
 * readable summary. DB_Ref_Entry groups a description, a Locked flag and an array of transponders.
 * The static factories Empty() and Astra() each build a new locked entry, the second filled from a
 * fixed table of 112 transponders in rising frequency order. Both classes are marked Serializable.
 */
using System;

[Serializable()]
public class DB_Ref_Transponder
{
    /// <summary>
    /// Country and Provider start as "Unknown". The other fields come straight from the arguments
    /// with no range checks, so a zero or negative symbol rate is kept as given.
    /// </summary>
    public DB_Ref_Transponder(double frequency, int symbolRate, int rollOff, POLARIZATION polarization)
    {
        m_Country = "Unknown";
        m_Provider = "Unknown";
        m_Frequency = frequency;
        m_SymbolRate = symbolRate;
        m_RollOff = rollOff;
        m_Polarization = polarization;
    }
    /// <summary>
    /// The default form has frequency 0.0, symbol rate 0, roll-off 0 and VERTICAL polarisation.
    /// Such a transponder reports Top and Bottom of 0, and its ToString omits the roll-off part.
    /// </summary>
    public DB_Ref_Transponder()
    {
        m_Country = "Unknown";
        m_Provider = "Unknown";
        m_Frequency = 0.0;
        m_SymbolRate = 0;
        m_RollOff = 0;
        m_Polarization = POLARIZATION.VERTICAL;
    }
    /// <summary>
    /// Country and Provider are plain stored strings. Only the constructors supply the "Unknown"
    /// default, and a later null assignment is kept.
    /// </summary>
    public string Country
    {
        get
        {
            return m_Country;
        }
        set
        {
            m_Country = value;
        }
    }
    public string Provider
    {
        get
        {
            return m_Provider;
        }
        set
        {
            m_Provider = value;
        }
    }

    /// <summary>
    /// Frequency is a double although every Astra() row passes a whole number; ToString appends
    /// "MHz" to it without fixed formatting.
    /// </summary>
    public double Frequency
    {
        get
        {
            return m_Frequency;
        }
        set
        {
            m_Frequency = value;
        }
    }
    /// <summary>
    /// ToString labels SymbolRate in kS/s, and both Top and Bottom are computed from it.
    /// </summary>
    public int SymbolRate
    {
        get
        {
            return m_SymbolRate;
        }
        set
        {
            m_SymbolRate = value;
        }
    }
    /// <summary>
    /// RollOff is an integer in hundredths: ToString shows 35 as 0.35, and 0 leaves out the
    /// roll-off text entirely.
    /// </summary>
    public int RollOff
    {
        get
        {
            return m_RollOff;
        }
        set
        {
            m_RollOff = value;
        }
    }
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
    /// <summary>
    /// Computed with int arithmetic on each read. For example, 22000 with roll-off 35 gives 65 *
    /// 22000 / 100000 = 14, the 14.3 being truncated, and 27500 with 35 gives 17. The divisor
    /// 100000 combines the /100 of the hundredths roll-off with a further /1000. A roll-off above
    /// 100 makes the result negative.
    /// </summary>
    public int Top
    {
        get
        {
            return (100 - m_RollOff) * m_SymbolRate / 100000;
        }
    }
    public int Bottom
    {

        get
        {
            // This is the same form with 100 + roll-off. 22000 with 35 gives 135 * 22000 / 100000
            // = 29, with 29.7 truncated, and 29700 with 25 gives 125 * 29700 / 100000 = 37. As
            // with Top, the int product overflows once it passes int.MaxValue.
            return (m_RollOff + 100) * m_SymbolRate / 100000;
        }
    }

    /// <summary>
    /// Builds a one-line summary. The first Astra() row gives "Frequency: 10729MHz, Symbol Rate:
    /// 22000kS/s, Roll Off: 0.35, Polarization: VERTICAL", and numbers follow the current culture,
    /// so the separator in 0.35 can differ.
    /// </summary>
    public override string ToString()
    {
        string ret;
        string rollOffStr = "";

        // A roll-off of 0 drops the whole ", Roll Off: ..." segment instead of printing 0.00.
        if (m_RollOff != 0)
        {
            // The float division feeds "F2", so 20 becomes 0.20 and 25 becomes 0.25.
            float fRollOff = (float)m_RollOff / 100;
            string fRollOffStr = fRollOff.ToString("F2");
            rollOffStr = ", Roll Off: " + fRollOffStr;
        }
        // Any polarisation other than VERTICAL is reported as HORIZONTAL.
        if (m_Polarization == POLARIZATION.VERTICAL)
        {
            ret = "VERTICAL";
        }
        else
        {
            ret = "HORIZONTAL";
        }

        return "Frequency: " + m_Frequency +
             "MHz, Symbol Rate: " + m_SymbolRate + "kS/s" +
             rollOffStr + ", Polarization: " + ret;
    }

    /// <summary>
    /// These back the properties above; Top, Bottom and ToString only read them.
    /// </summary>
    string m_Country;
    string m_Provider;
    double m_Frequency;
    int m_SymbolRate;
    int m_RollOff;
    POLARIZATION m_Polarization;
}

/// <summary>
/// A named, lockable list of reference transponders; ToString shows the description as its display
/// text.
/// </summary>
[Serializable()]
public class DB_Ref_Entry
{
    /// <summary>
    /// Starts unlocked with an empty, non-null array, so Transponders.Length can be read straight
    /// away.
    /// </summary>
    public DB_Ref_Entry(string description)
    {
        this.Description = description;
        this.Locked = false;
        this.Transponders = new DB_Ref_Transponder[0];
    }
    public override string ToString()
    {
        // A null Description shows as an empty string instead of throwing.
        return (Description != null) ? Description : "";
    }
    /// <summary>
    /// A placeholder entry described as "None", locked and holding no transponders. Each call
    /// creates a new instance, so changing one leaves the others alone.
    /// </summary>
    public static DB_Ref_Entry Empty()
    {

        DB_Ref_Entry entry = new DB_Ref_Entry("None");
        entry.Locked = true;
        return entry;
    }
    /// <summary>
    /// Each call builds a new locked entry with a fixed list of 112 transponders. The array length
    /// has to match the number of rows assigned, or unfilled slots stay null.
    /// </summary>
    public static DB_Ref_Entry Astra()
    {
        DB_Ref_Entry entry = new DB_Ref_Entry("ASTRA 1KR/1L/1M/1N (19.2E)");
        entry.Locked = true;

        DB_Ref_Transponder[] transponders = new DB_Ref_Transponder[112];
        // Each row gives frequency, symbol rate, roll-off in hundredths and polarisation, in that
        // order, and frequencies rise row by row from 10729 to 12728.
        transponders[0] = new DB_Ref_Transponder(10729, 22000, 35, POLARIZATION.VERTICAL);
        transponders[1] = new DB_Ref_Transponder(10744, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[2] = new DB_Ref_Transponder(10758, 22000, 35, POLARIZATION.VERTICAL);
        // Roll-off 20 appears only at indices 3, 20, 32, 88 and 110; the other 22000 rows all use
        // 35.
        transponders[3] = new DB_Ref_Transponder(10773, 22000, 20, POLARIZATION.HORIZONTAL);
        transponders[4] = new DB_Ref_Transponder(10788, 22000, 35, POLARIZATION.VERTICAL);
        transponders[5] = new DB_Ref_Transponder(10803, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[6] = new DB_Ref_Transponder(10818, 22000, 35, POLARIZATION.VERTICAL);
        transponders[7] = new DB_Ref_Transponder(10832, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[8] = new DB_Ref_Transponder(10847, 22000, 35, POLARIZATION.VERTICAL);
        transponders[9] = new DB_Ref_Transponder(10876, 22000, 35, POLARIZATION.VERTICAL);
        transponders[10] = new DB_Ref_Transponder(10891, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[11] = new DB_Ref_Transponder(10906, 22000, 35, POLARIZATION.VERTICAL);
        transponders[12] = new DB_Ref_Transponder(10921, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[13] = new DB_Ref_Transponder(10936, 22000, 35, POLARIZATION.VERTICAL);
        transponders[14] = new DB_Ref_Transponder(10964, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[15] = new DB_Ref_Transponder(10979, 22000, 35, POLARIZATION.VERTICAL);
        transponders[16] = new DB_Ref_Transponder(10994, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[17] = new DB_Ref_Transponder(11038, 22000, 35, POLARIZATION.VERTICAL);
        transponders[18] = new DB_Ref_Transponder(11053, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[19] = new DB_Ref_Transponder(11068, 22000, 35, POLARIZATION.VERTICAL);
        transponders[20] = new DB_Ref_Transponder(11082, 22000, 20, POLARIZATION.HORIZONTAL);
        transponders[21] = new DB_Ref_Transponder(11097, 22000, 35, POLARIZATION.VERTICAL);
        transponders[22] = new DB_Ref_Transponder(11112, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[23] = new DB_Ref_Transponder(11127, 22000, 35, POLARIZATION.VERTICAL);
        transponders[24] = new DB_Ref_Transponder(11141, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[25] = new DB_Ref_Transponder(11156, 22000, 35, POLARIZATION.VERTICAL);
        transponders[26] = new DB_Ref_Transponder(11171, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[27] = new DB_Ref_Transponder(11186, 22000, 35, POLARIZATION.VERTICAL);
        transponders[28] = new DB_Ref_Transponder(11229, 22000, 35, POLARIZATION.VERTICAL);
        transponders[29] = new DB_Ref_Transponder(11244, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[30] = new DB_Ref_Transponder(11259, 22000, 35, POLARIZATION.VERTICAL);
        transponders[31] = new DB_Ref_Transponder(11273, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[32] = new DB_Ref_Transponder(11288, 22000, 20, POLARIZATION.VERTICAL);
        transponders[33] = new DB_Ref_Transponder(11303, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[34] = new DB_Ref_Transponder(11318, 22000, 35, POLARIZATION.VERTICAL);
        transponders[35] = new DB_Ref_Transponder(11332, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[36] = new DB_Ref_Transponder(11347, 22000, 35, POLARIZATION.VERTICAL);
        transponders[37] = new DB_Ref_Transponder(11362, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[38] = new DB_Ref_Transponder(11377, 22000, 35, POLARIZATION.VERTICAL);
        transponders[39] = new DB_Ref_Transponder(11391, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[40] = new DB_Ref_Transponder(11421, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[41] = new DB_Ref_Transponder(11436, 22000, 35, POLARIZATION.VERTICAL);
        transponders[42] = new DB_Ref_Transponder(11464, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[43] = new DB_Ref_Transponder(11479, 22000, 35, POLARIZATION.VERTICAL);
        transponders[44] = new DB_Ref_Transponder(11494, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[45] = new DB_Ref_Transponder(11509, 22000, 35, POLARIZATION.VERTICAL);
        transponders[46] = new DB_Ref_Transponder(11523, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[47] = new DB_Ref_Transponder(11538, 22000, 35, POLARIZATION.VERTICAL);
        transponders[48] = new DB_Ref_Transponder(11568, 22000, 35, POLARIZATION.VERTICAL);
        transponders[49] = new DB_Ref_Transponder(11582, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[50] = new DB_Ref_Transponder(11597, 22000, 35, POLARIZATION.VERTICAL);
        transponders[51] = new DB_Ref_Transponder(11612, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[52] = new DB_Ref_Transponder(11627, 22000, 35, POLARIZATION.VERTICAL);
        transponders[53] = new DB_Ref_Transponder(11641, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[54] = new DB_Ref_Transponder(11671, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[55] = new DB_Ref_Transponder(11686, 22000, 35, POLARIZATION.VERTICAL);
        // Rows 56 to 95 use symbol rates of 27500, 29700 or, at index 88, 30000, and every 29700
        // row has roll-off 25.
        transponders[56] = new DB_Ref_Transponder(11720, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[57] = new DB_Ref_Transponder(11739, 27500, 35, POLARIZATION.VERTICAL);
        transponders[58] = new DB_Ref_Transponder(11758, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[59] = new DB_Ref_Transponder(11778, 27500, 35, POLARIZATION.VERTICAL);
        transponders[60] = new DB_Ref_Transponder(11798, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[61] = new DB_Ref_Transponder(11817, 29700, 25, POLARIZATION.VERTICAL);
        transponders[62] = new DB_Ref_Transponder(11836, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[63] = new DB_Ref_Transponder(11856, 27500, 35, POLARIZATION.VERTICAL);
        transponders[64] = new DB_Ref_Transponder(11876, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[65] = new DB_Ref_Transponder(11895, 29700, 25, POLARIZATION.VERTICAL);
        transponders[66] = new DB_Ref_Transponder(11914, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[67] = new DB_Ref_Transponder(11934, 27500, 35, POLARIZATION.VERTICAL);
        transponders[68] = new DB_Ref_Transponder(11954, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[69] = new DB_Ref_Transponder(11973, 27500, 35, POLARIZATION.VERTICAL);
        transponders[70] = new DB_Ref_Transponder(11992, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[71] = new DB_Ref_Transponder(12012, 29700, 25, POLARIZATION.VERTICAL);
        transponders[72] = new DB_Ref_Transponder(12032, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[73] = new DB_Ref_Transponder(12051, 27500, 35, POLARIZATION.VERTICAL);
        transponders[74] = new DB_Ref_Transponder(12070, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[75] = new DB_Ref_Transponder(12090, 29700, 25, POLARIZATION.VERTICAL);
        transponders[76] = new DB_Ref_Transponder(12110, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[77] = new DB_Ref_Transponder(12129, 29700, 25, POLARIZATION.VERTICAL);
        transponders[78] = new DB_Ref_Transponder(12148, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[79] = new DB_Ref_Transponder(12168, 29700, 25, POLARIZATION.VERTICAL);
        transponders[80] = new DB_Ref_Transponder(12188, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[81] = new DB_Ref_Transponder(12207, 29700, 25, POLARIZATION.VERTICAL);
        transponders[82] = new DB_Ref_Transponder(12226, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[83] = new DB_Ref_Transponder(12246, 29700, 25, POLARIZATION.VERTICAL);
        transponders[84] = new DB_Ref_Transponder(12266, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[85] = new DB_Ref_Transponder(12285, 29700, 25, POLARIZATION.VERTICAL);
        transponders[86] = new DB_Ref_Transponder(12304, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[87] = new DB_Ref_Transponder(12324, 29700, 25, POLARIZATION.VERTICAL);
        transponders[88] = new DB_Ref_Transponder(12344, 30000, 20, POLARIZATION.HORIZONTAL);
        transponders[89] = new DB_Ref_Transponder(12363, 27500, 35, POLARIZATION.VERTICAL);
        transponders[90] = new DB_Ref_Transponder(12382, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[91] = new DB_Ref_Transponder(12402, 27500, 35, POLARIZATION.VERTICAL);
        transponders[92] = new DB_Ref_Transponder(12422, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[93] = new DB_Ref_Transponder(12441, 29700, 25, POLARIZATION.VERTICAL);
        transponders[94] = new DB_Ref_Transponder(12460, 27500, 35, POLARIZATION.HORIZONTAL);
        transponders[95] = new DB_Ref_Transponder(12480, 27500, 35, POLARIZATION.VERTICAL);
        // The last 16 rows return to 22000, except index 110 at 23500 with roll-off 20.
        transponders[96] = new DB_Ref_Transponder(12515, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[97] = new DB_Ref_Transponder(12522, 22000, 35, POLARIZATION.VERTICAL);
        transponders[98] = new DB_Ref_Transponder(12545, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[99] = new DB_Ref_Transponder(12552, 22000, 35, POLARIZATION.VERTICAL);
        transponders[100] = new DB_Ref_Transponder(12574, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[101] = new DB_Ref_Transponder(12581, 22000, 35, POLARIZATION.VERTICAL);
        transponders[102] = new DB_Ref_Transponder(12604, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[103] = new DB_Ref_Transponder(12610, 22000, 35, POLARIZATION.VERTICAL);
        transponders[104] = new DB_Ref_Transponder(12633, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[105] = new DB_Ref_Transponder(12640, 22000, 35, POLARIZATION.VERTICAL);
        transponders[106] = new DB_Ref_Transponder(12663, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[107] = new DB_Ref_Transponder(12670, 22000, 35, POLARIZATION.VERTICAL);
        transponders[108] = new DB_Ref_Transponder(12692, 22000, 35, POLARIZATION.HORIZONTAL);
        transponders[109] = new DB_Ref_Transponder(12699, 22000, 35, POLARIZATION.VERTICAL);
        transponders[110] = new DB_Ref_Transponder(12722, 23500, 20, POLARIZATION.HORIZONTAL);
        transponders[111] = new DB_Ref_Transponder(12728, 22000, 35, POLARIZATION.VERTICAL);
        // The filled array replaces the empty one set by the constructor.
        entry.Transponders = transponders;

        return entry;
    }


    /// <summary>
    /// These are plain public fields. The factories set Locked to true and the constructor sets it
    /// to false, and no member here reads it.
    /// </summary>
    public string Description;
    public bool Locked;
    public DB_Ref_Transponder[] Transponders;



}

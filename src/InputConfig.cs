/*
 * Maps an input position to the satellite letter, polarity and band shown for it. It uses a table
 * of input numbers chosen from the config version, an optional hardware reorder table, a
 * caller-supplied inputMap and the satIdx, satGroup and satCD selections. getInputNum turns a
 * position into an input number; getSat, getPolar and getBand find where that number sits in
 * inputMap and read the answer from fixed four-entry tables. ResetDBCode decodes one reset byte
 * into the satellite index, group, LO set and satCD flag. The MarshalAs attributes fix bools to
 * one byte and chars to two for native callers.
 */
using System;
using System.Runtime.InteropServices;

public class InputConfig
{
    protected UInt32 cfgVersion;
    protected bool qwbHybrid;
    protected Char[] stdPolarMap;
    protected Char[] stdBandMap;
    protected Char[] wbPolarMap;
    protected Char[] wbSatMap;
    protected int[] itemsNum;

    public byte satIdx;
    public byte satGroup;

    private bool m_wbMode;
    private bool m_satCD;
    private int m_inputA;
    private int m_inputB;
    private int m_inputC;
    private int m_inputD;
    /// <summary>
    /// Set only through inputMap and null until then; getSat, getPolar and getBand read up to eight
    /// entries of it, so it must be set before they are called.
    /// </summary>
    private int[] m_inputMap;
    private int[] m_inputHwMap;
    private bool m_advanced;

    public InputConfig(UInt32 cfgVer, [MarshalAs(UnmanagedType.U1)] bool hybrid)
    {
        satIdx = 0;
        satGroup = 0;
        qwbHybrid = hybrid;

        // The position in these four-entry tables is a slot's index within a group of four
        // inputMap slots.
        stdPolarMap = new Char[4] { 'V', 'V', 'H', 'H' };
        wbPolarMap = new Char[4] { 'V', 'H', 'V', 'H' };
        stdBandMap = new Char[4] { 'L', 'H', 'L', 'H' };
        wbSatMap = new Char[4] { 'A', 'A', 'B', 'B' };
        m_satCD = false;

        init(cfgVer);
    }

    /// <summary>
    /// The top byte of cfgVer picks the input-number table: 20 or more gives {1,3,4,5}, 11 and 10
    /// give shorter runs starting at 1, 2 gives 0 to 3, and anything else 0 to 7. Each call also
    /// resets the hardware map to identity, so a custom inputHwMap must be set after init.
    /// </summary>
    public void init(UInt32 cfgVer)
    {
        cfgVersion = cfgVer;

        byte sourceFWVer = (byte)(cfgVer >> 24);

        if (sourceFWVer >= 20)
            itemsNum = new int[4] { 1, 3, 4, 5 };
        else if (sourceFWVer == 11)
            itemsNum = new int[4] { 1, 2, 3, 4 };
        else if (sourceFWVer == 10)
            itemsNum = new int[2] { 1, 2 };
        else if (sourceFWVer == 2)
            itemsNum = new int[4] { 0, 1, 2, 3 };
        else
            itemsNum = new int[8] { 0, 1, 2, 3, 4, 5, 6, 7 };

        m_inputHwMap = new int[4] { 0, 1, 2, 3 };
    }

    /// <summary>
    /// With four-entry tables this returns the items reordered through the hardware map plus a
    /// fifth entry of 15; otherwise it returns the itemsNum array itself, not a copy.
    /// </summary>
    public int[] getItemsNum()
    {
        if ((m_inputHwMap != null) &&
            (m_inputHwMap.Length == 4) &&
            (itemsNum.Length == 4))
        {
            int[] hwItems = new int[5];

            for (int i = 0; i < itemsNum.Length; i++)
            {
                hwItems[i] = itemsNum[m_inputHwMap[i]];
            }

            hwItems[4] = 15;
            return hwItems;
        }

        return itemsNum;
    }

    /// <summary>
    /// Groups 1 to 3 give the next run of four letters; any other value gives "ABCD".
    /// </summary>
    public static String getDefaultSats(byte grpIdx)
    {
        switch (grpIdx)
        {
            case 1:
                return "EFGH";

            case 2:
                return "IJKL";

            case 3:
                return "MNOP";

            default:
                break;
        }

        return "ABCD";
    }

    /// <summary>
    /// Standard mode with satIdx 0 returns all four letters of the group; otherwise the result is
    /// one letter, or null when no letter applies.
    /// </summary>
    public String getSat(int i, [MarshalAs(UnmanagedType.U1)] bool wb)
    {
        if (!wb && satIdx == 0)
        {
            return getDefaultSats(satGroup);
        }

        Char sat = 'A';
        int index = 0;
        int inputNum = getInputNum(i);

        if (wb)
        {
            if (qwbHybrid)
            {
                // Hybrid wideband inputs are looked up only in slots 4 to 7: slots 4 and 5 give A,
                // slots 6 and 7 give B.
                for (index = 4; index < 8; index++)
                {
                    if (m_inputMap[index] == inputNum)
                        break;
                }

                if (index >= 8)
                    return null;

                sat = wbSatMap[index % 4];

                // An A input is hidden when satIdx is 2 or 4, and a B input when satIdx is 1 or 3.
                if ((sat == 'A') && (satIdx == 2 || satIdx == 4))
                    return null;

                if ((sat == 'B') && (satIdx == 1 || satIdx == 3))
                    return null;
            }
            else
            {
                // Scans all eight slots and keeps the last match; index >> 1 maps slots 0 to 3 to
                // A and slots 4 to 7 to B, and with no match sat stays A.
                for (index = 0; index < 8; index++)
                {
                    if (m_inputMap[index] == inputNum)
                    {
                        sat = wbSatMap[(index >> 1) % 4]; //reduce group num by half.
                    }
                }

                if (sat < 'A' || sat > 'D')
                    return null;
            }
        }
        else //standard mode
        {
            // Hybrid standard mode ignores inputMap and gives B for satIdx 2, 4, 7 or 8 and A
            // otherwise; non-hybrid reads slot i directly, where 0xf means B.
            if (qwbHybrid)
            {
                switch(satIdx)
                {
                    case 2:
                    case 4:
                    case 7:
                    case 8:
                        sat = 'B';
                        break;
                }
            }
            else
                sat = (m_inputMap[i] != 0xf) ? 'A' : 'B';
        }

        // satCD shifts A/B to C/D, and satGroup 1 to 3 adds four letters per group: B with satCD
        // in group 2 becomes 'D' + 8 = 'L'.
        if (m_satCD)
        {
            sat = (Char)(sat + 2);
        }

        if (satGroup > 0 && satGroup < 4)
        {
            sat = (Char)(satGroup * 4 + sat);
        }

        return new String(sat, 1);
    }

    [return: MarshalAs(UnmanagedType.U2)]
    public Char getPolar(int i, [MarshalAs(UnmanagedType.U1)] bool wb)
    {
        int index = 0;
        int inputNum = getInputNum(i);

        // The hybrid wideband search covers slots 4 to 7 with the wideband table, so slots 4 and 6
        // are V and 5 and 7 are H; other cases take the first match in all eight slots, where
        // slots 0 and 1 are V and slots 2 and 3 are H, repeating every four.
        if (wb && qwbHybrid)
        {
            for (index = 4; index < 8; index++)
            {
                if (m_inputMap[index] == inputNum)
                    break;
            }

            if (index < 8)
                return wbPolarMap[index % 4];
        }
        else
        {
            for (index = 0; index < 8; index++)
            {
                if (m_inputMap[index] == inputNum)
                    break;
            }

            if (index < 8)
                return stdPolarMap[index % 4];
        }

        // With no match the default polarity of position i is used, so i must be 0 to 3 here.
        return stdPolarMap[i];
    }

    [return: MarshalAs(UnmanagedType.U2)]
    public Char getBand(int i)
    {
        int index = 0;
        int inputNum = getInputNum(i);

        // The first matching slot decides: slots 0 and 2 mod 4 are Low, slots 1 and 3 High, and no
        // match gives 'L'.
        for (index = 0; index < 8; index++)
        {
            if (m_inputMap[index] == inputNum)
                break;
        }

        if (index >= 8)
            return 'L';

        return stdBandMap[index % 4];
    }

    /// <summary>
    /// Wideband default: positions 0 and 1 are A and the rest B, then the same satCD and group
    /// shifts as getSat apply.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U2)]
    public Char getDefWbSat(int i)
    {
        Char sat = 'A';

        if (i >= 2)
        {
            sat = 'B';
        }

        if (m_satCD)
        {
            sat = (Char)(sat + 2);
        }

        if (satGroup > 0 && satGroup < 4)
        {
            sat = (Char)(satGroup * 4 + sat);
        }

        return sat;
    }

    public String getDefBandStr(int i)
    {
        if (stdBandMap[i % 4] == 'H')
            return "High";

        return "Low";
    }

    /// <summary>
    /// Reduces idx mod 4, then again mod a shorter table: for firmware 10's {1,2}, position 3 gives
    /// 3 % 2 = 1 and so 2. With firmware 20 and an identity hardware map, idx 6 gives 2 and so 4.
    /// </summary>
    public int getInputNum(int idx)
    {
        idx %= 4;

        int[] itemsNum = this.itemsNum;
        int itemsLength = itemsNum.Length;

        if (itemsLength <= idx)
            idx = idx % itemsLength;

        // The hardware map only reorders four-entry tables, and its values must be 0 to 3.
        if ((m_inputHwMap != null) &&
            (m_inputHwMap.Length == 4) &&
            (itemsLength == 4))
        {
            return itemsNum[m_inputHwMap[idx]];
        }

        return itemsNum[idx];
    }

    [return: MarshalAs(UnmanagedType.U2)]
    public Char getDefPolar(int mapIdx)
    {
        return stdPolarMap[mapIdx % 4];
    }

    [return: MarshalAs(UnmanagedType.U2)]
    public Char getDefWbPolar(int mapIdx)
    {
        return wbPolarMap[mapIdx % 4];
    }

    [return: MarshalAs(UnmanagedType.U2)]
    public Char getDefBand(int mapIdx)
    {
        return stdBandMap[mapIdx % 4];
    }

    /// <summary>
    /// True only for hybrid setups whose version top byte is at least 0x14 and whose third byte is
    /// 0x2C to 0x31. The byte subtraction wraps lower values to large numbers: 0x2B gives 0xFF and
    /// fails, while 0x2E gives 2 and passes.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasQtWbSwitch()
    {
        if (qwbHybrid)
        {
            Int32 ver = (Int32)cfgVersion;
            byte Min = (byte)(ver >> 16);
            byte Major = (byte)(ver >> 24);
            byte id = 0x2C;

            if (Major >= 0x14 && (byte)(Min - id) <= 0x05)
                return true;
        }

        return false;
    }

    public void printInputMap()
    {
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

    public int inputA
    {
        set 
        { 
            m_inputA = value; 
        } 
        get 
        { 
            return m_inputA; 
        } 
    }

    public int inputB
    {
        set 
        { 
            m_inputB = value; 
        } 
        get 
        { 
            return m_inputB; 
        } 
    }

    public int inputC
    {
        set 
        { 
            m_inputC = value; 
        } 
        get 
        { 
            return m_inputC; 
        } 
    }

    public int inputD
    {
        set 
        { 
            m_inputD = value; 
        } 
        get 
        { 
            return m_inputD; 
        } 
    }

    public int[] inputMap
    {
        set 
        { 
            m_inputMap = value; 
        } 
        get 
        { 
            return m_inputMap; 
        } 
    }

    /// <summary>
    /// Replaced with identity by every init call.
    /// </summary>
    public int[] inputHwMap
    {
        set 
        { 
            m_inputHwMap = value; 
        } 
        get 
        { 
            return m_inputHwMap; 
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

    public bool hybrid
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return qwbHybrid;
        }
    }
}

/// <summary>
/// Decodes a single reset byte: the low nibble is the satellite index, bits 4 and 7 the LO set and
/// bits 5 and 6 the group; 0xFF means no code, and every getter then returns 0.
/// </summary>
public struct ResetDBCode
{
    private byte rstCode;

    public ResetDBCode(byte code)
    {
        rstCode = code;
    }

    public void setCode(byte code)
    {
        rstCode = code;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isValid()
    {
        if (rstCode == 0xFF)
            return false;

        return true;
    }

    /// <summary>
    /// A low nibble of 3, 4, 6 or 8 means satCD; 0xFF has nibble 15 and so reads false without a
    /// separate check.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool isSatCD()
    {
        switch (rstCode & 0xF)
        {
            case 3:
            case 4:
            case 6:
            case 8:
                return true;

            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Bit 4 alone gives set 1, bit 7 gives 2 and both give 3, e.g. 0x93 gives 3 and 0x45 gives 0.
    /// </summary>
    public byte getLOSetIdx()
    {
        byte set = 0;

        if (rstCode != 0xFF)
        {
            set = (byte)((rstCode & 0x10) >> 4);

            if ((rstCode & 0x80) != 0)
            {
                set = 2;
            }

            if ((rstCode & 0x90) == 0x90)
            {
                set = 3;
            }
        }

        return set;
    }

    public byte getSatIdx()
    {
        byte sat = 0;

        if (rstCode == 0xFF)
            return sat;

        // Nibbles 9 to 15 are treated as 0.
        sat = (byte)(rstCode & 0xF);

        if (sat >= 9)
            sat = 0;

        return sat;
    }

    public byte getGrpIdx()
    {
        if (rstCode == 0xFF)
            return 0;

        // Bits 5 and 6 give groups 0 to 3, e.g. 0x45 gives 2.
        byte grp = (byte)((rstCode & 0x60) >> 5);

        return grp;
    }
}

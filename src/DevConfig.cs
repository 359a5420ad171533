/*
 * Describes a device's input wiring and output mode. CDevConfig holds an eight-entry port map, and
 * getInputPort derives the INPUT kind from it. updateInput feeds getInputPort the current hybrid
 * state and SAT C/D choice, and the isQuattro, isWideBand and isSatCD predicates then classify
 * Input, each also offered in a static form taking the value as an argument. DevInput and
 * DevOutput simply hold a pair of LO objects, or a mask with a legacy flag.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;

public class DevInput
{
    public LO LoA;
    public LO LoB;

    public DevInput(LO lo, LO loB)
    {
        LoA = lo;
        LoB = loB;
    }
}

public class DevOutput
{
    public int Mask;
    public bool Legacy;

    public DevOutput(int mask, [MarshalAs(UnmanagedType.U1)] bool legacy)
    {
        Mask = mask;
        Legacy = legacy;
    }
}

public class CDevConfig
{
    public enum INPUT : uint
    {
        UNKNOWN = 0,
        QUATTRO_A = 1,
        QUATTRO_B = 2,
        QUATTRO_C = 3,
        QUATTRO_D = 4,
        /// <summary>
        /// 1 | 2 | 3 | 4 evaluates to 7, the upper bound of the static isQuattro range test.
        /// </summary>
        QUATTRO_ABCD = ((QUATTRO_A | QUATTRO_B) | (QUATTRO_C | QUATTRO_D)),
        WIDEBAND_AB = 80,
        WIDEBAND_CD = 96,
        WIDEBAND_A = 16,
        WIDEBAND_B = 32,
        WIDEBAND_C = 48,
        WIDEBAND_D = 64,
        /// <summary>
        /// 16 | 32 | 48 | 64 evaluates to 112, the upper bound of the static isWideBand range test.
        /// </summary>
        WIDEBAND_ABCD = ((WIDEBAND_A | WIDEBAND_B) | (WIDEBAND_C | WIDEBAND_D)),
        HYBRID_QWB = 128
    }

    public enum OUTPUT : int
    {
        INDEPENDENT = 0,
        SHARED = 1,
    }

    public INPUT Input;
    public int[] InputMap;
    public bool SatCD;
    // USED ONLY FOR SAT_CD EMMITER
    public Byte SatGroup;

    public CDevChannel.MODE Mode;
    public OUTPUT Output;

    // QUATTRO CASCADE MODE
    // UNIVERSAL QUATTRO MODE
    public bool Chained;

    public bool SupportLegacy;
    public bool SupportSky;
    public bool Legacy;

    // ENABLE REMAP FEATURE (ONLY QUATTRO)
    // REMAP FEATURES ENABLED
    public bool EnableRemap;
    public bool Remap;

    // ENABLE DLNB FEATURES (WITH LNBF ONLY)
    // DLNB FEATURES ENABLED (REQUIRES DOS 2155+)
    public bool EnableDlnb;
    public bool Dlnb;
    public readonly DLNB_Status DlnbStatus;

    [return: MarshalAs(UnmanagedType.U1)] public bool isQuattro()
    {
        switch (this.Input)
        {
            case INPUT.QUATTRO_A:
            case INPUT.QUATTRO_B:
            case INPUT.QUATTRO_C:
            case INPUT.QUATTRO_D:
            case INPUT.QUATTRO_ABCD:
                return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)] public static bool isQuattro(INPUT Input)
    {
        return (Input >= INPUT.QUATTRO_A && Input <= INPUT.QUATTRO_ABCD) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)] public bool isWideBand()
    {
        switch (this.Input)
        {
            case INPUT.WIDEBAND_A:
            case INPUT.WIDEBAND_B:
            case INPUT.WIDEBAND_C:
            case INPUT.WIDEBAND_D:
            case INPUT.WIDEBAND_AB:
            case INPUT.WIDEBAND_CD:
            case INPUT.WIDEBAND_ABCD:
                return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)] public static bool isWideBand(INPUT Input)
    {
        return (Input >= INPUT.WIDEBAND_A && Input <= INPUT.WIDEBAND_ABCD) ? true : false;
    }

    /// <summary>
    /// For HYBRID_QWB the answer comes from the SatCD field. Otherwise only the C and D quattro and
    /// wideband inputs count, so WIDEBAND_AB and WIDEBAND_ABCD return false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)] public bool isSatCD()
    {
        if (this.Input == INPUT.HYBRID_QWB)
            return this.SatCD;
        
        switch (this.Input)
        {
            case INPUT.QUATTRO_C:
            case INPUT.QUATTRO_D:
            case INPUT.WIDEBAND_CD:
            case INPUT.WIDEBAND_C:
            case INPUT.WIDEBAND_D:
                return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)] public static bool isSatCD(INPUT Input)
    {
        switch (Input)
        {
            case INPUT.QUATTRO_C:
            case INPUT.QUATTRO_D:
            case INPUT.WIDEBAND_CD:
            case INPUT.WIDEBAND_C:
            case INPUT.WIDEBAND_D:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the caller's array reference, so later changes to that array are seen by updateInput.
    /// DlnbStatus is created once here and, being readonly, is never reassigned.
    /// </summary>
    public CDevConfig(int[] inmap)
    {
        InputMap = inmap;
        DlnbStatus = new DLNB_Status();
    }

    [return: MarshalAs(UnmanagedType.U1)] public bool isQuattroOrHybrid()
    {
        return (this.isQuattro() || Input == INPUT.HYBRID_QWB) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)] public bool isWideBandOrHybrid()
    {
        return (this.isWideBand() || Input == INPUT.HYBRID_QWB) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]public bool isHybrid()
    {
        return (Input == INPUT.HYBRID_QWB) ? true : false;
    }

    public void updateInput()
    {
        // isSatCD is evaluated before Input is overwritten. A hybrid Input is passed as mixedQWB,
        // so a configuration that is HYBRID_QWB stays hybrid on every later call.
        this.Input = getInputPort((this.Input == INPUT.HYBRID_QWB), this.InputMap, this.isSatCD());
    }

    /// <summary>
    /// Returns HYBRID_QWB at once when mixedQWB is set. Otherwise it needs exactly eight port
    /// values, the first four for LO A and the last four for LO B, and any other array returns
    /// UNKNOWN.
    /// </summary>
    public static INPUT getInputPort([MarshalAs(UnmanagedType.U1)] bool mixedQWB, int[] ports, [MarshalAs(UnmanagedType.U1)] bool sat_cd)
    {
        bool chained = true;
        Dictionary<int, int> LoA = new Dictionary<int, int>();
        Dictionary<int, int> LoB = new Dictionary<int, int>();

        if (mixedQWB)
            return INPUT.HYBRID_QWB;

        if (ports != null && ports.Length == 8)
        {
            // Collects the distinct values below 15 on each side and clears chained if any A port
            // differs from its B partner. Values of 15 or more are not counted but are still
            // compared.
            for (int i = 0; i < 4; i++)
            {
                if (ports[i] < 15)
                    LoA[ports[i]] = 1;
                if (ports[i + 4] < 15)
                    LoB[ports[i + 4]] = 1;
                chained = (ports[i] == ports[i + 4]) ? chained : false;
            }

            // {0,1,2,3,0,1,2,3} gives four distinct values per side and stays chained, so
            // QUATTRO_ABCD, while {0,1,2,3,4,5,6,7} gives HYBRID_QWB. {0,1,15,15,15,15,15,15}
            // counts two on A and none on B, so WIDEBAND_A, or WIDEBAND_C with sat_cd. Counts
            // matching no rule, such as three, fall through to UNKNOWN.
            if (LoA.Count == LoB.Count && LoA.Count == 4)
                return (chained) ? INPUT.QUATTRO_ABCD : INPUT.HYBRID_QWB;

            if (LoA.Count == 4)
                return (sat_cd) ? INPUT.QUATTRO_C : INPUT.QUATTRO_A;

            if (LoB.Count == 4)
                return (sat_cd) ? INPUT.QUATTRO_D : INPUT.QUATTRO_B;

            if (LoA.Count == LoB.Count && LoA.Count == 2)
                return (chained) ? INPUT.WIDEBAND_ABCD : ((sat_cd) ? INPUT.WIDEBAND_CD : INPUT.WIDEBAND_AB);

            if (LoA.Count == 2)
                return (sat_cd) ? INPUT.WIDEBAND_C : INPUT.WIDEBAND_A;

            if (LoB.Count == 2)
                return (sat_cd) ? INPUT.WIDEBAND_D : INPUT.WIDEBAND_B;
        }
        return INPUT.UNKNOWN;
    }
}

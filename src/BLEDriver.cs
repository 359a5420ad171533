using System;
using System.Security.Cryptography;

public partial class BLEDriver
{
    public static void unregisterDelegate(int token)
    {
        unsafe
        {
            Module1.bleUnregisterDelegate((Module1.bleInstance()), (token));
        }
    }

    public static void unregisterConLostDelegate(int token)
    {
        unsafe
        {
            Module1.bleUnregisterConLostDelegate((Module1.bleInstance()), (token));
        }
    }

    /// <summary>
    /// Scan-stopped tokens are released through the same call as general delegates.
    /// </summary>
    public static void unregisterScanStoppedDelegate(int token)
    {
        unsafe
        {
            Module1.bleUnregisterDelegate((Module1.bleInstance()), (token));
        }
    }

    public static bool init(bool startScan)
    {
        // Initializes if the library is already loaded or the platform reports BLE support;
        // returns false otherwise.
        if (Module1.bleDllLoaded || bleSupported())
        {
            unsafe
            {
                if (Module1.bleInit((Module1.bleInstance()), startScan))
                {
                    Console.WriteLine("BLE library loaded !\n");
                    return true;
                }
            }
        }
        return false;
    }

    public static void term()
    {
        if (Module1.bleDllLoaded)
        {
            unsafe
            {
                Module1.bleTerm((Module1.bleInstance()));
            }
        }
    }

    /// <summary>
    /// Formats the low 48 bits as six hex pairs, most significant first, e.g. 0x0011223344AA gives
    /// 00:11:22:33:44:AA; the top 16 bits are ignored.
    /// </summary>
    public static string macAdrToStr(UInt64 adr)
    {
        string ret;
        byte res;
        ret = ((byte)(adr >> 5 * 8)).ToString("X2");
        for (int i = 4 * 8; i >= 0; i -= 8)
        {
            res = ((byte)(adr >> i));
            ret = ret + ":" + res.ToString("X2");
        }
        return ret;
    }
}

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

    public static bool bleSupported()
    {
        unsafe
        {
            return Module1.bleSupported((Module1.bleInstance()));
        }
    }

    public static bool connect(ulong adr)
    {
        unsafe
        {
            return Module1.bleConnect((Module1.bleInstance()), (adr));
        }
    }

    public static void disconnect()
    {
        unsafe
        {
            Module1.bleDisconnect((Module1.bleInstance()));
        }
    }

    public static string getConnectedName()
    {
        unsafe
        {
            return Module1.bleGetConnectedName((Module1.bleInstance()));
        }
    }

    /// <summary>
    /// Bytes received from the connected programmer, at most len; 0 when nothing came within
    /// timeout milliseconds, negative when there is no connection.
    /// </summary>
    public static unsafe int readData(byte* data, uint len, int timeout)
    {
        return Module1.bleReadData((Module1.bleInstance()), data, len, timeout);
    }

    /// <summary>
    /// Sends the bytes to the connected programmer; true when they were sent.
    /// </summary>
    public static unsafe bool writeData(byte* data, uint len)
    {
        return Module1.bleWriteData((Module1.bleInstance()), data, len);
    }

    public static void purge()
    {
        unsafe
        {
            Module1.blePurge((Module1.bleInstance()));
        }
    }

    /// <summary>
    /// The returned token releases the delegate through unregisterConLostDelegate.
    /// </summary>
    public static int registerConLostDelegate(ConLostDelegate d)
    {
        unsafe
        {
            return Module1.bleRegisterConLostDelegate((Module1.bleInstance()), (d));
        }
    }

    /// <summary>
    /// Called with the number of devices found so far while a scan runs; the token releases it
    /// through unregisterDelegate.
    /// </summary>
    public static int registerDelegate(FoundDevsDelegate d)
    {
        unsafe
        {
            return Module1.bleRegisterDelegate((Module1.bleInstance()), (d));
        }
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

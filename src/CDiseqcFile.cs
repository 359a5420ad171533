/*
 * Turns lines of whitespace-separated two-digit hex tokens into byte arrays, one line per readLine
 * call, and can instead scan the file for a firmware and database version line. The static parse
 * helpers do the token conversion; readLine skips empty lines and passes the first non-empty one
 * to them. getVersionInfo consumes the stream up to an "FW" line and closes the reader whenever
 * one exists, so no further lines can be read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;		//IEnumerator
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

public class CDiseqcFile : CTxtFile
{
    public CDiseqcFile(string fileName) : base(fileName)
    {
    }

    /// <summary>
    /// Converts the tokens from offset to the end. An offset equal to the length yields an empty
    /// array, while a null array, an offset past the end or any token that fails to parse yields
    /// null.
    /// </summary>
    public static byte[] parse(String[] split, int offset)
    {
        if (split != null)
        {
            if (offset > split.Length)
                return null;

            byte[] data = new byte[split.Length - offset];

            for (int i = offset; i < split.Length; i++)
            {
                byte cmd = 0;

                if (parse(split[i], ref cmd))
                {
                    data[i - offset] = cmd;
                }
                else
                {
                    return null;
                }
            }

            return data;
        }

        return null;
    }

    /// <summary>
    /// Accepts exactly two hex digits in either case, most significant first: "1F" gives 1*16 + 15
    /// = 31. val is overwritten even when a later character makes it return false.
    /// </summary>
    public static bool parse(String str, ref byte val)
    {
        if (str.Length == 2)
        {
            val = 0;

            for (int i = 0; i < 2; i++)
            {
                char ch = str[i];

                if (ch >= '0' && ch <= '9')
                {
                    val <<= 4;
                    val += (byte)(ch - '0');
                    continue;
                }

                if (ch >= 'A' && ch <= 'F')
                {
                    val <<= 4;
                    val += (byte)(ch - 'A' + 10);
                    continue;
                }

                if (ch >= 'a' && ch <= 'f')
                {
                    val <<= 4;
                    val += (byte)(ch - 'a' + 10);
                    continue;
                }

                return false;
            }

            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Reads lines until one splits into at least one token, then parses it from offset 0; if the
    /// stream ends first, split is left null and the result is null.
    /// </summary>
    public override byte[] readLine()
    {
        if (m_sr == null)
            return null;
        
        string[] split;

        // Being a do-while, this reads one line even when Peek already reports the end.
        do
        {
            split = CStringConverter.splitSpace(m_sr.ReadLine());

            if (split != null)
            {
                if (split.Length == 0)
                    split = null;
                
                if (split != null)
                    break;
            }
        }
        while (m_sr.Peek() >= 0);

        return parse(split, 0);
    }

    /// <summary>
    /// U1 marshals the bool as a single byte for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool getVersionInfo(VersionInfo vi)
    {
        if (vi != null && m_sr != null && !m_sr.EndOfStream)
        {
            string[] split;
            bool found = false;

            while (true)
            {
                split = CStringConverter.splitXmlSpace(m_sr.ReadLine());

                // The version line must have more than three tokens with "FW" as the second; the
                // third token is the firmware version.
                if (split != null && split.Length > 3 && split[1] == "FW")
                {
                    found = true;
                    break;
                }

                if (m_sr.EndOfStream)
                    break;
            }

            if (found)
            {
                m_sr.Close();
                // The numeric fields are reset before parsing, but databaseVersion keeps its
                // earlier text when the line has no DB part.
                vi.firmware = vi.database = 0;
                String dbVersion, fwVersion;

                vi.firmwareVersion = fwVersion = split[2];
                // Commas become dots before conversion, e.g. "1,23" becomes "1.23".
                vi.firmwareVersion = fwVersion = fwVersion.Replace(',', '.');
                vi.firmware = (uint)Module1.versionStrToInt(fwVersion);

                if (split.Length > 5 && split[4] == "DB")
                {
                    vi.databaseVersion = dbVersion = split[5];
                    vi.databaseVersion = dbVersion = dbVersion.Replace(',', '.');
                    int dbVer = Module1.versionStrToInt(dbVersion);
                    vi.database = (uint)dbVer;

                    // A database version that converts to 0 is shown as an empty string.
                    if (dbVer == 0)
                        vi.databaseVersion = "";
                }

                return true;
            }
        }

        if (m_sr != null)
            m_sr.Close();
        // Keeps this object reachable until the reader has been closed.
        GC.KeepAlive(this);

        return false;
    }

    /// <summary>
    /// Output holder filled by getVersionInfo with the version texts using dots and their integer
    /// forms from Module1.versionStrToInt.
    /// </summary>
    public class VersionInfo
    {
        public String databaseVersion;
        public String firmwareVersion;
        public uint firmware;
        public uint database;
    }
}

/*
 * Turns raw device data into display text and splits configuration-style lines into tokens, using
 * static methods with no shared state. The integer firmware overloads break a value into
 * big-endian bytes and pass them to the byte-array form, which joins decimal bytes with a
 * separator. firmwareDesc combines the hex and decimal forms of one value. The pointer and array
 * readers take ASCII text up to a NUL or a given length. ToHex and the Format methods clamp to the
 * array length and end every item with a space, and the split helpers cut at ';', '=' or ',' and
 * drop empty tokens.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

public class CStringConverter
{
    /// <summary>
    /// Joins each byte as a decimal number with sep between bytes and none at the ends, so {1, 2,
    /// 3} with '.' gives "1.2.3"; a null array gives an empty string.
    /// </summary>
    public static string firmware( byte[] version, [MarshalAs(UnmanagedType.U2)] char sep )
    {
        if ( version == null )
        {
            return "";
        }

        int i;
        string str = version[0].ToString();
        
        for( i = 1; i < version.Length; i ++ )
        {
            string val = version[i].ToString();
            str = str + sep + val;
        }

        return str;
    }

    public static string firmware( UInt32 version, [MarshalAs(UnmanagedType.U2)] char sep )
    {
        byte[] byteArray = new Byte[4];

        byteArray[0] = (byte)((version>>24)); 
        byteArray[1] = (byte)((version>>16)); 
        byteArray[2] = (byte)((version)>>8); 
        byteArray[3] = (byte)(version);
        
        return firmware(byteArray, sep);
    }

    public static string firmware(UInt16 version, [MarshalAs(UnmanagedType.U2)] char sep)
    {
        byte[] byteArray = new Byte[2];

        // 0x0102 becomes {1, 2} and prints as "1.2" with '.'.
        byteArray[0] = (byte)((version)>>8); 
        byteArray[1] = (byte)(version);
        
        return firmware(byteArray, sep);
    }

    public static string firmwareHex( byte[] version, [MarshalAs(UnmanagedType.U2)] char sep )
    {
        if ( version == null )
        {
            return "";
        }

        int i;
        // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} with ' ' gives "0A FF".
        string str = version[0].ToString("X2");
        
        for( i = 1; i < version.Length; i ++ )
        {
            string val = version[i].ToString("X2");
            str = str + sep + val;
        }

        return str;
    }

    public static string firmwareDesc( UInt32 version )
    {
        byte[] byteArray = new Byte[4];

        byteArray[0] = (byte)((version>>24)); 
        byteArray[1] = (byte)((version>>16)); 
        byteArray[2] = (byte)((version)>>8); 
        byteArray[3] = (byte)(version);      
        
        string s1 = firmwareHex(byteArray, ' ');
        string s2 = " / ";
        string s3 = firmware(byteArray, '.');
        string s4 = " )\n";
        
        return "  ( 0x" + s1 + s2 + s3 + s4;
    }

    /// <summary>
    /// Decodes exactly size bytes as ASCII, even if a NUL falls inside them; size readable bytes
    /// must exist at cstring.
    /// </summary>
    public static unsafe string CString( sbyte* cstring, int size )
    {
        ASCIIEncoding ascii = new ASCIIEncoding();
        return new String( cstring, 0, size, ascii );
    }

    public static unsafe string CString(sbyte* cstring)
    {
        sbyte* p;
        int size;
        ASCIIEncoding ascii = new ASCIIEncoding();

        p = cstring;
        // Walks to the terminating zero byte, which the buffer must contain; the terminator is not
        // part of the string.
        while (*p != 0)
            p++;
        size = (int)(p - cstring);

        return new String( cstring, 0, size, ascii );;
    }

    public static string ToAscii( byte[] data )
    {
        if ( data == null )
        {
            return "";
        }

        int i;
        int size = data.Length;
        char[] chars = new char[size];

        // Copies bytes until the first one that is 0 or 128 or above, then cuts the length there,
        // so {0x41, 0x42, 0x00, 0x43} gives "AB".
        for( i = 0; i < size; i++ )
        {
            byte b = data[i];
            if ( b > 0 && b < 128) 
                chars[i] = (char)b;
            else
            {
                size = i;
                break;
            }
        }

        return new String( chars, 0, size );
    }

    public static string ToHex( byte[] data )
    {
        if ( data == null ) 
        {
            return "";
        }

        return ToHex( data, data.Length );
    }

    public static string ToHex( byte[] data, int size )
    {
        if ( data == null ) 
        {
            return "";
        }

        // size is clamped to the array length, so asking for 10 bytes of a 4-byte array prints
        // only 4.
        int i = data.Length;

        if ( i < size )
            size = i;
        else
            i = size;
        
        string str = null;
        
        // Every byte is followed by a space, for example "0A FF ". When size is zero or negative
        // the loop never runs and the result is null, not an empty string.
        for( i = 0; i < size; i ++ )
        {
            string val = " ";
            byte b = data[i];
            val = b.ToString("X2");       
            str = str + val + " ";
        }

        return str;
    }

    /// <summary>
    /// There is no array length to clamp against here, so size bytes must be readable at data.
    /// </summary>
    public static unsafe string ToHex(byte* data, int size)
    {
        if ( data == null ) 
        {
            return "";
        }

        int i;      
        string str = null;
        
        for( i = 0; i < size; i ++ )
        {
            string val = " ";
            byte b = data[i];
            val = b.ToString("X2");       
            str = str + val + " ";
        }

        return str;
    }

    public static String[] splitSpace( String str )
    {
        if ( str == null )
            return null;
        // Everything from the first ';' on is dropped, then spaces and tabs split the rest with
        // empty tokens removed, so "a  b ;c" gives {"a", "b"}.
        str = str.Split(';')[0];
        char[] chars = new char[2] { ' ', '\t' };
        return str.Split(chars, StringSplitOptions.RemoveEmptyEntries);
    }

    public static String[] splitXmlSpace(String str)
    {
        if (str == null)
            return null;
        // A literal "&nbsp;" counts as a separator, the same as a space.
        str = str.Replace("&nbsp;", " ");
        char[] chars = new char[2] { ' ', '\t' };
        return str.Split(chars, StringSplitOptions.RemoveEmptyEntries);
    }

    public static String[] splitAssign( String str )
    {
        if ( str == null )
            return null;

        // Tokens are not trimmed, so "key = value ;x" gives {"key ", " value "}; a line with no
        // '=' comes back as one token.
        str = str.Split(';')[0];
        char[] chars = new char[1] { '=' };
        return str.Split( chars, StringSplitOptions.RemoveEmptyEntries);
    }

    public static String[] splitComma( String str )
    {
        if ( str == null )
            return null;

        // Empty fields are removed, so "a,,b" gives {"a", "b"} and later fields shift to lower
        // positions.
        char[] chars = new char[1] { ',' };
        return str.Split( chars, StringSplitOptions.RemoveEmptyEntries);
    }

    public static string ToName( sbyte[] data )
    {
        int i;
        string str = ""; 

        if ( data == null )
        {
            return str;
        }

        // Stops at the first zero. Each sbyte is cast straight to char, so negative values become
        // characters U+FF80 to U+FFFF.
        for( i = 0; i < data.Length; i ++ )
        {
            sbyte b = data[i];
            if (b == 0)
                break;
            str += ((char)b).ToString();
        }

        return str;
    }

    public static string FormatDoubles( double[] data )
    {
        if ( data == null ) 
        {
            return "";
        }

        return FormatDoubles(data, data.Length);
    }

    public static string FormatUInts(UInt32[] data)
    {
        if (data == null)
        {
            return "";
        }

        return FormatUInts(data, data.Length);
    }

    public static string FormatDoubles( double[] data, int size )
    {
        if ( data == null )
        {
            return "";
        }

        // Same clamping and trailing-space layout as ToHex. Values use the current culture's
        // ToString, so the decimal separator can be a comma.
        int i = data.Length;

        if ( i < size )
            size = i;
        else
            i = size;
        
        string str = null;
        
        for( i = 0; i < size; i ++ )
        {
            string val = " ";
            double value = data[i];
            val = value.ToString();       
            str = str + val + " ";
        }

        return str;
    }

    public static string FormatUInts(UInt32[] data, int size)
    {
        if (data == null)
        {
            return "";
        }

        // Clamped the same way, and the result is null when size is zero or less.
        int i = data.Length;

        if (i < size)
            size = i;
        else
            i = size;

        string str = null;

        for (i = 0; i < size; i++)
        {
            string val = " ";
            UInt32 value = data[i];
            val = value.ToString();
            str = str + val + " ";
        }

        return str;
    }
}

/*
 * Opens a file for reading only, letting others read it too, and reports its length and position
 * as ints. A failed open is printed to the console instead of thrown, which leaves the stream
 * null, so Length and Position read 0 and the base read() and readLine() return null. close() and
 * Dispose() both close the stream and set it to null, so repeated calls do nothing.
 */
using System.IO;
using System;
using System.Runtime.InteropServices;



public class CLocalFile : IFile, IDisposable
{
    protected FileStream m_fs;

    //Constructor
    public CLocalFile(string fileName)
    {
        m_fs = null;
        if (fileName != null)
        {
            try
            {
                m_fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {               
                Console.WriteLine("Exception: ({0})", e);
            }
        }
    }

    #region IFile Members

    public virtual int Length
    {
        get
        {
            // The long length is cast to int, so a file over int.MaxValue bytes does not fit the
            // result.
            return (int)(m_fs != null ? m_fs.Length : 0);
        }
    }

    public virtual int Position
    {
        get
        {
            return (int)(m_fs != null ? m_fs.Position : 0);
        }
    }

    public virtual byte[] read()
    {
        return null;
    }
    public virtual byte[] readLine()
    {
        return null;
    }

    #endregion

    #region IDisposable Members

    public virtual void close()
    {
        if (m_fs != null)
        {
            m_fs.Close();
            m_fs = null;
        }
    }
    public void resetPosition()
    {
        if (m_fs != null)
        {
            m_fs.Position = 0;
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
       
        if (disposing)
        {
            close();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}

/*
 * Adds a StreamReader over the base class's file stream, left null when no stream was opened, and
 * disposes the reader before the base resources.
 */
using System;
using System.IO;

public class CTxtFile : CLocalFile
{
    protected StreamReader m_sr;

    public CTxtFile(string fileName) : base(fileName) 
    {
        m_sr = null;

        try
        {
            if (m_fs != null)
            {
                m_sr = new StreamReader(m_fs);
            }
        }
        catch (Exception e)
        {
            // If the reader cannot be created, the base resources are released before rethrowing.
            base.Dispose(true);
            throw e;
        }
    }

    void dispose()
    {
        if (m_sr != null)
        {
            m_sr.Close();
            m_sr = null;
        }
    }

    /// <summary>
    /// When disposing, the finally block makes sure the base cleanup runs even if closing the
    /// reader throws; the finalizer path skips the managed reader.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                dispose();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}

/*
 * Reads the file as bytes through a BinaryReader over the base class's stream. read() asks for
 * Length bytes, and null comes back when Length is 0, including when the file failed to open.
 */
using System.IO;

public class CBinaryFile : CLocalFile
{
    public CBinaryFile(string fileName)
        :base(fileName)
    {
        m_br = null;
        try
        {
            if (m_fs != null)
            {
                m_br = new BinaryReader(m_fs);
            }
        }
        catch
        {
            Dispose(true);
            throw;
        }
    }
    
    #region IFile Members
    public byte[] read(int length)
    {
        
        if (this.Length != 0)
        {
            return m_br.ReadBytes(length);
        }

        return null;
    }

    public override byte[] read()
    {
        return read(this.Length);
    }

    #endregion





    // Member Componets
    private System.IO.BinaryReader m_br;
}

/*
 * Loads configuration data in several forms. Text passed in memory is written to a temporary file
 * named at construction, then parsed by ParseLib.parseFile. Named text files are parsed the same
 * way, binary files are read by CBinaryFile, and probe-filter files are converted by
 * CRequestParser.Config. The temporary file is deleted by Dispose, so dispose the loader once
 * load_db is no longer needed.
 */
using System;
using System.IO;

public class CLoader : IDisposable
{
    private string m_file;

    public CLoader()
    {
        this.m_file = Module1.createTempFileName();
        GC.KeepAlive((object)this);
    }

    private void deleteTempFile()
    {
        string mFile = this.m_file;
        if (mFile != null)
            File.Delete(mFile);
        GC.KeepAlive((object)this);
    }

    /// <summary>
    /// Overwrites the temporary file with cfg on each call and closes the writer before parsing, so
    /// the parser sees the whole text. A null cfg or a refused parse returns null.
    /// </summary>
    public byte[] load_db(string cfg)
    {
        if (this.m_file != null && cfg != null)
        {
            StreamWriter streamWriter = new StreamWriter(this.m_file);
            streamWriter.Write(cfg);
            streamWriter.Close();
            string mFile = this.m_file;
            CfgFileData cfgFileData = (CfgFileData)null;
            if (mFile != null)
            {
                cfgFileData = new CfgFileData();
                if (!ParseLib.parseFile(mFile, cfgFileData))
                    cfgFileData = (CfgFileData)null;
            }
            if (cfgFileData != null)
                return cfgFileData.data;
        }
        return (byte[])null;
    }

    public CfgFileData load_txt(string filename)
    {
        if (filename != null)
        {
            CfgFileData cfgFileData = new CfgFileData();
            if (ParseLib.parseFile(filename, cfgFileData))
                return cfgFileData;
        }
        return (CfgFileData)null;
    }

    public byte[] load_bin(string filename)
    {
        if (filename != null)
        {
            CBinaryFile cbinaryFile = new CBinaryFile(filename);
            byte[] numArray = cbinaryFile.read();
            cbinaryFile.close();
            return numArray;
        }
        return (byte[])null;
    }

    public byte[] load_dsq(string filename)
    {
        return CRequestParser.Config(CProbeFilter.load(filename));
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            this.deleteTempFile();
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize((object)this);
    }
}

using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System;

public class CParser
{
    /// <summary>
    /// Full path as passed in, returned unchanged for TXT.
    /// </summary>
    private string m_filename;
    /// <summary>
    /// File name without its directory or its last four characters; the parser's output files share
    /// this name.
    /// </summary>
    private string m_base;

    public CParser(string filename)
    {
        ProcessStartInfo start = null;
        string[] s = null;
        string f = null;
        IEnumerator i = null;
        char[] fsf = null;
        s = null;
        Process p = null;
        string[] files = null;
        i = null;
        f = null;
        start = null;
        p = null;
        m_filename = filename;

        fsf = new char[1];
        fsf[0] = '\\';
        s = filename.Split(fsf);
        // The name after the last backslash must be longer than four characters so that stripping
        // a four-character extension leaves something; otherwise nothing runs and m_base stays
        // null.
        if (s.Length != 0 && s[s.Length - 1].Length > 4)
        {
            if (Directory.Exists(@"output\"))
            {
                // Empties the output folder first so that files from an earlier input cannot be
                // found by the indexer.
                files = Directory.GetFiles(@"output\");
                i = files.GetEnumerator();
                while (i.MoveNext())
                {
                    f = (string)i.Current;
                    if (f.StartsWith(@"output\"))
                        File.Delete(f);
                }
            }

            start = new ProcessStartInfo("parseV021.exe");
            start.Arguments = "\"" + filename + "\"";
            start.WindowStyle = ProcessWindowStyle.Hidden;
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            p = Process.Start(start);
            // Blocks until the external parser exits, so its output files exist before the indexer
            // is used.
            p.WaitForExit();

            // For example, "C:\data\run1.txt" gives "run1", so BIN maps to "run1.bin".
            m_base = @"" + s[s.Length - 1].Substring(0, s[s.Length - 1].Length - 4);
        }
    }

    /// <summary>
    /// Relative path, resolved against the current working directory.
    /// </summary>
    public string Folder { get { return @"output\"; } }

    [System.Runtime.CompilerServices.IndexerName("Filename")]
    public string this[CFileDialog.EXT ext]
    {
        get
        {
            string f = null;
            switch (ext)
            {
                case CFileDialog.EXT.TXT: f = m_filename; break;
                case CFileDialog.EXT.BIN: f = m_base + ".bin"; break;
                case CFileDialog.EXT.DSQ: f = m_base + ".dsq"; break;
                case CFileDialog.EXT.LNB: f = m_base + ".lnb"; break;
                default: f = null; break;
            }
            // Returns null for unknown types and for files not found under the output folder
            // (the text file is checked at its own path).
            if (f == null || !File.Exists(ext == CFileDialog.EXT.TXT ? f : Folder + f))
                return null;
            // Non-TXT results are bare file names, so callers must prepend Folder to open them.
            return f;
        }
    }
}

/*
 * Wraps the Windows Forms open, save and folder dialogs and builds their filter strings from a
 * list of EXT values. The Previous file's name seeds the open and save dialogs, and its extension
 * preselects the save filter. None of the methods updates Previous, so callers must store the
 * chosen file there themselves. Each method returns null when the user cancels.
 */
using System;
using System.IO;
using System.Windows.Forms;

public class CFileDialog
{
    /// <summary>
    /// LAST has no filter text, so filter returns null for any list that contains it; File uses it
    /// to mean no extension chosen yet.
    /// </summary>
    public enum EXT : int
    {
        TXT = 0, BIN = 1, DSQ = 2, LNB = 3, DB = 4, HTML = 5, LAST = 6
    }

    public class File
    {
        public String name = "";
        public EXT ext = EXT.LAST;

        public File()
        {
        }

        public File(String filename, EXT extension)
        {
            name = filename;
            ext = extension;
        }
    }

    private File m_previous;

    public CFileDialog()
    {
        m_previous = new File();
    }

    public File Previous
    {
        get 
        { 
            return m_previous; 
        }
        set 
        { 
            m_previous = value; 
        }
    }

    /// <summary>
    /// Single-extension shortcut that builds the filter from one EXT.
    /// </summary>
    public string open(String title, EXT ext)
    {
        EXT[] arg = new EXT[1];
        arg[0] = ext;

        return open(title, filter(arg));
    }

    /// <summary>
    /// The filter uses the dialog's "description|pattern" pairs; the result is the chosen full
    /// path.
    /// </summary>
    public string open(String title, String filter)
    {
        using (OpenFileDialog fileDlg = new OpenFileDialog())
        {
            // Create a modal dialog box.
            fileDlg.Filter = filter;
            fileDlg.Title = title;
            fileDlg.FileName = m_previous.name;

            // Display dialog box.
            if (fileDlg.ShowDialog() == DialogResult.OK)
            {
                return fileDlg.FileName;
            }
        }

        return null;
    }

    /// <summary>
    /// Despite the name, this picks a folder; an empty selected path counts as a cancel.
    /// </summary>
    public string save(String description)
    {
        using (FolderBrowserDialog fileDlg = new FolderBrowserDialog())
        {
            fileDlg.Description = description;

            if (fileDlg.ShowDialog() == DialogResult.OK && fileDlg.SelectedPath != "")
            {
                return fileDlg.SelectedPath;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the chosen path together with the EXT of the selected filter entry.
    /// </summary>
    public File save(String title, EXT[] ext)
    {
        using (SaveFileDialog fileDlg = new SaveFileDialog())
        {
            fileDlg.Filter = filter(ext);
            fileDlg.Title = title;
            fileDlg.FileName = m_previous.name;

            // FilterIndex is 1-based, so position i maps to i + 1. If Previous.ext appears more
            // than once the last match wins, and if it is absent the dialog's default is kept.
            for (int i = 0; i < ext.Length; i++)
            {
                if (m_previous.ext == ext[i])
                    fileDlg.FilterIndex = i + 1;
            }

            if (fileDlg.ShowDialog() == DialogResult.OK) //modal form
            {
                if (fileDlg.FileName != "")
                {
                    // Converts back to a 0-based index into ext.
                    int idx = fileDlg.FilterIndex - 1;
                    return new File(fileDlg.FileName, ext[idx]);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Joins each extension's description and pattern with '|', e.g. {TXT, BIN} gives "Text File
    /// (*.txt)|*.txt|Binary File (*.bin)|*.bin". An empty array or any unlisted value yields null.
    /// </summary>
    private static String filter(EXT[] ext)
    {
        String filter = null;

        for (int i = 0; i < ext.Length; i++)
        {
            if (i > 0)
                filter += "|";

            switch (ext[i])
            {
                case EXT.TXT:
                    filter += "Text File (*.txt)|*.txt";
                    break;

                case EXT.BIN:
                    filter += "Binary File (*.bin)|*.bin";
                    break;

                case EXT.DSQ:
                    filter += "DiSEqC File (*.dsq)|*.dsq";
                    break;

                case EXT.LNB:
                    filter += "dLNB File (*.lnb)|*.lnb";
                    break;

                case EXT.DB:
                    filter += "Database (*.db)|*.db";
                    break;

                case EXT.HTML:
                    filter += "HTML File (*.htm, *.html)|*.htm;*.html";
                    break;           

                default:
                    return null;
            }
        }

        return filter;
    }
}

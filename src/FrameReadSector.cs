/*
 * Supplies two .bin file pickers for the property grid. The read frame uses the one that accepts
 * new files, since its path names where read data is saved, and its sector count starts at 1.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

public class BinFileEditor : FileNameEditor
{
    public BinFileEditor()
    { }

    protected override void InitializeDialog(OpenFileDialog pDlg)
    {
        pDlg.Title = "Select file";
        pDlg.Filter = "Bin Files (*.bin)|*.bin";
        // Leaving CheckFileExists false lets the user enter a file name that does not exist yet.
        pDlg.CheckFileExists = false;
    }
}

public class ExistBinFileEditor : FileNameEditor
{
    public ExistBinFileEditor()
    { }

    protected override void InitializeDialog(OpenFileDialog pDlg)
    {
        pDlg.Title = "Select file";
        pDlg.Filter = "Bin Files (*.bin)|*.bin";
        // With CheckFileExists true, the dialog accepts only an existing file, as
        // CFrameWriteSector's source path needs.
        pDlg.CheckFileExists = true;
    }
}

public class CFrameReadSector : CNvramEnter
{
    private string filePath;
    private uint numberOfSectors;

    public CFrameReadSector()
        : base("Read Memory Sector LZ", 6, 0)
    {
        this.NumberOfSectors = 1;
    }

    [EditorAttribute(typeof(BinFileEditor), typeof(UITypeEditor))]
    [Category("Properties")]
    [Description("File path to save binary data")]
    public string FilePath { get => this.filePath; set => this.filePath = value; }

    [Description("Number of flash memory sectors to read")]
    [Category("Properties")]
    public uint NumberOfSectors { get => this.numberOfSectors; set => this.numberOfSectors = value; }
}

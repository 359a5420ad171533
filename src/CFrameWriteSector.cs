/*
 * Defines a frame whose one editable property is a binary file path, and ExistBinFileEditor makes
 * the property grid offer a dialog that accepts only existing .bin files.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

class CFrameWriteSector : CNvramEnter
{
    private string filePath;

    public CFrameWriteSector()
        : base("Write Memory Sector LZ", 5, 0)
    {
    }

    [EditorAttribute(typeof(ExistBinFileEditor), typeof(UITypeEditor))]
    [Description("File path with binary data")]
    [Category("Properties")]
    public string FilePath { get => this.filePath; set => this.filePath = value; }
}

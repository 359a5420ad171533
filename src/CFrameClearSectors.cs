/*
 * Defines a frame with a property-grid-editable count of flash sectors to clear, starting at 1,
 * and passes a label and two numbers to the CNvramEnter base.
 */
using System;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;


class CFrameClearSectors : CNvramEnter
{
    private uint numberOfSectors;

    public CFrameClearSectors()
        : base("Clear Memory Sectors LZ", 5, 0)
    {
        this.NumberOfSectors = 1;
    }

    [Category("Properties")]
    [Description("Number of flash memory sectors to clear")]
    public uint NumberOfSectors { get => this.numberOfSectors; set => this.numberOfSectors = value; }
}

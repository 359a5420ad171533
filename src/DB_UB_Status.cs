/*
 * Plain data holder for the displayed state of one UB entry: its name, three state images, a
 * frequency and a switch count. Every property reads and writes its private field directly, with
 * no validation and no change notification.
 */
using System.Windows.Forms;
using System.Drawing;

public class DB_UB_Status
{
    private string ub;
    private Image available;
    private Image used;
    private Image _protected;
    /// <summary>
    /// The frequency is held as an int here, unlike the decimal used by DB_UB_Config.
    /// </summary>
    private int frequency;
    private int switches;

    public string UB
    {
        get
        {
            return this.ub;
        }
        set
        {
            this.ub = value;
        }
    }

    public Image Available
    {
        get
        {
            return this.available;
        }
        set
        {
            this.available = value;
        }
    }

    public Image Used
    {
        get
        {
            return this.used;
        }
        set
        {
            this.used = value;
        }
    }

    public Image Protected
    {
        get
        {
            return this._protected;
        }
        set
        {
            this._protected = value;
        }
    }

    public int Frequency
    {
        get
        {
            return this.frequency;
        }
        set
        {
            this.frequency = value;
        }
    }

    public int Switches
    {
        get
        {
            return this.switches;
        }
        set
        {
            this.switches = value;
        }
    }
}

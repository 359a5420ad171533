/*
 * Holds the settings of one UB entry: public fields carry the values, and matching properties
 * expose them. The Frequency, Transponder, Position, Polarization and Pin setters do not write
 * their fields. Each setter only raises its change event with the proposed value, so the stored
 * value changes only when something writes the public field. Selected, UB and the three images are
 * plain stored properties. The protected raise_ methods fire the same events with any sender, for
 * use by derived classes.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

public class DB_UB_Config
{
    /// <summary>
    /// Each change delegate receives the sender and the requested new value.
    /// </summary>
    public delegate void FrequencyChangedEventHandler(DB_UB_Config sender,
                                                      decimal      frequency);
    public delegate void TransponderChangedEventHandler(DB_UB_Config sender,
                                                        decimal      transponder);
    public delegate void PositionChangedEventHandler(DB_UB_Config sender,
                                                     POSITION     position);
    public delegate void PolarizationChangedEventHandler(DB_UB_Config sender,
                                                         POLARIZATION position);
    public delegate void PinChangedEventHandler(DB_UB_Config sender,
                                                int          pin);

    /// <summary>
    /// Backing field for Selected. The other settings live in public fields, which the
    /// event-raising properties read but never write.
    /// </summary>
    private bool selected;
    private string ubName;
    private Image available;
    private Image used;
    private Image _protected;
    public STANDARD standard;
    public int ub;
    public decimal frequency;
    public decimal transponder;
    public POLARIZATION polarization;
    public POSITION position;
    public int pin;

    public event DB_UB_Config.FrequencyChangedEventHandler FrequencyChanged;

    protected void raise_FrequencyChanged(DB_UB_Config value0,
                                          decimal      value1)
    {
        // Copying the delegate to a local before the null test means a handler that unsubscribes
        // between the test and the call cannot cause a null invocation.
        DB_UB_Config.FrequencyChangedEventHandler frequencyChangedEvent = this.FrequencyChanged;
		if (frequencyChangedEvent != null)
            frequencyChangedEvent(value0, value1);
    }

    public decimal Frequency
    {
        get
        {
            return this.frequency;
        }
        set
        {
            // Raises FrequencyChanged with value but leaves this.frequency unchanged, so reading
            // Frequency right after still returns the old value unless a handler assigns the
            // field.
            DB_UB_Config.FrequencyChangedEventHandler frequencyChangedEvent = this.FrequencyChanged;
		    if (frequencyChangedEvent != null)
                frequencyChangedEvent(this, value);
        }
    }

    public event DB_UB_Config.TransponderChangedEventHandler TransponderChanged;

    protected void raise_TransponderChanged(DB_UB_Config value0,
                                            decimal      value1)
    {
        DB_UB_Config.TransponderChangedEventHandler transponderChangedEvent = this.TransponderChanged;
		if (transponderChangedEvent != null)
            transponderChangedEvent(value0, value1);
    }

    public decimal Transponder
    {
        get
        {
            return this.transponder;
        }
        set
        {
            // Same pattern as Frequency: only TransponderChanged fires, and with no subscribers
            // the assignment has no effect.
            DB_UB_Config.TransponderChangedEventHandler transponderChangedEvent = this.TransponderChanged;
		    if (transponderChangedEvent != null)
                transponderChangedEvent(this, value);
        }
    }

    public event DB_UB_Config.PositionChangedEventHandler PositionChanged;

    protected void raise_PositionChanged(DB_UB_Config value0,
                                         POSITION     value1)
    {
        DB_UB_Config.PositionChangedEventHandler positionChangedEvent = this.PositionChanged;
		if (positionChangedEvent != null)
            positionChangedEvent(value0, value1);
    }

    public POSITION Position
    {
        get
        {
            return this.position;
        }
        set
        {
            // Only PositionChanged is raised; the position field keeps its previous value.
            DB_UB_Config.PositionChangedEventHandler positionChangedEvent = this.PositionChanged;
		    if (positionChangedEvent != null)
                positionChangedEvent(this, value);
        }
    }

    public event DB_UB_Config.PolarizationChangedEventHandler PolarizationChanged;

    protected void raise_PolarizationChanged(DB_UB_Config value0,
                                             POLARIZATION value1)
    {
        DB_UB_Config.PolarizationChangedEventHandler polarizationChangedEvent = this.PolarizationChanged;
		if (polarizationChangedEvent != null)
            polarizationChangedEvent(value0, value1);
    }

    public POLARIZATION Polarization
    {
        get
        {
            return this.polarization;
        }
        set
        {
            // Only PolarizationChanged is raised; the polarization field is left as it was.
            DB_UB_Config.PolarizationChangedEventHandler polarizationChangedEvent = this.PolarizationChanged;
		    if (polarizationChangedEvent != null)
                polarizationChangedEvent(this, value);
        }
    }

    public event DB_UB_Config.PinChangedEventHandler PinChanged;

    protected void raise_PinChanged(DB_UB_Config value0,
                                    int          value1)
    {
        DB_UB_Config.PinChangedEventHandler pinChangedEvent = this.PinChanged;
		if (pinChangedEvent != null)
            pinChangedEvent(value0, value1);
    }

    public int Pin
    {
        get
        {
            return this.pin;
        }
        set
        {
            // Only PinChanged is raised; the pin field is not written here.
            DB_UB_Config.PinChangedEventHandler pinChangedEvent = this.PinChanged;
		    if (pinChangedEvent != null)
                pinChangedEvent(this, value);
        }
    }

    public bool Selected
    {
        // MarshalAs U1 makes the bool cross interop as a single byte instead of the default
        // four-byte form.
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.selected;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.selected = value;
        }
    }

    public string UB
    {
        get
        {
            return this.ubName;
        }
        set
        {
            this.ubName = value;
        }
    }

    /// <summary>
    /// Images for the available, used and protected states; this class stores them as given and
    /// never disposes them.
    /// </summary>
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
}

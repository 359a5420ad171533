/*
 * Keeps an integer value clamped to [min, max] and exposes it, with its bounds, as decimal through
 * the overridable convert_from and convert_to pair, so a subclass can present a scaled view while
 * storage stays integral.
 */
using System.Runtime.InteropServices;

public class DataRange
{
    bool m_enabled;
    protected decimal m_increment;
    protected int m_decimal;
    protected int m_db_min;
    protected int m_db_max;
    protected int m_db_value;
    protected bool m_absolute;

    public DataRange(int min, int max)
    {
        this.Enabled = true;
        this.m_increment = 1;
        this.m_decimal = 0;
        this.m_db_min = min;
        this.m_db_max = max;
        this.m_absolute = false;
        set(min);
    }

    public virtual bool Enabled
    {
        [return: MarshalAs(UnmanagedType.U1)] get => this.m_enabled;
        [param: MarshalAs(UnmanagedType.U1)] set => this.m_enabled = value;
    }
    public decimal Increment => this.m_increment;
    public int DecimalPlaces => this.m_decimal;
    public decimal Min => this.convert_from(this.m_db_min);
    public decimal Max => this.convert_from(this.m_db_max);
    public decimal Data { get => this.convert_from(this.m_db_value); set => this.set(this.convert_to(value)); }

    public virtual int get()
    {
        return this.m_db_value;
    }

    /// <summary>
    /// Clamps the value into range: with min 0 and max 10, set(15) stores 10 and set(-3) stores 0.
    /// The constructor calls it, so the value starts at min.
    /// </summary>
    public virtual void set(int value)
    {
        value = (value < this.m_db_min) ? this.m_db_min : value;
        value = (value > this.m_db_max) ? this.m_db_max : value;
        this.m_db_value = value;
    }

    protected virtual decimal convert_from(int value)
    {
        return (decimal)value;
    }

    /// <summary>
    /// decimal.ToInt32 truncates toward zero, so setting Data to 2.7 stores 2, and a value outside
    /// the Int32 range throws OverflowException.
    /// </summary>
    protected virtual int convert_to(decimal value)
    {
        return decimal.ToInt32(value);
    }
}

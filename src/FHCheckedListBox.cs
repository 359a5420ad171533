/*
 * Wraps a WinForms CheckedListBox holding items of type T and reports a new selection as the item
 * itself rather than as an index. The base class treats the list's selected row as the selection.
 * The radio variant makes the first checked item the selection and, on each selection or click,
 * unchecks every row but the selected one. The tri-state variant uses the Indeterminate state as a
 * lock that user clicks cannot change, and reports other check changes through its own ItemCheck
 * event.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

public class CFHCheckedListBox<T>
{
    public delegate void SelectedIndexChangedEventHandler(T selected);

    public event SelectedIndexChangedEventHandler SelectedIndexChanged;

    protected CheckedListBox m_clb;
    protected int m_selected;

    protected void raise_SelectedIndexChanged(T value0)
    {
        SelectedIndexChangedEventHandler ev = SelectedIndexChanged;
        if (ev != null)
            ev(value0);
    }

    /// <summary>
    /// Only the item at selected is checked; a value outside the array checks none. m_selected
    /// starts at that index, so choosing the same item again raises no event.
    /// </summary>
    public CFHCheckedListBox(CheckedListBox clb, T[] arr, int selected)
    {
        m_clb = clb;
        m_selected = selected;

        for (int i = 0; i < arr.Length; ++i)
        {
            clb.Items.Add(arr[i]);
            clb.SetItemChecked(i, i == selected ? true : false);
        }

        m_clb.SelectedIndexChanged += selectedIndexChanged;
    }

    /// <summary>
    /// The getter goes through getSelectedItem, so subclasses decide what counts as selected; the
    /// setter ignores out-of-range values.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            return getSelectedItem();
        }
        set
        {
            if (value >= 0 && value < m_clb.Items.Count)
                m_clb.SelectedIndex = value;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool get_Checked(int index)
    {
        if (index >= 0 && index < m_clb.Items.Count)
            return m_clb.GetItemChecked(index);
        return false;
    }

    public void Add(T obj, bool @checked)
    {
        m_clb.Items.Add(obj);
        m_clb.SetItemChecked(m_clb.Items.Count - 1, @checked);
    }

    public T this[int index]
    {
        get
        {
            return (T)m_clb.Items[index];
        }
    }

    public int Count
    {
        get
        {
            return m_clb.Items.Count;
        }
    }

    protected virtual int getSelectedItem()
    {
        return m_clb.SelectedIndex;
    }

    /// <summary>
    /// Raises SelectedIndexChanged only for a valid selection that differs from the last one
    /// reported. This also absorbs the repeated calls caused by the radio variant's extra Click and
    /// DoubleClick hooks.
    /// </summary>
    protected virtual void selectedIndexChanged(Object sender, EventArgs e)
    {
        int selected = getSelectedItem();
        if (selected >= 0 && selected != m_selected)
        {
            m_selected = selected;
            SelectedIndexChangedEventHandler evHandle = SelectedIndexChanged;
            if (evHandle != null)
                evHandle(this[selected]);
        }
    }
}

public class CFHRadioListBox<T> : CFHCheckedListBox<T>
{
    public CFHRadioListBox(CheckedListBox clb, T[] arr, int selected) : base(clb, arr, selected)
    {
        m_clb.Click += selectedIndexChanged;
        m_clb.DoubleClick += selectedIndexChanged;
    }

    /// <summary>
    /// Returns the first checked item, or -1 when none is checked.
    /// </summary>
    protected override int getSelectedItem()
    {
        for (int i = 0; i < m_clb.Items.Count; i++)
        {
            if (m_clb.GetItemChecked(i))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Checks only the row the list has selected and unchecks the others before the base compares.
    /// With no row selected, all rows are unchecked and getSelectedItem returns -1, so no event is
    /// raised.
    /// </summary>
    protected override void selectedIndexChanged(Object sender, EventArgs e)
    {
        for (int i = 0; i < m_clb.Items.Count; i++)
            m_clb.SetItemChecked(i, i == m_clb.SelectedIndex ? true : false);
        base.selectedIndexChanged(sender, e);
    }
}

public class CFHTriStateCheckedListBox<T> : CFHCheckedListBox<T>
{
    public delegate void ItemCheckEventHandler(T selected, bool @checked);

    public event ItemCheckEventHandler ItemCheck;

    /// <summary>
    /// Set while the indexer changes a lock, so that itemCheck lets the state leave Indeterminate.
    /// </summary>
    private bool m_settingLock;

    protected void raise_ItemCheck(T value0, bool value1)
    {
        ItemCheckEventHandler ev = ItemCheck;
        if (ev != null)
            ev(value0, value1);
    }

    public CFHTriStateCheckedListBox(CheckedListBox clb, T[] arr, int selected)
        : base(clb, arr, selected)
    {
        m_clb.ItemCheck += itemCheck;
    }

    /// <summary>
    /// Named Locked so it can sit beside the base indexer, which this class still reaches as
    /// base[index] for the item value. True means the item is Indeterminate.
    /// </summary>
    [IndexerName("Locked")]
    public new bool this[int index]
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            if (index >= 0 && index < m_clb.Items.Count)
                return m_clb.GetItemCheckState(index) == CheckState.Indeterminate ? true : false;
            return false;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (index < 0 || index >= m_clb.Items.Count)
                return;

            // Unlocking restores Checked or Unchecked according to what GetItemChecked reports.
            m_settingLock = true;
            if (value)
                m_clb.SetItemCheckState(index, CheckState.Indeterminate);
            else if (m_clb.GetItemChecked(index))
                m_clb.SetItemCheckState(index, CheckState.Checked);
            else
                m_clb.SetItemCheckState(index, CheckState.Unchecked);
            m_settingLock = false;
        }
    }

    /// <summary>
    /// A locked item keeps Indeterminate unless the indexer is changing it. The event is raised
    /// only for a change to Checked or Unchecked, so locking an item reports nothing.
    /// </summary>
    protected void itemCheck(Object sender, ItemCheckEventArgs e)
    {
        if (e.CurrentValue == CheckState.Indeterminate && !m_settingLock)
            e.NewValue = CheckState.Indeterminate;

        if (e.NewValue != CheckState.Indeterminate)
        {
            T obj = base[e.Index];
            ItemCheckEventHandler evHandle = ItemCheck;
            if (evHandle != null)
                evHandle(obj, e.NewValue == CheckState.Checked ? true : false);
        }
    }
}

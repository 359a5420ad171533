/*
 * Sets up and fills the grids of one output's channel tab, showing a device's userband
 * configurations. setConfig is the entry point: it stores the device and output mask, then has
 * setChannelConfig show the right columns and keep only the configs that apply to the mask. It
 * then numbers the userbands, builds the remap combos, adds a context menu and sets the tooltips.
 * The filtered array is kept in m_cfg, in the same order as m_data's rows. Later calls such as
 * remap, map, updateUserbandChecking and the copy and edit menu handlers read m_cfg, so they rely
 * on setConfig having run first.
 */
using System;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PRIRIRO;

public class CTabDevOut
{
    /// <summary>
    /// m_data is the main userband grid, which the caller places. The alignment and SCR grids are
    /// added to the panels given to the constructor.
    /// </summary>
    public UserBandsGrid
        m_data,
        m_allignGrid,
        m_scrGrid;
    /// <summary>
    /// Group mask a config must overlap to be shown. setConfig replaces it with the device group
    /// mask when the output is shared.
    /// </summary>
    private uint
        m_outMask;
    private CDevice
        m_dev;
    private Image
        m_blank,
        m_tick,
        m_warning,
        m_cross,
        m_paste,
        m_edit;
    private String
        m_en50494,
        m_en50607,
        m_en50XXX;
    /// <summary>
    /// Configs shown in m_data, in row order; grid row idx matches m_cfg[idx] in every per-row loop
    /// below.
    /// </summary>
    private DB_DEV_Config[]
        m_cfg;
    /// <summary>
    /// Minimum userband gap taken from the device, passed to the editor and to the reference tab.
    /// </summary>
    private int
        m_gap;
    private CUbEditor
        m_editor;
    private CTabRefTp
        m_refTp;

    #region Public Methods

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="outputIdx"></param>
    /// <param name="resource"></param>
    /// <param name="refTp"></param>
    public CTabDevOut(Int32 outputIdx, CResource resource, CTabRefTp refTp, Panel scrPanel, Panel allignPanel, Panel graphPanel)
    {
        //  save objects
        m_refTp = refTp;
  
        m_data = new UserBandsGrid(resource, outputIdx);
        m_allignGrid = new UserBandsGrid(resource, outputIdx);
        m_scrGrid = new UserBandsGrid(resource, outputIdx);
        // Only the alignment grid starts with its button panel shown; setChannelConfig hides the
        // panel on any grid whose mode is SCR.
        m_allignGrid.gridButtonPanel.Visible = true;
        m_editor = new CUbEditor(resource, graphPanel);

        scrPanel.Controls.Add(m_scrGrid);
        allignPanel.Controls.Add(m_allignGrid);

        m_en50494 = resource.get(CResource.STRING.STANDARD_50494);
        m_en50607 = resource.get(CResource.STRING.STANDARD_50607);
        m_en50XXX = resource.get(CResource.STRING.STANDARD_50XXX);

        m_blank = resource.get(CResource.ICON.BLANK);
        m_tick = resource.get(CResource.ICON.TICK);
        m_warning = resource.get(CResource.ICON.WARNING);
        m_cross = resource.get(CResource.ICON.CROSS);
        m_paste = resource.get(CResource.ICON.PASTE);
        m_edit = resource.get(CResource.ICON.TABLE_EDIT);
    }

    /// <summary>
    /// Set config
    /// </summary>
    /// <param name="dev"></param>
    /// <param name="outMask"></param>
    public void setConfig(CDevice dev, uint outMask)
    {
        Int32 idx;
        CDevChannel.Config channelConfig;
        CRange range = dev.Range;
        bool remap = dev.Config.Remap;
        bool usesAGC =
            dev.AGC != null &&
            Module1.ADVANCED_MODE;
        bool wideBand = dev.Config.isWideBand();

        // Unbinds the main grid before its columns and data are rebuilt below.
        m_data.setDataSource(null);
        m_dev       = dev;
        m_gap       = dev.UbGapMin;
        // m_dev and m_outMask must be set before the setChannelConfig calls below, because their
        // filter reads m_outMask and the SCR branch reads m_dev.
        m_outMask   = outMask;

        if (dev.Config.Output == CDevConfig.OUTPUT.SHARED)
        {
            m_outMask = (uint)dev.GroupMask;
        }

        // apply base config for alignment channel
        setChannelConfig(m_allignGrid, dev.Channel.Align, false, false, false);

        // apply base config for scr
        setChannelConfig(m_scrGrid, dev.Channel.SatCR, false, false, false);

        // apply base config for mode
        channelConfig = dev.CurrentChannelConfig;

        m_data.agc.HeaderText = "Channelizer\u00A0AGC\u00A0Offset";

        // average is built by adding the DAC attenuation and power threshold readings that exist;
        // if neither exists it stays 0.
        decimal average = 0;
        decimal step = 0;
        int extRange = 0;

        if (dev.Os == OS.BROADCOM)
        {
            extRange = 4;
        }

        // The AGC combo is only filled when usesAGC is true, that is when the device has an AGC
        // and advanced mode is on.
        if(usesAGC)
        {
            Boolean absoluteValues = false;

            if (channelConfig.cfg.Length > 0 && dev.AGC != null)
            {
                absoluteValues = dev.AGC.hasAbsoluteValues();
            }

            decimal value = 0;

            if (dev.DacAttenuation != null)
            {
                value = dev.DacAttenuation.Data;
                average += value;
            }

            if (dev.PowerThreshold != null)
            {
                value = dev.PowerThreshold.Data;
                average += value;
            }

            if (dev.AGC != null)
            {
                step = dev.AGC.getStep();
            }
            
            decimal zero = 0;
            // A nonzero total, e.g. -20 plus 0, gives "(average -20 dBm)" in the header and
            // centres the combo on -20; a zero total falls back to -26 with no header note.
            if(average != zero)
            {
                m_data.agc.HeaderText += "\n(average " + average + " dBm)";
                m_data.fillAgcCombo(average, step, extRange, absoluteValues);
            }
            else
            {
                m_data.fillAgcCombo(-26, step, extRange, absoluteValues);
            }
        }

        // apply mode
        m_cfg = setChannelConfig(m_data, channelConfig, remap, usesAGC, wideBand);

        // update schedule
        updateUserband();

        //  Check remap
        if (m_data.remap.Visible)
        {
            // The remap column is only visible when the mode has the 0x01 flag and the device
            // remaps, so the combos are built only then, from the mode's stored map.
            updateUserbandMapping(channelConfig.map);
        }

        // The editor gets the same filtered configs as the grid, so its rows line up with m_cfg.
        m_editor.setConfig(channelConfig.mode, m_cfg, m_gap);

        // set context menu
        CContextMenu.Item[] items = new CContextMenu.Item[]
        {
            new CContextMenu.Item(
                m_paste,
                "Copy to clipboard",
                new EventHandler(onContextMenuCopy)),
            new CContextMenu.Item(
                m_edit,
                "Edit configuration",
                new EventHandler(onContextMenuEdit))
        };

        // if mode is dynamic hide modify button
        if (channelConfig.mode == CDevChannel.MODE.DYNAMIC || m_cfg.Length == 0)
        {
            // With no handler the edit entry is left without an action, for dynamic modes or when
            // no config survived the filter.
            items[1].Handler = null;
        }

        m_data.grid.ContextMenuStrip = new CContextMenu(items);

        // Info box on the main channel window
        string help_F = Module1.rangeToolTip("Intermediate Frequency", range.OutFreqMin, range.OutFreqMax);
        string help_BW = Module1.rangeToolTip("Bandwidth", range.BandwidthMin, range.BandwidthMax);
        int help_F_max = range.TransponderMax;
        int help_F_min = range.TransponderMin;
        string help_T = Module1.rangeToolTip("Frequency", help_F_min, help_F_max);
        string help_AGC = null;

        if (usesAGC)
        {
            decimal help_AGC_min = dev.AGC.getNegativeTilt();
            decimal help_AGC_max = dev.AGC.getPositiveTilt();
            help_AGC = "AGC Boost (from " + help_AGC_min + " dBm" + " to " + help_AGC_max + " dBm)";
        }

        // All rows share the same range tooltips; the AGC tooltip is only set when the AGC column
        // can be shown.
        for (idx = 0; idx < m_data.grid.RowCount; ++idx)
        {
            // F
            m_data.grid[m_data.frequency.Index, idx].ToolTipText = help_F;

            // BW
            m_data.grid[m_data.bandwidth.Index, idx].ToolTipText = help_BW;

            // T
            m_data.grid[m_data.transponder.Index, idx].ToolTipText = help_T;

            // AGC
            if (usesAGC)
                m_data.grid[m_data.agc.Index, idx].ToolTipText = help_AGC;
        }
        
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Set Channel config
    /// </summary>
    /// <param name="grid"></param>
    /// <param name="config"></param>
    /// <param name="remapCol"></param>
    /// <param name="agcCol"></param>
    /// <param name="satSel"></param>
    /// <returns></returns>
    public DB_DEV_Config[] setChannelConfig(
        UserBandsGrid grid,
        CDevChannel.Config config,
        [MarshalAs(UnmanagedType.U1)] bool remapCol,
        [MarshalAs(UnmanagedType.U1)] bool agcCol,
        [MarshalAs(UnmanagedType.U1)] bool satSel
    )
    {
        DB_DEV_Config[] list;
        DB_DEV_Config[] filter = null;

        //  Allways visible
        grid.channelizer.Visible = true;
        // Each flag bit turns on a column. Bit 0x01 drives the standard and userband columns; of
        // those, the EN50607 and remap columns are exclusive, picked by remapCol.
        grid.standard.Visible = ((config.flag & 0x01) != 0) ? true : false;
        grid.en50494.Visible = ((config.flag & 0x01) != 0) ? true : false;
        grid.en50607.Visible = ((config.flag & 0x01) != 0 && !remapCol) ? true : false;
        grid.remap.Visible = ((config.flag & 0x01) != 0 && remapCol) ? true : false;

        grid.frequency.Visible = ((config.flag & 0x02) != 0) ? true : false;
        grid.transponder.Visible = ((config.flag & 0x10) != 0) ? true : false;
        // Position and AGC need both their flag bit and the caller's switch; setConfig passes the
        // wide-band state for position and usesAGC for AGC.
        grid.position.Visible = ((config.flag & 0x20) != 0 && satSel) ? true : false;
        grid.polarization.Visible = ((config.flag & 0x40) != 0 ? true : false);

        grid.bandwidth.Visible = ((config.flag & 0x04) != 0 ? true : false);
        grid.power.Visible = ((config.flag & CDevChannel.Config.FLAG_POWER) != 0) ? true : false;
        grid.agc.Visible = ((config.flag & 0x100) != 0 && agcCol) ? true : false;

        grid.pin.Visible = ((config.flag & 0x08) != 0 ? true : false);

        // DBBS case filter for current mode available configs
        grid.@checked.Visible = true;

        list = config.cfg;
        // The filter array starts at full length and is trimmed to the kept count after the loop.
        filter = new DB_DEV_Config[list.Length];

        int index = 0;

        for (int i = 0; i < list.Length; ++i)
        {
            DB_DEV_Config cfg = list[i];

            // A config is kept only if it is available and shares a bit with m_outMask. With
            // m_outMask 0x3, Group 0x2 is kept and Group 0x4 is dropped; each kept config's check
            // icon is reset to blank.
            if (cfg.Available && (cfg.Group & m_outMask) != 0)
            {
                cfg.Checked = m_blank;
                filter[index++] = config.cfg[i];
            }
        }

        Array.Resize<DB_DEV_Config>(ref filter, index);

        // In SCR mode the EN50607 column is shown whatever the flags say and relabelled, and
        // userband numbers are assigned before the grid binds the data.
        if (config.mode == CDevChannel.MODE.SCR)
        {
            grid.gridButtonPanel.Visible = false;
            grid.en50607.Visible = true;
            //  Usaremos EN50607
            grid.en50607.HeaderText = "Userband";
            updateScrUserbands(m_dev, filter);
        }

        // fill out grid
        grid.setDataSource(filter);

        return filter;
    }

    /// <summary>
    /// Check if grid hold config
    /// </summary>
    /// <param name="cfg"></param>
    /// <returns></returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean hold(DB_DEV_Config cfg)
    {
        int i;

        // Matches with ==, and returns false before any setConfig, while m_cfg is still null.
        if (m_cfg != null)
        {
            for (i = 0; i < m_cfg.Length; ++i)
            {
                if (m_cfg[i] == cfg)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Set mapping schedule for a config
    /// </summary>
    /// <param name="cfg"></param>
    /// <param name="index"></param>
    public void remap(DB_DEV_Config cfg, int index)
    {
        int i, p;
        // please becomes the position in m_cfg of cfg, which must be present in m_cfg.
        int please = -1;

        for (p = 0; p < m_cfg.Length; p++)
        {
            DB_DEV_Config dbg = m_cfg[p];
            if (dbg == cfg)
            {
                dbg._Index = index;
                please = p;
            }
        }

        // After the chosen entry takes the new index, EN50607 indices after it are pushed up and
        // those before it pushed down, so they stay strictly increasing. For example, indices
        // 0,1,2,3 with entry 1 set to 3 give 0,3,2,3; the forward pass makes them 0,3,4,5; the
        // backward pass leaves 1 and 0 alone.
        int ao = index - 1;

        // ao holds the last EN50607 index seen; starting at index-1 means the chosen entry itself
        // is never bumped.
        for (i = please; i < m_cfg.Length; i++)
        {
            DB_DEV_Config cigoda = m_cfg[i];
            if (((int)cigoda._Standard & 0x01) != 0)
            {
                if (ao >= cigoda._Index)
                {
                    cigoda._Index = ao + 1;
                }
                ao = m_cfg[i]._Index;
            }
        }

        // po works the same way going back, starting at index+1 so the chosen entry keeps its
        // value.
        int po = index + 1;

        for (i = please; i >= 0; i--)
        {
            DB_DEV_Config cofig = m_cfg[i];
            if (((int)cofig._Standard & 0x01) != 0)
            {
                if (po <= cofig._Index)
                {
                    cofig._Index = po - 1;
                }
                po = m_cfg[i]._Index;
            }
        }
    }

    /// <summary>
    /// Get mapping of current mode
    /// </summary>
    /// <returns></returns>
    public UInt32 map()
    {
        int i;
        // Sets one bit per EN50607 entry at its _Index; indices 0, 3 and 4 give 0x19.
        UInt32 mask = 0;

        for (i = 0; i < m_cfg.Length; ++i)
        {
            DB_DEV_Config cfg = m_cfg[i];

            if (((int)cfg._Standard & 0x01) != 0)
            {
                mask |= ((UInt32)1 << cfg._Index);
            }
        }

        return mask;
    }

    /// <summary>
    /// Return the current group mask
    /// </summary>
    /// <returns></returns>
    public UInt32 grpMask()
    {
        // Returns the mask setConfig stored, which for a shared output is the device group mask,
        // not the one passed in.
        return m_outMask;
    }

    /// <summary>
    /// Fill agc combo
    /// </summary>
    /// <param name="average"></param>
    /// <param name="step"></param>
    /// <param name="extRange"></param>
    public void fillAgcCombo(decimal average, decimal step, int extRange, [MarshalAs(UnmanagedType.U1)] bool absoluteValues)
    {
        m_data.fillAgcCombo(average, step, extRange, absoluteValues);
    }

    /// <summary>
    /// Update userband numbering
    /// </summary>
    public void updateUserband()
    {
        int idx;
        int unbSt94 = 0;
        int unbSt07 = 0;
        DB_DEV_Config cfg = null;
        // When the remap column is shown, EN50607 labels are left to the remap combos and only the
        // EN50494 labels are rewritten here.
        bool rmAbsent = !m_data.remap.Visible;

        // Each standard bit keeps its own counter. For standards 0x01, 0x02, 0x03, EN50494 labels
        // come out "", "UB 1", "UB 2", EN50607 labels "UB 1", "", "UB 2", and _Index 0, 1, 1.
        for (idx = 0; idx < m_cfg.Length; ++idx)
        {
            cfg = m_cfg[idx];

            // EN50494

            cfg.EN50494 =
                (((int)cfg._Standard & 0x02) != 0) ?
                "UB " + (++unbSt94) :
                "";

            // EN50607

            m_cfg[idx]._Index = unbSt07;

            // _Index takes the EN50607 count before this row; with remap shown the counter never
            // moves, so every _Index is 0 until updateUserbandMapping sets them.
            if (rmAbsent)
            {
                cfg = m_cfg[idx];

                cfg.EN50607 =
                    (((int)cfg._Standard & 0x01) != 0) ?
                    "UB " + (++unbSt07) :
                    "";
            }

            // Clears any earlier check result, as the numbering may have changed.
            m_cfg[idx].Checked = m_blank;
        }

        // updates Users grid
        m_data.grid.InvalidateColumn(m_data.en50494.Index);

        // Only columns whose values changed are invalidated, so the grid repaints them.
        if (rmAbsent)
        {
            m_data.grid.InvalidateColumn(m_data.en50607.Index);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Update userband numbering for mapping scheduling
    /// </summary>
    /// <param name="mask"></param>
    public void updateUserbandMapping(uint mask)
    {
        //  Just for those with DataGridViewComboBoxCell Column
        int idx;
        // Counts the set bits of the mask; 0b1011 gives bits = 3.
        uint humask = mask;
        int bits = 0;
        //  Count bits
        if (mask != 0)
        {
            do
            {
                bits += (int)(humask & 0x01);
            } while ((humask >>= 0x01) != 0);
        }

        DataTable data = null;
        int eid = 0;

        for (idx = 0; idx < m_cfg.Length; ++idx)
        {
            DataRow row;
            string name;

            //  We suppose is DataGridViewComboBoxCell
            DataGridViewCell gcell = m_data.grid[m_data.remap.Index, idx];
            // Rows whose remap cell is not a combo cell keep their current value and _Index.
            if (gcell.GetType() == typeof(DataGridViewComboBoxCell))
            {
                data = new DataTable("dtRemap");
                data.Columns.Add("ID", typeof(int));
                data.Columns.Add("Name", typeof(string));

                DB_DEV_Config cfg = m_cfg[idx];
                int it;

                // Each EN50607 row takes the lowest bit still set in mask as its _Index, or -1
                // once none is left, and that bit is then cleared so the next row gets the
                // following one.
                if (((int)cfg._Standard & 0x01) != 0)
                {
                    int j;

                    for (it = 0; it < 32; ++it)
                    {
                        if (((1 << it) & mask) != 0)
                        {
                            break;
                        }
                    }
                    if (it == 32)
                    {
                        it = -1;
                    }
                    cfg._Index = it;
                    mask &= ~(((UInt32)1) << ((int)it));

                    int eid2 = 0;
                    // Each EN50607 row gets 33 - bits choices starting at its order eid, so each
                    // later row's window moves up by one. With mask 0b1011, the three rows get
                    // _Index 0, 1, 3 and choice IDs 0..30, 1..31 and 2..32, shown as "UB n" with n
                    // = ID + 1.
                    for (j = 0; j <= (32 - bits); ++j)
                    {
                        row = data.NewRow();
                        row["ID"] = (eid2 + eid);
                        name = "UB " + (eid + eid2 + 1);
                        row["Name"] = name;
                        data.Rows.Add(row);
                        ++eid2;
                    }
                    eid++;

                }
                else
                {
                    // Non-EN50607 rows get a single blank choice holding their current Index, so
                    // the combo has a value to show.
                    row = data.NewRow();
                    row["ID"] = m_cfg[idx].Index;
                    row["Name"] = "";
                    data.Rows.Add(row);
                }

                DataGridViewComboBoxCell combo = (DataGridViewComboBoxCell)gcell;
                combo.DisplayMember = "Name";
                combo.ValueMember = "ID";
                // The combo shows "Name" and stores "ID".
                combo.DataSource = data;
            }
        }

        m_data.grid.InvalidateColumn(m_data.remap.Index);


        GC.KeepAlive(this);
    }

    /// <summary>
    /// update userbands with check status on the channelizer tab
    /// </summary>
    public void updateUserbandChecking()
    {
        int idx;

        for (idx = 0; idx < m_cfg.Length; ++idx)
        {
            // The error icon outranks the warning icon; a config with neither gets a tick and no
            // tooltip.
            Image image = m_tick;
            string tips = null;

            // ERROR
            if (m_cfg[idx].Errors != null)
            {
                tips = m_cfg[idx].Errors;
                image = m_cross;
            }
            // WARNING
            else if (m_cfg[idx].Warnings != null)
            {
                tips = m_cfg[idx].Warnings;
                image = m_warning;
            }

            m_cfg[idx].Checked = image;
            m_data.grid[m_data.@checked.Index, idx].ToolTipText = tips;
        }

        // draw icon
        m_data.grid.InvalidateColumn(m_data.@checked.Index);
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Update SCR userband numbering
    /// </summary>
    /// <param name="cfg"></param>
    public void updateScrUserbands(CDevice dev, DB_DEV_Config[] cfg)
    {
        // The starting mask of bits is used when no shift applies; each config below takes one bit
        // from it.
        UInt32 dynMask = 0x07FFCA08;
        uint mask;
        bool noShift = true;
        int bits = 0;

        // If only one output is selected and the group mask correspond to the
        // outputs with group = 1, we need a shift
        mask = (uint)dev.OutputMask;

        if (mask != 0)
        {
            do
            {
                bits += (int)(mask & 0x01);
            } while ((mask >>= 0x01) != 0);

            // The shift case needs exactly one output selected, at least two configs, and the
            // first two configs' Group equal to the output mask. It then uses the dynamic
            // channel's map, or every bit if that map is 0.
            if (bits == 1 && cfg.Length > 1)
            {
                int outputMask = dev.OutputMask;

                if (cfg[0].Group == outputMask &&
                    cfg[1].Group == outputMask
                    )
                {
                    noShift = false;
                    dynMask = dev.Channel.Dynamic.map;

                    dynMask = (dynMask != 0) ?
                        dynMask :
                        0xffffffff;
                }
            }

        }

        // Each config takes the lowest bit still set, or -1 once none is left, and clears it.
        for (int i = 0; i < cfg.Length; ++i)
        {
            int index;

            // exclude dynamic swiched channels
            for (index = 0; index < 32; ++index)
            {
                if ( ( ( 1 << index ) & dynMask ) != 0) {
                    break;
                }
            }
            if (index == 32)
            {
                index = -1;
            }
            dynMask &= ~(((uint)0x1) << index);

            // Without the shift, bit p becomes _Index p-1 and label "UB p"; with it, bit p becomes
            // _Index p and label "UB p+1".
            if (noShift)
            {
                // shift to index
                index -= 1;
            }

            cfg[i]._Index = index;
            cfg[i].EN50607 = "UB " + (index + 1);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Turns a standard into the resource string loaded in the constructor, or null for any other
    /// value; used only for the copy text.
    /// </summary>
    private String standard(STANDARD standard)
    {
        if (standard == STANDARD.EN50494)
        {
            return m_en50494;
        }

        if (standard == STANDARD.EN50607)
        {
            return m_en50607;
        }

        if (standard == STANDARD.EN50XXX)
        {
            return m_en50XXX;
        }

        return null;
    }

    #endregion

    #region Private Methods - Event Handler

    /// <summary>
    /// Event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void onContextMenuCopy(object sender, EventArgs e)
    {
        String text;

        // Nothing is copied before setConfig has filled m_cfg.
        if (m_cfg != null)
        {
            // add header
            Boolean needComma = true;
            DataGridView grid = m_data.grid;
            text = null;

            // The header takes the visible columns except the check icon, in grid order, with "
            // [MHz]" added to frequency, transponder and bandwidth.
            for (int i = 0; i < grid.ColumnCount; ++i)
            {
                if (!grid.Columns[i].Visible)
                {
                    continue;
                }
                if (i != m_data.@checked.Index)
                {
                    if (!needComma)
                    {
                        text += ",";
                    }

                    text += grid.Columns[i].HeaderText;

                    //  Add [MHz]
                    if (i == m_data.frequency.Index ||
                        i == m_data.transponder.Index ||
                        i == m_data.bandwidth.Index
                    )
                    {
                        text += " [MHz]";
                    }

                    needComma = false;
                }
            }

            text += "\n";

            // add data
            int j;

            // Each config becomes one line with its fields in the same column order as the header,
            // so each field sits under its header.
            for (j = 0; j < m_cfg.Length; ++j)
            {
                needComma = true;

                for (int i = 0; i < grid.ColumnCount; ++i)
                {
                    if (!grid.Columns[i].Visible ||
                        i == m_data.@checked.Index)
                    {
                        continue;
                    }

                    if (!needComma)
                    {
                        text += ",";
                    }

                    // The remap column shows "UB " plus Index + 1 for EN50607 configs; for other
                    // configs no branch matches it and the field stays empty.
                    if (i == m_data.remap.Index &&
                        ((int)m_cfg[j].Standard & 1) != 0)
                    {
                        text += "UB " + (m_cfg[j].Index + 1);
                    }
                    else if (i == m_data.channelizer.Index)
                    {
                        text += m_cfg[j].Channelizer;
                    }
                    else if (i == m_data.standard.Index)
                    {
                        text += standard(m_cfg[j].Standard);
                    }
                    else if (i == m_data.en50494.Index)
                    {
                        text += m_cfg[j].EN50494;
                    }
                    else if (i == m_data.en50607.Index)
                    {
                        text += m_cfg[j].EN50607;
                    }
                    else if (i == m_data.frequency.Index)
                    {
                        decimal measure = (decimal) m_cfg[j].Frequency;

                        text += measure;
                    }
                    else if (i == m_data.transponder.Index)
                    {
                        decimal measure = (decimal) m_cfg[j].Transponder;

                        text += measure;
                    }
                    else if (i == m_data.position.Index)
                    {
                        // Position and polarization are written as their enum names, not their
                        // numbers.
                        text += ((POSITION) m_cfg[j].Position).ToString();
                    }
                    else if (i == m_data.polarization.Index)
                    {
                        text += ((POLARIZATION) m_cfg[j].Polarization).ToString();
                    }
                    else if (i == m_data.bandwidth.Index)
                    {
                        text += m_cfg[j].Bandwidth;
                    }
                    else if (i == m_data.power.Index)
                    {
                        text += m_cfg[j].Power;
                    }
                    else if (i == m_data.agc.Index)
                    {
                        decimal measure = (decimal) m_cfg[j].AGC;

                        text += measure;
                    }
                    else if (i == m_data.pin.Index)
                    {
                        text += m_cfg[j].Pin;

                    }

                    needComma = false;
                }

                text += "\n";
            }

            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(text, true);
        }

        GC.KeepAlive(this);
    }

    private void onContextMenuEdit(object sender, EventArgs e)
    {
        // Always opens the reference tab in fixed mode with the current filtered configs and gap;
        // position is included only if its column is shown.
        m_refTp.setConfig(CDevChannel.MODE.FIXED, m_cfg, m_gap, m_data.position.Visible);
        m_refTp.Visible = true;
    }
    #endregion
}

/*
 * Drives the device screens through their event handlers and private members, reached by
 * reflection through get, set and call, and checks the data objects behind them. Form1 screens run
 * inside ShellTests.withMainWindow, which hands over the form and its worker, and
 * ShellTests.waitFor covers results the worker delivers later. Dialogs and stand-alone tabs run
 * under ShellTests.onUi. A typical path loads the simulated device through the configuration tab,
 * edits a cell or control, and then reads the effect in the channel configuration, a built frame
 * or the database image.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PRIRIRO;
using Xunit;

/// <summary>
/// The screens that show and edit a device: the configuration view, channel selection, reference
/// transponders, the transponder database editor, device status, user-band commands, AGC and
/// factory reset. Screens that Form1 builds are driven inside a shown Form1 with a real CWorker on
/// the simulated programmer; dialogs are driven through their OK handlers without being shown.
/// </summary>
public class ScreenTests
{
    // ---- helpers --------------------------------------------------------------------------

    private const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Walks from the runtime type up through its bases, because GetField with Instance finds
    /// private fields only on the type it is called on. Without a field of that name it falls back
    /// to a property of the runtime type, and throws NullReferenceException when there is none.
    /// </summary>
    private static object get(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, ALL);
            if (f != null)
                return f.GetValue(o);
        }
        return o.GetType().GetProperty(name, ALL).GetValue(o, null);
    }

    /// <summary>
    /// Uses the same field search as get, but silently does nothing when no field has that name.
    /// </summary>
    private static void set(object o, string name, object value)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, ALL);
            if (f != null)
            {
                f.SetValue(o, value);
                return;
            }
        }
    }

    /// <summary>
    /// Takes the first method with that name and argument count, searching from the most derived
    /// type up. Overloads with the same count are not told apart by argument type, and no match
    /// throws MissingMethodException.
    /// </summary>
    private static object call(object o, string name, params object[] args)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethods(ALL).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m != null)
                return m.Invoke(o, args);
        }
        throw new MissingMethodException(o.GetType().Name, name);
    }

    private static byte[] bytes(CFilter filter)
    {
        return ((CPic.Frame)filter).send;
    }

    // The configuration tab after its "read" button loaded the simulated device.
    private static CTabDevConfig loadDevice(Form1 form)
    {
        // Calls the read button's click handler directly, then waits until getCurrentDevice
        // returns a device.
        var tab = (CTabDevConfig)get(form, "m_tabDevCfg");
        call(tab, "control_Click", get(tab, "readOduBtn"), EventArgs.Empty);
        Assert.True(ShellTests.waitFor(() => tab.getCurrentDevice() != null), "device not loaded");
        return tab;
    }

    private static UserBandsGrid grid(CTabDevConfig tab, int output)
    {
        // The assertion message includes the device's output count, for the case where the chosen
        // output has no bound data source.
        UserBandsGrid ub = ((CTabDevOut[])get(tab, "m_out"))[output].m_data;
        Assert.True(get(ub, "m_dataSource") != null, "output " + (output + 1) + " not shown (device outputs: " + tab.getCurrentDevice().Port.Length + ")");
        return ub;
    }

    // ---- configuration view ---------------------------------------------------------------

    [Fact]
    public void ConfigViewShowsTheLoadedUserBandsAndFlagsABadEntry()
    {
        ShellTests.withMainWindow((form, worker) =>
        {
            CTabDevConfig tab = loadDevice(form);
            UserBandsGrid ub = grid(tab, 0);
            // The data source is the array of DB_DEV_Config rows the grid shows, in row order.
            var shown = (DB_DEV_Config[])get(ub, "m_dataSource");

            Assert.True(shown.Length >= 2, "no user bands shown");
            Assert.Equal(shown.Length, ub.grid.RowCount);
            Assert.Equal(1210m, shown[0].Frequency); // the device's first user band
            Assert.Equal(1210m, ub.grid[ub.frequency.Index, 0].Value);
            // Before the edit, row 1 has no tooltip in the check column.
            Assert.True(string.IsNullOrEmpty(ub.grid[ub.@checked.Index, 1].ToolTipText));

            // A second band on top of the first is flagged in the check column.
            ub.grid[ub.frequency.Index, 1].Value = shown[0].Frequency;
            // Writing row 0's frequency into row 1's cell updates the bound row. That row's error
            // text, or failing that its warning text, becomes the check cell's tooltip.
            string problem = shown[1].Errors ?? shown[1].Warnings;
            Assert.NotNull(problem);
            Assert.Equal(problem, ub.grid[ub.@checked.Index, 1].ToolTipText);

            // "Add / Remove Channels" opens the channel selection for this output, as the arrow does.
            int mask = -1;
            set(tab, "GroupChange", new CTabDevConfig.GroupChangeEventHandler((m, align) => mask = m));
            // GroupChange's backing field is replaced with a single handler that records the mask.
            // The button handler must then pass the first output's grpMask.
            call(ub, "addRemButton_Click", ub.addRemButton, EventArgs.Empty);
            Assert.Equal((int)((CTabDevOut[])get(tab, "m_out"))[0].grpMask(), mask);
        });
    }

    [Fact]
    public void EditingAUserBandInTheGridChangesWhatToDsqSends()
    {
        ShellTests.withMainWindow((form, worker) =>
        {
            CTabDevConfig tab = loadDevice(form);
            CDevice dev = tab.getCurrentDevice();
            UserBandsGrid ub = grid(tab, 0);
            var shown = (DB_DEV_Config[])get(ub, "m_dataSource");
            // The shown row's position in the device's full cfg array, found by reference, picks
            // its word in the image.
            int index = Array.IndexOf(dev.CurrentChannelConfig.cfg, shown[0]);

            // Setting the cell value writes through to the bound row.
            ub.grid[ub.frequency.Index, 0].Value = 1300.5m;

            // The database image the frames carry: UB word 16 + i holds (MHz - 300) * 8.
            byte[] img = CRequestParser.Config(dev.ToDsq(null));
            Assert.NotNull(img);
            int word = BitConverter.ToInt32(img, 4 * (16 + index));
            // The low 14 bits hold eighths of a MHz above 300. For 1300.5, (1300.5 - 300) × 8 =
            // 8004, and 8004 / 8 + 300 = 1300.5. BitConverter reads the word in the machine's byte
            // order.
            Assert.Equal(1300.5m, (word & 0x3FFF) / 8m + 300);
        });
    }

    [Fact]
    public void PickingAStandardOrAgcEntryTakesItsValueAndShowsItsText()
    {
        ShellTests.withMainWindow((form, worker) =>
        {
            // a created configuration of the first item; the AGC column is shown in advanced
            // mode, which the licence switches on
            Module1.ADVANCED_MODE = true;
            // ADVANCED_MODE is on only while the first catalogue device's screens are built, and
            // is switched back off straight after.
            call(form, "onDeviceSelected", CVersion.Instance().Devices[0]);
            Module1.ADVANCED_MODE = false;
            UserBandsGrid ub = grid((CTabDevConfig)get(form, "m_tabDevCfg"), 0);
            var shown = (DB_DEV_Config[])get(ub, "m_dataSource");
            // Returns the value of the picked combo item, so it can be compared with what the
            // bound row received.
            Func<DataGridViewColumn, int, object> pick = (column, item) =>
            {
                // as a user does: the combo's item is picked, and leaving the cell commits it
                ub.grid.CurrentCell = ub.grid[column.Index, 0];
                ub.grid.BeginEdit(true); // already editing where the grid edits on enter
                ComboBox combo = (ComboBox)ub.grid.EditingControl;
                combo.SelectedIndex = item;
                object value = combo.SelectedValue;
                // Marking the cell dirty before EndEdit makes the grid commit the combo's value to
                // the row.
                ub.grid.NotifyCurrentCellDirty(true);
                Assert.True(ub.grid.EndEdit(), column.Name + " not taken");
                return value;
            };

            Assert.Equal(STANDARD.EN50607, pick(ub.standard, 1));
            // Item 1 of the standard column is EN50607. It is stored on the row and shown as "EN
            // 50607".
            Assert.Equal(STANDARD.EN50607, shown[0].Standard);
            Assert.Equal("EN 50607", ub.grid[ub.standard.Index, 0].FormattedValue);

            // The value of AGC item 3 lands on the row as picked, and the cell shows it with a "
            // dBm" suffix.
            object agc = pick(ub.agc, 3);
            Assert.Equal(agc, shown[0].AGC);
            Assert.EndsWith(" dBm", (string)ub.grid[ub.agc.Index, 0].FormattedValue);
        });
    }

    [Fact]
    public void ChannelSelectionRewritesGroupAndAvailable()
    {
        ShellTests.onUi(() =>
        {
            // Channels 0 to 3 are in group 1 and channels 4 to 7 in group 2, all available. The
            // dialog opens for group 1, so box 0 starts checked and box 4 does not.
            var config = new CDevChannel.Config(CDevChannel.MODE.DYNAMIC);
            config.cfg = Enumerable.Range(0, 8).Select(i => new DB_DEV_Config(i) { Available = true, Group = (i < 4) ? 1 : 2 }).ToArray();
            using (var dlg = new Output(new CResource(), config, 1))
            {
                var boxes = (CheckBox[])get(dlg, "m_checkBox");
                Assert.True(boxes[0].Checked && !boxes[4].Checked);

                boxes[0].Checked = false;
                boxes[4].Checked = true;
                // The OK handler writes the boxes back. An unchecked channel becomes unavailable
                // with group 0, a checked one becomes available in the dialog's group, and
                // untouched channels keep their group.
                call(dlg, "button_Click", dlg, EventArgs.Empty);
            }

            Assert.False(config.cfg[0].Available);
            Assert.Equal(0, config.cfg[0].Group);
            Assert.True(config.cfg[4].Available);
            Assert.Equal(1, config.cfg[4].Group);
            Assert.Equal(1, config.cfg[1].Group);
            Assert.Equal(2, config.cfg[5].Group);

            // ten channels: the last row is only half used
            config.cfg = Enumerable.Range(0, 10).Select(i => new DB_DEV_Config(i)).ToArray();
            // With ten channels, box 9 exists, and checking it is applied like any other box.
            using (var dlg = new Output(new CResource(), config, 1))
            {
                ((CheckBox[])get(dlg, "m_checkBox"))[9].Checked = true;
                call(dlg, "button_Click", dlg, EventArgs.Empty);
            }
            Assert.True(config.cfg[9].Available);
        });
    }

    // ---- reference transponders -----------------------------------------------------------

    private static CDbManager.Data dbData()
    {
        // Creates every control CDbManager.Data holds. The six columns are added to the grid in
        // this order, and the grid is placed in the panel.
        var d = new CDbManager.Data();
        d.panel = new Panel();
        d.selector = new ToolStripComboBox();
        d.add = new ToolStripButton();
        d.del = new ToolStripButton();
        d.copy = new ToolStripButton();
        d.edit = new ToolStripButton();
        d.control = new Panel();
        d.name = new TextBox();
        d.apply = new Button();
        d.cancel = new Button();
        d.import = new Button();
        d.grid = new DataGridView();
        d.frequency = new DataGridViewTextBoxColumn();
        d.country = new DataGridViewTextBoxColumn();
        d.provider = new DataGridViewTextBoxColumn();
        d.polarization = new DataGridViewComboBoxColumn();
        d.rollOff = new DataGridViewTextBoxColumn();
        d.symbolRate = new DataGridViewTextBoxColumn();
        d.grid.Columns.AddRange(new DataGridViewColumn[] { d.frequency, d.country, d.provider, d.polarization, d.rollOff, d.symbolRate });
        d.db_import = new Button();
        d.db_export = new Button();
        d.back = new Button();
        d.save = new Button();
        d.panel.Controls.Add(d.grid);
        return d;
    }

    [Fact]
    public void ReferenceTransponderEditsReachTheUserBands()
    {
        ShellTests.onUi(() =>
        {
            var data = new CTabRefTp.Data();
            data.panel = new Panel();
            data.sat_input = new ComboBox();
            data.sat_entry = new ComboBox();
            data.config = new Button();
            data.editor = dbData();
            data.tp = new Panel();
            data.ub = new Panel();
            data.channelizer = new ComboBox();
            data.group_sat = new GroupBox();
            data.sat_A = new RadioButton();
            data.sat_B = new RadioButton();
            data.vertical = new RadioButton();
            data.horizontal = new RadioButton();
            data.transponder = new NumericUpDown();
            data.frequency = new NumericUpDown();
            data.bandwidth = new NumericUpDown();
            data.done = new Button();
            // The tab is built directly on freshly created controls that are never shown.
            var tab = new CTabRefTp(new CResource(), data);
            // the transponder view shows the first satellite from the start
            Assert.NotNull(get(get(tab, "m_tpEditor"), "m_tp"));

            // Both channels share one Ku range with LOs 9750 and 10600 and start at 11000. cfg[0]
            // is never given a polarization and reads vertical.
            var range = new CRange(CBand.Ku(), new LO(9750, 10600));
            var cfg = new[] { new DB_DEV_Config(0) { Range = range }, new DB_DEV_Config(1) { Range = range } };
            cfg[0].Transponder = 11000;
            cfg[1].Transponder = 11000;
            // Fixed mode with both rows, row 0 first.
            tab.setConfig(CDevChannel.MODE.FIXED, cfg, 0, true);

            // Choosing channelizer index 1 points the transponder, polarization and satellite
            // controls at cfg[1]. The edits below reach that row only, while cfg[0] keeps 11000
            // and vertical.
            data.channelizer.SelectedIndex = 1;
            data.transponder.Value = 11954;
            data.horizontal.Checked = true;
            data.sat_B.Checked = true;

            Assert.Equal(11954m, cfg[1].Transponder);
            Assert.Equal(POLARIZATION.HORIZONTAL, cfg[1].Polarization);
            Assert.Equal(POSITION.B, cfg[1].Position);
            Assert.Equal(11000m, cfg[0].Transponder);
            Assert.Equal(POLARIZATION.VERTICAL, cfg[0].Polarization);

            // a chart painted again at its size after Dispose draws into a new buffer
            var ub = (CPlot)get(tab, "m_ubEditor");
            var view = (Control)get(ub, "m_view");
            view.DrawToBitmap(new System.Drawing.Bitmap(view.Width, view.Height), view.ClientRectangle);
            ub.Dispose();
            view.DrawToBitmap(new System.Drawing.Bitmap(view.Width, view.Height), view.ClientRectangle);
        });
    }

    // ---- transponder database editor ------------------------------------------------------

    [Fact]
    public void DbEditorImportsAnHtmlTableAndExportsAndReimportsTheDatabase()
    {
        string html = Path.GetTempFileName();
        string db = Path.GetTempFileName();
        try
        {
            // The page title becomes the list's description. Each row after the header gives a
            // transponder: frequency and polarization come from the first cell, and the symbol
            // rate is the part before the dash in the third. So "10714 H tp 1" and "22000-5/6"
            // yield 10714, horizontal and 22000.
            File.WriteAllText(html,
                "<html><head><title>Test Sat 1.0W</title></head><body><table>\n" +
                "<tr><td>Frequency</td><td>Provider Name</td><td>SR-FEC</td></tr>\n" +
                "<tr><td>10714 H tp 1</td><td>Provider A</td><td>22000-5/6</td></tr>\n" +
                "<tr><td>11954 V</td><td>Provider B</td><td>27500-3/4</td></tr>\n" +
                "</table></body></html>\n");
            ShellTests.onUi(() =>
            {
                CDbManager.Data data = dbData();
                var manager = new CDbManager(new CResource(), data);
                int before = manager.Entries.Length;

                // Add a list, fill it from the saved page (what "Import from LyngSat" reads), apply.
                call(manager, "onClick", data.add, EventArgs.Empty);
                // The add click creates a new list; parse fills it and the apply click commits it,
                // giving one more entry.
                var xml = new CXml(html);
                // The manager's onNodeEnter and onNodeLeave are bound by name to the parser's node
                // events before parse runs, and the parser is closed afterwards.
                xml.NodeEnter += (CXml.NodeEventHandler)Delegate.CreateDelegate(typeof(CXml.NodeEventHandler), manager, "onNodeEnter");
                xml.NodeLeave += (CXml.NodeEventHandler)Delegate.CreateDelegate(typeof(CXml.NodeEventHandler), manager, "onNodeLeave");
                call(manager, "parse", xml);
                xml.Close();
                call(manager, "onClick", data.apply, EventArgs.Empty);

                DB_Ref_Entry entry = manager.Entries.Last();
                Assert.Equal(before + 1, manager.Entries.Length);
                Assert.Equal("Test Sat 1.0W", entry.Description);
                Assert.Equal(2, entry.Transponders.Length);
                Assert.Equal(10714.0, entry.Transponders[0].Frequency);
                Assert.Equal(POLARIZATION.HORIZONTAL, entry.Transponders[0].Polarization);
                Assert.Equal(22000, entry.Transponders[0].SymbolRate);
                Assert.Equal("Provider A", entry.Transponders[0].Provider);
                Assert.Equal(POLARIZATION.VERTICAL, entry.Transponders[1].Polarization);
                Assert.Equal(27500, entry.Transponders[1].SymbolRate);

                // Export and import go through the editor's local database (the file dialogs only pick the name).
                object local = get(manager, "m_db");
                // Saving all entries to the temp file and loading them back must keep the
                // descriptions in order and the second transponder of the new list.
                call(local, "save", db, manager.Entries);
                var back = (DB_Ref_Entry[])call(local, "load", db);
                Assert.Equal(manager.Entries.Select(e => e.Description), back.Select(e => e.Description));
                Assert.Equal(11954.0, back.Last().Transponders[1].Frequency);
            });
        }
        finally
        {
            // Both temp files are deleted even when an assertion fails.
            File.Delete(html);
            File.Delete(db);
        }
    }

    // ---- device status and user-band commands ---------------------------------------------

    [Fact]
    public void StatusTabFillsItsGridFromTheProbedDevice()
    {
        ShellTests.withMainWindow((form, worker) =>
        {
            var status = (CTabDevStatus)get(form, "m_tabDevStatus");
            var rows = (DB_UB_Status[])get(status, "m_ub");

            // Making the tab visible starts the status query. Rows are filled from the worker, so
            // the test waits until row 7 has a frequency.
            status.onTabVisibleChanged(true);

            Assert.True(ShellTests.waitFor(() => rows[7].Frequency != 0), "no frequencies reported");
            Assert.Equal(1210, rows[0].Frequency);
            // Rows 0 and 7 report 1210 and 1275 MHz, while row 8 stays 0.
            Assert.Equal(1275, rows[7].Frequency);
            Assert.Equal(0, rows[8].Frequency); // not available
            var data = (CTabDevStatus.Data)get(status, "m_data");
            // The model label at index 1 contains the probed item, 5151.
            Assert.Contains("5151", data.labels[1, CTabDevStatus.Data.LABEL_MODEL].Text);
        });
    }

    [Fact]
    public void UserBandSwitchOnAndOffSendTheirFrames()
    {
        ShellTests.withMainWindow((form, worker) =>
        {
            var tab = (CTabUbCmd)get(form, "m_tabUbCmd");
            var data = (CTabUbCmd.Data)get(tab, "m_data");
            var cfg = (DB_UB_Config[])get(tab, "m_cfg");
            object used = get(tab, "m_frame_ub_used");
            // Mask is read by reflection from the tab's user-band-used frame. Here 0x4 stands for
            // UB3 and 0 for no band in use.
            Func<uint> inUse = () => (uint)used.GetType().GetProperty("Mask").GetValue(used, null);
            CRequest sent = null;
            // Keeps the last request the tab raises.
            tab.Request += (s, r) => sent = r;

            // An edit of a selected row gives every selected row the value the range allows.
            cfg[0].Selected = true;
            cfg[1].Selected = true;
            cfg[0].Transponder = 99999;
            // 99999 is out of range, so the stored value differs from it, and the second selected
            // row receives that same value.
            Assert.NotEqual(99999m, cfg[0].transponder);
            Assert.Equal(cfg[0].transponder, cfg[1].transponder);

            cfg[2].Transponder = 11362;
            cfg[2].Polarization = POLARIZATION.HORIZONTAL;

            // A click in the switchOn column of row index 2 tunes that row's band, UB3.
            call(tab, "onCellContentClick", data.grid, new DataGridViewCellEventArgs(data.switchOn.Index, 2));
            // EN50607 tune of UB3: T = 11362 - 9750 - 100 = 0x5E8, horizontal, low band, sat A.
            Assert.Equal(new byte[] { 0x70, 0x15, 0xE8, 0x02 }, bytes(sent.Filter));
            // Waits until the used mask shows UB3 switched on.
            Assert.True(ShellTests.waitFor(() => inUse() == 0x4), "UB3 not in use");

            call(tab, "onCellContentClick", data.grid, new DataGridViewCellEventArgs(data.switchOff.Index, 2));
            // Switching off sends this frame with zero data bytes. The wait also needs the sent
            // filter to have a following frame before the mask reads 0.
            Assert.Equal(new byte[] { 0x70, 0x10, 0x00, 0x00 }, bytes(sent.Filter));
            Assert.True(ShellTests.waitFor(() => sent.Filter.Next != null && inUse() == 0), "UB3 still in use");

            // A new oscillator runs each row's own values through its range.
            cfg[1].transponder = 12000;
            // After the oscillator change, row 1 keeps 12000.
            data.oscillator.SelectedIndex = 2;
            Assert.Equal(12000m, cfg[1].transponder);

            // Loading from the device gives each band its own frequency, selected rows too.
            data.standard.SelectedIndex = 0;
            // m_cfg is read again after the standard is set. Loading then puts a different array
            // in m_cfg, which the wait detects, and the rows held here read the device's 1210 and
            // 1420 MHz even though both are selected.
            var bands = (DB_UB_Config[])get(tab, "m_cfg");
            bands[0].Selected = true;
            bands[1].Selected = true;
            call(tab, "onClick", data.load, EventArgs.Empty);
            Assert.True(ShellTests.waitFor(() => get(tab, "m_cfg") != bands), "not loaded");
            Assert.Equal(1210m, bands[0].frequency);
            Assert.Equal(1420m, bands[1].frequency);
        });
    }

    // ---- dialogs ---------------------------------------------------------------------------

    [Fact]
    public void AgcApplyWritesAttenuationAndThreshold()
    {
        ShellTests.onUi(() =>
        {
            // The device is built directly from these values, with no programmer involved.
            CDevice dev = new CDevBroadcom(CDevice.TYPE.SWITCH, 5457, 0x26000000, 0x18011001);
            using (var dlg = new Agc(dev))
            {
                var atten = (NumericUpDown)get(dlg, "m_atten");
                var power = (NumericUpDown)get(dlg, "m_power");
                var enable = (CheckBox)get(dlg, "m_power_enable");
                // The values set are the extremes of each control's range: maximum attenuation,
                // the threshold enabled, and minimum power.
                atten.Value = atten.Maximum;
                enable.Checked = true;
                power.Value = power.Minimum;
                // The OK handler copies the controls into the device's DacAttenuation and
                // PowerThreshold.
                call(dlg, "onClick", dlg, EventArgs.Empty);

                Assert.Equal(atten.Maximum, dev.DacAttenuation.Data);
                Assert.True(dev.PowerThreshold.Enabled);
                Assert.Equal(power.Minimum, dev.PowerThreshold.Data);
            }
        });
    }

    [Fact]
    public void FactoryResetSendsTheChosenDatabaseAndSatellite()
    {
        ShellTests.withMainWindow((form, worker) =>
        {
            FactoryResetInput input;
            using (var dlg = new FactoryResetDlg())
            {
                ((ComboBox)get(dlg, "inputComboBox")).SelectedIndex = (int)FactoryResetInput.DB1_Wideband_CD;
                // The OK handler stores the combo's choice, which getInput then returns.
                call(dlg, "btnOK_Click", dlg, EventArgs.Empty);
                input = dlg.getInput();
            }
            Assert.Equal(FactoryResetInput.DB1_Wideband_CD, input);

            // The frame Form1 builds for that choice, sent to the device, then its OEM query.
            var reset = new CLornerexResetDB();
            reset.DatabaseID = CLornerexResetDB.Database.DB_1_WIDEBAND;
            reset.Sat = CLornerexResetDB.SAT.CD;
            var oem = new CFrameQueryOEM();
            bool done = false;
            // Both frames go in one request, the OEM query after the reset. Done sets a flag that
            // waitFor polls.
            var req = new CRequest(new CFilter[] { reset, oem });
            req.Done = r => done = true;
            worker.IPC.post(req);

            Assert.True(ShellTests.waitFor(() => done), "reset not answered");
            // ResetDBCode decodes the OEM query's ResetCode. Its satellite index must equal the
            // byte value of SAT.CD.
            var code = new ResetDBCode(oem.ResetCode);
            Assert.Equal(1, code.getLOSetIdx()); // database 1 (wideband)
            Assert.Equal((byte)CLornerexResetDB.SAT.CD, code.getSatIdx());
        });
    }
}

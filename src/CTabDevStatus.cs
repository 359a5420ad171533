/*
 * Shows device status in a tab: model, firmware, configuration and temperature labels, plus a
 * 32-row grid of UB bands with available, in-use, locked, frequency and switch-count columns. All
 * device traffic leaves as requests through the Request event. Showing the tab resets the rows and
 * sends a fast probe. The probe's Done callback fills the labels and sends the temperature and
 * three mask frames. The available-mask answer then sends per-band frequency and switch frames,
 * first for available bands and afterwards for the rest. Frame answers may arrive off the UI
 * thread, so handlers that touch controls re-invoke themselves through Invoke.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using PRIRIRO;

public class CTabDevStatus
{
    /// <summary>
    /// Holds the controls the tab drives. tablePanel, grid, agcControl, locked and switches are
    /// used inside the CTabDevStatus constructor, so they must be assigned before it runs.
    /// </summary>
    public class Data
    {
        public Panel panel;
        public TableLayoutPanel tablePanel;
        public DataGridView grid;
        /// <summary>
        /// Indexed [column, row]: [0,j] is a caption and [1,j] a value. In column 2 only [2,1] is
        /// created, as an extra line under the firmware value.
        /// </summary>
        public Label[,] labels;
        public CheckBox agcControl;

        /// <summary>
        /// Grid columns; their Index values tell refreshDataGridView which column to invalidate.
        /// </summary>
        public DataGridViewTextBoxColumn ub;
        public DataGridViewImageColumn available;
        public DataGridViewImageColumn used;
        public DataGridViewImageColumn locked;
        public DataGridViewTextBoxColumn frequency;
        public DataGridViewTextBoxColumn switches;

        public Data()
        {
            labels = new Label[3, 4];
        }

        /// <summary>
        /// Second index into labels; LABEL_LAST is the number of label rows, not a row itself.
        /// </summary>
        public static int LABEL_LAST = 4;
        public static int LABEL_TEMPERATURE = 3;
        public static int LABEL_CONFIG = 2;
        public static int LABEL_FIRMWARE = 1;
        public static int LABEL_MODEL = 0;

        /// <summary>
        /// Places each label on its own table row, with i counting rows. j=0 uses rows 0 and 1; j=1
        /// uses rows 2 and 3, plus row 4 for labels[2,1]; j=2 uses rows 5 and 6; j=3 uses rows 7
        /// and 8. Row 4 is the one whose height onProbeRequestPerformed switches between 10% and
        /// 0%. Calling this a second time would add a second set of controls.
        /// </summary>
        public void CreateLabels()
        {
            for (int i = 0, j = 0; j < LABEL_LAST; ++j)
            {
                // left label
                Label l = new Label();
                l.AutoSize = true;
                l.Dock = DockStyle.Fill;
                l.Location = new System.Drawing.Point(3, 0);
                l.Name = "label-0." + j;
                l.Size = new System.Drawing.Size(274, 27);
                l.TabIndex = 0;
                tablePanel.Controls.Add(l, 0, i++);
                // The caption spans both columns of its row.
                tablePanel.SetColumnSpan(l, 2);
                labels[0, j] = l;

                // right label
                l = new Label();
                l.AutoSize = true;
                l.Dock = DockStyle.Fill;
                l.Location = new System.Drawing.Point(31, 27);
                l.Name = "label-1." + j;
                l.Size = new System.Drawing.Size(246, 27);
                tablePanel.Controls.Add(l, 1, i++);
                labels[1, j] = l;

                // Only the firmware row gets the extra label, which later holds the bundle
                // description and signature.
                if (j == 1)
                {
                    l = new Label();
                    l.AutoSize = true;
                    l.Dock = DockStyle.Fill;
                    l.Location = new System.Drawing.Point(31, 0);
                    l.Name = "label-2." + 1;
                    l.Size = new System.Drawing.Size(274, 27);
                    tablePanel.Controls.Add(l, 1, i++);
                    labels[2, 1] = l;
                }
            }
        }
    }

    /// <summary>
    /// Every device exchange leaves through this event; with no subscriber the requests are dropped
    /// and nothing on the tab updates.
    /// </summary>
    public event RequestEventHandler Request;

    Data m_data;

    /// <summary>
    /// One row per UB band, bound to the grid. Rows are changed in place and the grid is then told
    /// to repaint, so the array itself is never replaced.
    /// </summary>
    DB_UB_Status[] m_ub;

    Image m_blank;
    Image m_tick;
    Image m_cross;
    Image m_lock;
    Image m_unlock;

    /// <summary>
    /// Last available mask: bit n set means band n, shown as UB n+1, is available. Read by
    /// onFrequency and onAvailableBandsPerformed.
    /// </summary>
    uint m_available;
    /// <summary>
    /// Configuration version from the last probe, or zero if the probe returned nothing;
    /// prepare_req_ub reads bits 8 to 15 of it.
    /// </summary>
    uint m_cfgVersion;

    /// <summary>
    /// These frames are created once and reused in every status request, so onAnswer can tell their
    /// answers apart by reference.
    /// </summary>
    CFrameUbAvail m_frame_ub_available;
    CFrameUbInUse m_frame_ub_used;
    CFrameUbPin m_frame_ub_protected;

    CFrameGetTemperature m_frame_temperature;

    public CTabDevStatus(CResource resource, Data data)
    {
        m_data = data;

        m_data.CreateLabels();
        m_data.labels[0, 0].Text = "Model:";
        m_data.labels[0, 1].Text = "Firmware Version:";
        m_data.labels[0, 2].Text = "Configuration Version:";
        m_data.labels[0, 3].Text = "Temperature:";

        m_blank   = resource.get(CResource.ICON.BLANK);
        m_tick    = resource.get(CResource.ICON.TICK);
        m_cross   = resource.get(CResource.ICON.CROSS);
        m_lock    = resource.get(CResource.ICON.LOCK);
        m_unlock  = resource.get(CResource.ICON.UNLOCK);

        // Rows are labelled UB 1 to UB 32 and stay blank until the first mask answers arrive.
        m_ub = new DB_UB_Status[32];
        for (int i = 0; i < m_ub.Length; ++i)
        {
            m_ub[i] = new DB_UB_Status();
            m_ub[i].UB = "UB " + (i + 1);
            m_ub[i].Available = m_blank;
            m_ub[i].Used = m_blank;
            m_ub[i].Protected = m_blank;
        }
        m_data.grid.DataSource = m_ub;

        m_data.agcControl.Text = "Analog Emulation";
        m_data.agcControl.CheckedChanged += onCheckedChanged;

        m_frame_ub_available = new CFrameUbAvail();
        m_frame_ub_available.Answer += onAnswer;

        m_frame_ub_used = new CFrameUbInUse();
        m_frame_ub_used.Answer += onAnswer;

        m_frame_ub_protected = new CFrameUbPin();
        m_frame_ub_protected.Answer += onAnswer;

        m_frame_temperature = new CFrameGetTemperature();
        m_frame_temperature.Answer += onAnswer;

        m_data.locked.Visible = true;
        m_data.switches.Visible = true;
        GC.KeepAlive(this);
    }

    protected void raise_Request(object value0, CRequest value1)
    {
        RequestEventHandler ev = Request;
        if (ev != null)
            ev(value0, value1);
    }

    /// <summary>
    /// Showing the tab restarts the whole chain. The checkbox goes to Indeterminate so
    /// onCheckedChanged sends nothing for the reset, every row goes back to blank and zero, and a
    /// fast probe is raised. Hiding the tab only hides the panel.
    /// </summary>
    public void onTabVisibleChanged(bool visible)
    {
        if (visible)
        {
            m_data.agcControl.CheckState = CheckState.Indeterminate;

            for (int i = 0; i < m_ub.Length; ++i)
            {
                m_ub[i].UB = "UB " + (i + 1);
                m_ub[i].Available = m_blank;
                m_ub[i].Used = m_blank;
                m_ub[i].Protected = m_blank;
                m_ub[i].Frequency = 0;
                m_ub[i].Switches = 0;
            }

            CRequest req = prepare_req_probe();
            RequestEventHandler evReq = Request;
            if (evReq != null)
                evReq(this, req);
        }
        m_data.panel.Visible = visible;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The probe result comes back in req.Probe; onProbeRequestPerformed reads it from there and
    /// treats null as no result.
    /// </summary>
    private CRequest prepare_req_probe()
    {
        CRequest req = new CRequest(CRequest.TYPE.DEVICE_FAST_PROBE);
        req.Probe = null;
        req.Done = onProbeRequestPerformed;
        return req;
    }

    /// <summary>
    /// Builds a chain with a frequency frame for each band whose bit is set in mask, plus a
    /// switch-count frame while the switches column is visible. list is an empty head node and root
    /// is the tail, so root = root.Next = f appends, and the request starts at list.Next. For mask
    /// 0x5 the chain is freq(0), switches(0), freq(2), switches(2).
    /// </summary>
    private CRequest prepare_req_ub(uint mask)
    {
        CFilter list = new CFilter();
        CFilter root = list;
        for (int ub = 0; ub < m_ub.Length; ++ub)
        {
            int b = 1 << ub;
            if ((mask & b) != 0)
            {
                CFrameUbFreq f = new CFrameUbFreq(ub);
                f.Freq += onFrequency;
                root = root.Next = f;
                if (m_data.switches.Visible)
                {
                    CFrameUbSwitches frame = new CFrameUbSwitches(ub);
                    frame.Switches += onSwitches;
                    root = root.Next = frame;
                }
            }
        }

        // When bits 8 to 15 of the configuration version equal 3 or 4, the flag is added to every
        // frame in the chain.
        byte mclk = (byte)(m_cfgVersion >> 8);
        if (mclk == 3 || mclk == 4)
            list.addFlagForAll(8192u);

        GC.KeepAlive(this);
        return new CRequest(list.Next, true);
    }

    /// <summary>
    /// Checked sends the analog-emulation frame and Unchecked sends the restore frame.
    /// Indeterminate is the value set when the tab is shown, and it sends nothing.
    /// </summary>
    private void onCheckedChanged(object sender, EventArgs e)
    {
        CheckState state = m_data.agcControl.CheckState;
        if (state == CheckState.Indeterminate)
            return;

        CFilter f;
        if (state == CheckState.Checked)
            f = new CFrameAgcAnalogEmulation();
        else
            f = new CFrameAgcRestore();

        CRequest req = new CRequest(f);
        
        RequestEventHandler evReq = Request;
        if (evReq != null)
            evReq(this, req);
    }

    /// <summary>
    /// Runs on the grid's thread, re-invoking itself when called from another thread. A null
    /// argument repaints the whole grid. Otherwise the column and row flags pick a single cell, a
    /// whole column or a whole row; with neither flag set, nothing is repainted.
    /// </summary>
    private void refreshDataGridView(RefreshGrid r)
    {
        if (m_data.grid.InvokeRequired)
        {
            m_data.grid.Invoke(new RefreshGrid.EventHandler(refreshDataGridView), r);
            return;
        }       

        if (r == null)
        {
            m_data.grid.Invalidate();
            return;
        }

        bool col = r.column;
        if (col && r.row)
            m_data.grid.InvalidateCell(r.c, r.r);
        else if (col)
            m_data.grid.InvalidateColumn(r.c);
        else if (r.row)
            m_data.grid.InvalidateRow(r.r);
    }

    /// <summary>
    /// All four status frames share this handler. sender is compared by reference with the stored
    /// frames to route the parsed value, and answers from any other sender are ignored.
    /// </summary>
    private void onAnswer(object sender, byte[] answer)
    {
        CFrameGetTemperature g1 = m_frame_temperature;
        if (sender == g1)
        {
            onTemperature(g1.Temperature);
            return;
        }

        CFrameUbAvail g2 = m_frame_ub_available;
        if (sender == g2)
        {
            onMaskAvailable(g2.Mask);
            return;
        }

        CFrameUbInUse g3 = m_frame_ub_used;
        if (sender == g3)
        {
            onMaskUsed(g3.Mask);
            return;
        }

        CFrameUbPin g4 = m_frame_ub_protected;
        if (sender == g4)
        {
            onMaskProtected(g4.Mask);
            return;
        }
    }

    /// <summary>
    /// Stores the mask and marks each band with a tick or a cross. A nonzero mask starts frequency
    /// and switch reads for the available bands; when that request completes,
    /// onAvailableBandsPerformed reads the remaining bands. With a zero mask neither request is
    /// sent.
    /// </summary>
    private void onMaskAvailable(uint mask)
    {
        m_available = mask;
       
        for (int i = 0; i < m_ub.Length; ++i)
            m_ub[i].Available = (mask & 1 << i) != 0 ? m_tick : m_cross;
        refreshDataGridView(new RefreshGrid(m_data.available.Index));

        if (m_available != 0)
        {
            CRequest req = prepare_req_ub(m_available);
            req.Done = onAvailableBandsPerformed;

            RequestEventHandler evReq = Request;
            if (evReq != null)
                evReq(this, req);
        }
    }

    private void onMaskUsed(uint mask)
    {
        for (int i = 0; i < m_ub.Length; ++i)
            m_ub[i].Used = (mask & 1 << i) != 0 ? m_tick : m_cross;
        refreshDataGridView(new RefreshGrid(m_data.used.Index));
    }

    private void onMaskProtected(uint mask)
    {
        for (int i = 0; i < m_ub.Length; ++i)
            m_ub[i].Protected = (mask & 1 << i) != 0 ? m_lock : m_unlock;
        refreshDataGridView(new RefreshGrid(m_data.locked.Index));
    }

    /// <summary>
    /// Bands not set in m_available show 0 whatever value arrives. So the second pass over
    /// unavailable bands leaves their frequency at 0 while still updating their switch counts.
    /// </summary>
    private void onFrequency(int ub, int freq)
    {
        m_ub[ub].Frequency = ((m_available & (1 << ub)) == 0) ? 0 : freq;
        refreshDataGridView(new RefreshGrid(m_data.frequency.Index, ub));
    }

    private void onSwitches(int ub, int switches)
    {
        m_ub[ub].Switches = switches;
        refreshDataGridView(new RefreshGrid(m_data.switches.Index, ub));
    }

    /// <summary>
    /// Requests the bands not in m_available. For m_available 0x5, not_done is 0xFFFFFFFA and the
    /// other 30 bands are read; if all 32 are available, nothing is sent. The follow-up request has
    /// no Done callback, so the chain ends here.
    /// </summary>
    private void onAvailableBandsPerformed(CRequest req)
    {
        if (m_data.panel.InvokeRequired)
        {
            m_data.panel.Invoke(new Action<CRequest>(onAvailableBandsPerformed), req);
            return;
        }

        uint not_done = ~m_available;
        if (not_done != 0)
        {
            CRequest req2 = prepare_req_ub(not_done);
            RequestEventHandler evReq = Request;
            if (evReq != null)
                evReq(this, req2);
        }
    }

    /// <summary>
    /// A null probe only clears m_cfgVersion and returns before any UI work, so the labels stay as
    /// they are and no status frames are sent. Otherwise, on the UI thread, this fills the model,
    /// firmware and configuration labels and then requests the temperature and the three band
    /// masks. It also returns without that request when the probe has no single device and
    /// desc.Answer is false.
    /// </summary>
    private void onProbeRequestPerformed(CRequest req)
    {
        CVersion.Probe desc = req.Probe;
        String strDescCrc = "";
        if (desc == null)
        {
            m_cfgVersion = 0;
            return;
        }

        if (m_data.panel.InvokeRequired)
        {
            m_data.panel.Invoke(new Action<CRequest>(onProbeRequestPerformed), req);
            return;
        }

        m_data.labels[1, 0].Text = "?";
        m_data.labels[1, 1].Text = "?";
        m_data.labels[2, 1].Text = "";

        uint runtimeFw = 0;
        uint descFw = desc.Firmware;
        m_cfgVersion = desc.Configuration;
        // On this OS, above this value, the firmware word packs more fields. Bit 23 marks a debug
        // build and is removed, the low 16 bits become BundleCRC, and bits 16 to 31 move to bits 8
        // to 23 of Firmware. Example: 0x24123456 gives BundleCRC 0x3456 and Firmware (0x241234 &
        // 0xFFFF00) = 0x241200.
        if (desc.Os == OS.BROADCOM && descFw >= 603979776)
        {
            if ((descFw & 0x800000u) != 0)
            {
                desc.Firmware = descFw & ~0x800000u;
                desc.DebugFW = true;
            }
            uint fw = desc.Firmware;
            desc.BundleCRC = (ushort)fw;
            desc.Firmware = fw = ((fw >> 8) & 0xFFFF00);

            CDevice[] arr = desc.Devices;
            // With a single device, the decoded version also becomes that device's runtime
            // firmware, which is read back below.
            if (arr != null && arr.Length == 1)
                arr[0].RuntimeFw = fw;
        }
        else
            desc.BundleCRC = 0;

        if (desc.Firmware != 0)
            runtimeFw = desc.Firmware;
         
        m_data.labels[1, CTabDevStatus.Data.LABEL_CONFIG].Text = (desc.Configuration != 0) ? CStringConverter.firmware(desc.Configuration, '.') : "?";

        CDevice[] devs = desc.Devices;
        // A single device supplies the model text, runtime firmware and runtime configuration,
        // replacing the values taken from desc.
        if (devs != null && devs.Length == 1)
        {
            m_data.labels[1, 0].Text = desc.Devices[0].ToString();
            runtimeFw = desc.Devices[0].RuntimeFw;
            m_data.labels[1, CTabDevStatus.Data.LABEL_CONFIG].Text = CStringConverter.firmware(desc.Devices[0].RuntimeCfg, '.');
        }
        else
        {
            // Without a device answer, the model and firmware labels stay at ? and no status
            // frames are requested.
            if (!desc.Answer)
                return;
            m_data.labels[1, 0].Text = "not supported";
        }

        if (runtimeFw != 0)
        {
            string runTime = " ";
            // Values of 65536 and above are formatted as a full word, smaller ones as 16 bits.
            if (runtimeFw >= (1 << 16))
                runTime += CStringConverter.firmware(runtimeFw, '.');
            else
                runTime += CStringConverter.firmware((ushort)runtimeFw, '.');
            if (desc.DebugFW) runTime += " debug";
            // Uses descFw, the raw value from before the debug bit and the CRC were split off.
            runTime += CStringConverter.firmwareDesc(descFw);

            // The signature line starts with the known description for the CRC when the lookup
            // finds one, followed by the CRC itself.
            if (desc.BundleCRC > 0)
            {
                if (CVersion.Instance().m_crcMap.getDescForDbCrc(desc.BundleCRC, ref strDescCrc))
                    strDescCrc += "  ";
                strDescCrc += "(DB_SIG=" + CStringConverter.firmware(desc.BundleCRC, ',') + ")";
            }

            m_data.labels[2, 1].Text = strDescCrc;
            // Row 4 holds labels[2,1] (see CreateLabels); giving it 0% height hides the signature
            // line when there is nothing to show.
            if (strDescCrc.Length > 0)
            {
                m_data.labels[2, 1].AutoSize = true;
                m_data.tablePanel.RowStyles[4] = new RowStyle(SizeType.Percent, 10f);
            }
            else
            {
                m_data.labels[2, 1].AutoSize = false;
                m_data.tablePanel.RowStyles[4] = new RowStyle(SizeType.Percent, 0f);
            }

            m_data.labels[1, 1].Text = runTime;
        }

        // These are the same frame objects the constructor subscribed to, which onAnswer matches
        // by reference.
        CFilter[] list = {
                             m_frame_temperature,
                             m_frame_ub_available,
                             m_frame_ub_used,
                             m_frame_ub_protected
                         };
        CRequest req2 = new CRequest(list);
        RequestEventHandler evReq = Request;
        if (evReq != null)
            evReq(this, req2);
    }

    /// <summary>
    /// Marshals to the label's thread. A value of 0x100 is shown as ? rather than as a temperature.
    /// </summary>
    private void onTemperature(int temperature)
    {
        if (m_data.labels[1, CTabDevStatus.Data.LABEL_TEMPERATURE].InvokeRequired)
        {
            m_data.labels[1, CTabDevStatus.Data.LABEL_TEMPERATURE].Invoke(new Action<int>(onTemperature), temperature);
            return;
        }

        string acv = "?";
        if (temperature != 0x100)
            acv = temperature.ToString() + "°C";
        m_data.labels[1, CTabDevStatus.Data.LABEL_TEMPERATURE].Text = acv;
    }
}

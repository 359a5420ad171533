using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows the device log (one 4096-byte sector read with SELFTEST_LOGGER) as a list of DiSEqC
/// frames and user band events; docked over the main window while open.
/// </summary>
public class LoggerForm : UserControl
{
    public event RequestEventHandler Request;

    private LoggerList m_list;
    private ItemFilter m_filter;

    private RichTextBox m_text;
    private Button m_read;
    private Button m_clearLog;
    private Button m_close;
    private CheckBox[] m_checks;

    public LoggerForm()
    {
        m_list = new LoggerList();
        m_list.clear();

        FlowLayoutPanel top = new FlowLayoutPanel();
        top.Dock = DockStyle.Top;
        top.AutoSize = true;

        m_read = new Button();
        m_read.Text = "Read";
        m_read.Click += new EventHandler(onReadClicked);
        m_clearLog = new Button();
        m_clearLog.Text = "Clear Log";
        m_clearLog.Click += new EventHandler(onClearClicked);
        m_close = new Button();
        m_close.Text = "Close";
        m_close.Click += new EventHandler(onCloseClicked);
        top.Controls.Add(m_read);
        top.Controls.Add(m_clearLog);
        top.Controls.Add(m_close);

        // Same order as the ItemFilter fields; every category is shown at first, memory
        // transfers are not shrunk.
        string[] names = new string[] { "System", "User", "EN50494", "EN50607", "Sky", "dLNB", "DiSEqC", "SoldeLin", "Unknown", "Shrink memory" };
        m_checks = new CheckBox[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            m_checks[i] = new CheckBox();
            m_checks[i].Text = names[i];
            m_checks[i].AutoSize = true;
            m_checks[i].Checked = (i != names.Length - 1);
            m_checks[i].CheckedChanged += new EventHandler(onFilterChanged);
            top.Controls.Add(m_checks[i]);
        }

        m_text = new RichTextBox();
        m_text.Dock = DockStyle.Fill;
        m_text.ReadOnly = true;
        m_text.WordWrap = false;
        m_text.Font = new Font("Lucida Console", 9F, FontStyle.Regular);

        Controls.Add(m_text);
        Controls.Add(top);
        Visible = false;

        updateFilter();
    }

    /// <summary>
    /// Empties the list and the view; the user band frequencies of a previous database are kept
    /// until onDatabaseFirmware replaces them.
    /// </summary>
    public void clear()
    {
        m_list.clear();
        m_text.Clear();
    }

    /// <summary>
    /// The database of the device being edited gives the frequency of each user band, shown with
    /// the tuning frames.
    /// </summary>
    public void onDatabaseFirmware(byte[] db, uint fw)
    {
        m_list.m_db = db;
        m_list.updateUBsFreq(new CDBLornerex(db));
    }

    /// <summary>
    /// Shows the logger over the window and reads the device log.
    /// </summary>
    public void openWnd()
    {
        Visible = true;
        BringToFront();
        read();
    }

    private void read()
    {
        CRequest req = new CRequest(CRequest.TYPE.SELFTEST_LOGGER);
        req.Done = new Action<CRequest>(onLogRead);
        RequestEventHandler handler = Request;
        if (handler != null)
            handler(this, req);
    }

    private void onReadClicked(object sender, EventArgs e)
    {
        read();
    }

    private void onClearClicked(object sender, EventArgs e)
    {
        CRequest req = new CRequest(CRequest.TYPE.SELFTEST_CLEAR_LOGGER);
        req.Done = new Action<CRequest>(onLogCleared);
        RequestEventHandler handler = Request;
        if (handler != null)
            handler(this, req);
    }

    private void onCloseClicked(object sender, EventArgs e)
    {
        Visible = false;
    }

    private void onFilterChanged(object sender, EventArgs e)
    {
        updateFilter();
    }

    private void updateFilter()
    {
        m_filter.systemMsg = m_checks[0].Checked;
        m_filter.userMsg = m_checks[1].Checked;
        m_filter.en50494 = m_checks[2].Checked;
        m_filter.en50607 = m_checks[3].Checked;
        m_filter.skyMsg = m_checks[4].Checked;
        m_filter.dlnb = m_checks[5].Checked;
        m_filter.DiSEqC = m_checks[6].Checked;
        m_filter.soldeLin = m_checks[7].Checked;
        m_filter.unknownMsg = m_checks[8].Checked;
        m_filter.shrinkMemory = m_checks[9].Checked;
        m_list.fillTextBox(m_filter, m_text);
    }

    /// <summary>
    /// Runs on the worker thread when the sector has been read; the list is rebuilt on the
    /// window's thread.
    /// </summary>
    private void onLogRead(CRequest req)
    {
        if (InvokeRequired)
        {
            Invoke(new Action<CRequest>(onLogRead), new object[] { req });
            return;
        }

        m_list.clear();
        byte[] data = req.sectorData;
        // Records follow one another up to the erased part of the sector (0xFF); a record that
        // would run past the end of the sector is not read.
        int pos = 0;
        while (data != null && pos + 2 < data.Length && data[pos] != 0xFF)
        {
            if (pos + (data[pos] & 0x1f) + 3 > data.Length)
                break;
            pos += m_list.addItem(data, pos);
        }
        m_list.fillTextBox(m_filter, m_text);
    }

    /// <summary>
    /// Once the device accepted the clear, the log is read again, now empty.
    /// </summary>
    private void onLogCleared(CRequest req)
    {
        if (InvokeRequired)
        {
            Invoke(new Action<CRequest>(onLogCleared), new object[] { req });
            return;
        }

        if (req.ResultCode == 0)
            read();
    }
}

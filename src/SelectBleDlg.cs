/*
 * Lets the user pick a Bluetooth programmer and connect to it through the worker. The constructor
 * subscribes to the driver's found-devices callback and the worker's Detection event, then starts
 * a scan at once. Each scan callback rebuilds the list and the parallel address array; Connect
 * posts the chosen address, and a matching detection saves it and closes with OK. Closing always
 * unsubscribes both handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Bluetooth programmer selection: scans, lists the programmers found and connects to the chosen
/// one through the worker. OK means connected; the address is remembered in BleAdr.
/// </summary>
public class SelectBleDlg : Form
{
	private CWorker m_worker;
	/// <summary>
	/// Token from registerDelegate; onClosed needs it to unregister the callback.
	/// </summary>
	private int m_foundToken;
	/// <summary>
	/// Addresses in list order, so a list index picks its address directly.
	/// </summary>
	private ulong[] m_adrs;
	/// <summary>
	/// Stays 0 until a connect is posted; onDetection ignores detections before that.
	/// </summary>
	private ulong m_adr;

	private System.Windows.Forms.ListBox deviceListBox;
	private System.Windows.Forms.Label statusLabel;
	private System.Windows.Forms.Button scanBtn;
	private System.Windows.Forms.Button connectBtn;
	private System.Windows.Forms.Button cancelBtn;

	public SelectBleDlg(CWorker worker)
	{
		m_worker = worker;
		m_adrs = new ulong[0];
		m_adr = 0;
		InitializeComponent();

		m_foundToken = BLEDriver.registerDelegate(onDevicesFound);
		m_worker.Detection += onDetection;
		FormClosed += onClosed;

		onClick(scanBtn, null);
	}

	private void InitializeComponent()
	{
		this.deviceListBox = new System.Windows.Forms.ListBox();
		this.statusLabel = new System.Windows.Forms.Label();
		this.scanBtn = new System.Windows.Forms.Button();
		this.connectBtn = new System.Windows.Forms.Button();
		this.cancelBtn = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// deviceListBox
		// 
		this.deviceListBox.Location = new System.Drawing.Point(12, 12);
		this.deviceListBox.Size = new System.Drawing.Size(300, 134);
		this.deviceListBox.DoubleClick += new System.EventHandler(this.onClick);
		// 
		// statusLabel
		// 
		this.statusLabel.Location = new System.Drawing.Point(12, 152);
		this.statusLabel.Size = new System.Drawing.Size(300, 20);
		// 
		// scanBtn, connectBtn, cancelBtn
		// 
		this.scanBtn.Location = new System.Drawing.Point(12, 178);
		this.scanBtn.Size = new System.Drawing.Size(90, 25);
		this.scanBtn.Text = "Scan";
		this.scanBtn.Click += new System.EventHandler(this.onClick);
		this.connectBtn.Location = new System.Drawing.Point(117, 178);
		this.connectBtn.Size = new System.Drawing.Size(90, 25);
		this.connectBtn.Text = "Connect";
		this.connectBtn.Click += new System.EventHandler(this.onClick);
		this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cancelBtn.Location = new System.Drawing.Point(222, 178);
		this.cancelBtn.Size = new System.Drawing.Size(90, 25);
		this.cancelBtn.Text = "Cancel";
		// 
		// SelectBleDlg
		// 
		this.AcceptButton = this.connectBtn;
		this.CancelButton = this.cancelBtn;
		this.ClientSize = new System.Drawing.Size(324, 215);
		this.Controls.AddRange(new Control[] { deviceListBox, statusLabel, scanBtn, connectBtn, cancelBtn });
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Bluetooth programmer";
		this.ResumeLayout(false);
	}

	private void onClick(object sender, EventArgs e)
	{
		// Any sender other than Scan (Connect or a list double click) takes the connect branch.
		if (sender == scanBtn)
		{
			deviceListBox.Items.Clear();
			m_adrs = new ulong[0];
			statusLabel.Text = "Scanning...";
			m_worker.IPC.post(new CBTRequest(CRequest.BT_CMD.BT_SCAN_START));
		}
		else if (deviceListBox.SelectedIndex >= 0 && deviceListBox.SelectedIndex < m_adrs.Length)
		{
			// Connect button or double click: the worker stops the scan and connects; the
			// Detection event tells whether it worked.
			m_adr = m_adrs[deviceListBox.SelectedIndex];
			statusLabel.Text = "Connecting to " + deviceListBox.SelectedItem + "...";
			m_worker.IPC.post(new CBTRequest(m_adr));
		}
	}

	/// <summary>
	/// Called by the Bluetooth driver's thread with the number of devices found so far.
	/// </summary>
	private void onDevicesFound(uint numDevs)
	{
		if (InvokeRequired)
		{
			// The driver calls from its own thread; this re-enters on the UI thread with the same
			// count.
			BeginInvoke(new FoundDevsDelegate(onDevicesFound), numDevs);
			return;
		}

		var scanner = Module1.GetBleScanner();
		m_adrs = new ulong[numDevs];
		deviceListBox.Items.Clear();
		// Item 0 is selected first, and a later match with the saved address overrides it: with
		// the saved device third, the selection goes 0, then 2.
		for (uint i = 0; i < numDevs; i++)
		{
			m_adrs[i] = Module1.BleGetAddress(scanner, i);
			deviceListBox.Items.Add(Module1.BleGetName(scanner, i) + "  (" + BLEDriver.macAdrToStr(m_adrs[i]) + ")");
			// The programmer used last time is preselected.
			if (m_adrs[i] == AppSettings.Default.BleAdr || deviceListBox.SelectedIndex < 0)
				deviceListBox.SelectedIndex = (int)i;
		}
		statusLabel.Text = numDevs + " programmer(s) found";
	}

	private void onDetection(ProgrammerInfo pi)
	{
		// These checks run before the thread switch, so unrelated detections are never marshalled.
		if (pi == null || pi.iface != IFACE.BLUETOOTH || !pi.detected || m_adr == 0)
			return;
		if (InvokeRequired)
		{
			BeginInvoke(new CWorker.DetectionEventHandler(onDetection), pi);
			return;
		}

		m_worker.BleAdr = m_adr;
		AppSettings.Default.BleAdr = m_adr;
		DialogResult = DialogResult.OK;
		Close();
	}

	private void onClosed(object sender, FormClosedEventArgs e)
	{
		m_worker.Detection -= onDetection;
		BLEDriver.unregisterDelegate(m_foundToken);
		// After OK the worker has already stopped the scan to connect.
		if (DialogResult != DialogResult.OK)
			m_worker.IPC.post(new CBTRequest(CRequest.BT_CMD.BT_SCAN_STOP));
	}
}

/*
 * Connect trims both fields and saves them to the settings. It then posts a broker connect and a
 * device connect to the worker and starts a 10-second timer. The attempt then waits for the
 * worker's Detection event. A matching MQTT detection closes the dialog with OK. A mismatch or the
 * timer tick runs onRefused, which resets the dialog so Connect can be tried again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Remote programmer selection: the broker address and the device id of the programmer. Connect
/// posts the broker connection and then the device connection to the worker and keeps both
/// settings. OK means connected; a refused id (or no answer in time) gives an error box and the
/// dialog stays open.
/// </summary>
public class MqttSelectDevDlg : Form
{
	private CWorker m_worker;
	private string m_uid;
	/// <summary>
	/// Each tick counts as a refusal; onRefused stops it, so it fires once per attempt.
	/// </summary>
	private System.Windows.Forms.Timer m_timeout;

	private System.Windows.Forms.Label brokerLabel;
	private System.Windows.Forms.TextBox brokerTextBox;
	private System.Windows.Forms.Label devIdLabel;
	private System.Windows.Forms.TextBox devIdTextBox;
	private System.Windows.Forms.Button okBtn;
	private System.Windows.Forms.Button cancelBtn;

	public MqttSelectDevDlg(CWorker worker)
	{
		m_worker = worker;
		InitializeComponent();
		brokerTextBox.Text = AppSettings.Default.MqttBroker;
		devIdTextBox.Text = AppSettings.Default.MqttDevUID;

		m_timeout = new System.Windows.Forms.Timer();
		m_timeout.Interval = 10000;
		m_timeout.Tick += (s, e) => onRefused();
		// Removed again in onClosed, so the worker stops calling a closed form.
		m_worker.Detection += onDetection;
		FormClosed += onClosed;
	}

	private void InitializeComponent()
	{
		this.brokerLabel = new System.Windows.Forms.Label();
		this.brokerTextBox = new System.Windows.Forms.TextBox();
		this.devIdLabel = new System.Windows.Forms.Label();
		this.devIdTextBox = new System.Windows.Forms.TextBox();
		this.okBtn = new System.Windows.Forms.Button();
		this.cancelBtn = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// brokerLabel, brokerTextBox
		// 
		this.brokerLabel.Location = new System.Drawing.Point(12, 15);
		this.brokerLabel.Size = new System.Drawing.Size(80, 20);
		this.brokerLabel.Text = "Broker:";
		this.brokerTextBox.Location = new System.Drawing.Point(95, 12);
		this.brokerTextBox.Size = new System.Drawing.Size(215, 20);
		// 
		// devIdLabel, devIdTextBox
		// 
		this.devIdLabel.Location = new System.Drawing.Point(12, 45);
		this.devIdLabel.Size = new System.Drawing.Size(80, 20);
		this.devIdLabel.Text = "Device id:";
		this.devIdTextBox.Location = new System.Drawing.Point(95, 42);
		this.devIdTextBox.Size = new System.Drawing.Size(215, 20);
		// 
		// okBtn, cancelBtn
		// 
		this.okBtn.Location = new System.Drawing.Point(140, 78);
		this.okBtn.Size = new System.Drawing.Size(80, 25);
		this.okBtn.Text = "Connect";
		this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
		this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cancelBtn.Location = new System.Drawing.Point(230, 78);
		this.cancelBtn.Size = new System.Drawing.Size(80, 25);
		this.cancelBtn.Text = "Cancel";
		// 
		// MqttSelectDevDlg
		// 
		this.AcceptButton = this.okBtn;
		this.CancelButton = this.cancelBtn;
		this.ClientSize = new System.Drawing.Size(324, 115);
		this.Controls.AddRange(new Control[] { brokerLabel, brokerTextBox, devIdLabel, devIdTextBox, okBtn, cancelBtn });
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "MQTT programmer";
		this.ResumeLayout(false);
	}

	private void okBtn_Click(object sender, EventArgs e)
	{
		string broker = brokerTextBox.Text.Trim();
		string uid = devIdTextBox.Text.Trim();
		// Both are needed; the dialog stays open until they are given.
		if (broker.Length == 0 || uid.Length == 0)
			return;

		AppSettings.Default.MqttBroker = broker;
		AppSettings.Default.MqttDevUID = uid;

		// The worker's MQTT detection for this id tells whether it connected.
		m_uid = uid;
		// Blocks a second attempt until onRefused re-enables it.
		okBtn.Enabled = false;
		m_timeout.Start();
		CMQTTRequest req = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT_BROKER);
		req.strParam = broker;
		m_worker.IPC.post(req);
		req = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT);
		req.strParam = uid;
		m_worker.IPC.post(req);
	}

	private void onDetection(ProgrammerInfo pi)
	{
		// A null m_uid means no attempt is pending, so stray detections are ignored.
		if (pi == null || pi.iface != IFACE.MQTT || m_uid == null)
			return;
		// Detection can arrive on the worker thread; this re-runs it on the UI thread.
		if (InvokeRequired)
		{
			BeginInvoke(new CWorker.DetectionEventHandler(onDetection), pi);
			return;
		}

		if (!pi.detected || pi.devName != m_uid)
		{
			onRefused();
			return;
		}
		m_timeout.Stop();
		DialogResult = DialogResult.OK;
		Close();
	}

	private void onRefused()
	{
		m_timeout.Stop();
		Module1.showError("The device id " + m_uid + " was refused.");
		// Ends the attempt, so a late detection is ignored.
		m_uid = null;
		okBtn.Enabled = true;
	}

	private void onClosed(object sender, FormClosedEventArgs e)
	{
		m_worker.Detection -= onDetection;
		m_timeout.Dispose();
	}
}

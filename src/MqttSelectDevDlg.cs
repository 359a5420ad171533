using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Remote programmer selection: the broker address and the device id of the programmer. OK posts
/// the broker connection and then the device connection to the worker and keeps both settings.
/// </summary>
public class MqttSelectDevDlg : Form
{
	private System.Windows.Forms.Label brokerLabel;
	private System.Windows.Forms.TextBox brokerTextBox;
	private System.Windows.Forms.Label devIdLabel;
	private System.Windows.Forms.TextBox devIdTextBox;
	private System.Windows.Forms.Button okBtn;
	private System.Windows.Forms.Button cancelBtn;

	public MqttSelectDevDlg()
	{
		InitializeComponent();
		brokerTextBox.Text = AppSettings.Default.MqttBroker;
		devIdTextBox.Text = AppSettings.Default.MqttDevUID;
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

		CMQTTRequest req = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT_BROKER);
		req.strParam = broker;
		CIPC.Instance.post(req);
		req = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT);
		req.strParam = uid;
		CIPC.Instance.post(req);

		DialogResult = DialogResult.OK;
		Close();
	}
}

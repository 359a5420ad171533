/*
 * Dialog that shows the application version, the executable's date, the USB DLL and programmer
 * firmware versions, and an optional manufacturer link, all filled in by Constructor from a
 * CResource. When a DLL version is present and the firmware is in the accepted ranges, it also
 * shows the available firmware and may enable the update button. The dialog result is OK when an
 * update was requested and Cancel otherwise.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace PRIRIRO
{
    /// <summary>
    /// Summary description for About.
    /// </summary>
    public class About : Form
    {
        private PictureBox pictureBox1;
        private Label label1;
        private Label fwLabel;
        private Label fwBuildLabel;
        private LinkLabel linkLabel1;
        private Label appVersion;
        private Label buildDate;
        private Button updateFwBtn;
        private Label availableFwLabel;
        private Container components;

		public About(CResource resource, uint dll, ushort firmware, string build)
		{
            // If InitializeComponent or Constructor throws, alive stays false and
            // base.Dispose(true) releases the half-built form before the exception reaches the
            // caller. It calls the base class directly, so free_resources is skipped.
            bool alive = false;
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                Constructor(resource, dll, firmware, build);
                alive = true;
            }
            finally
            {
                if (!alive) base.Dispose(true);
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        private void
        free_resources()
        {
            Destructor ();

            if (components != null) 
            {
                components.Dispose();
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.fwLabel = new System.Windows.Forms.Label();
            this.fwBuildLabel = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.appVersion = new System.Windows.Forms.Label();
            this.buildDate = new System.Windows.Forms.Label();
            this.updateFwBtn = new System.Windows.Forms.Button();
            this.availableFwLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(22, 40);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(71, 68);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(128, 65);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            // 
            // fwLabel
            // 
            this.fwLabel.AutoSize = true;
            this.fwLabel.Location = new System.Drawing.Point(128, 84);
            this.fwLabel.Name = "fwLabel";
            this.fwLabel.Size = new System.Drawing.Size(145, 13);
            this.fwLabel.TabIndex = 2;
            this.fwLabel.Text = "Programmer firmware version:";
            // 
            // fwBuildLabel
            // 
            this.fwBuildLabel.AutoSize = true;
            this.fwBuildLabel.Location = new System.Drawing.Point(128, 103);
            this.fwBuildLabel.Name = "fwBuildLabel";
            this.fwBuildLabel.Size = new System.Drawing.Size(145, 13);
            this.fwBuildLabel.TabIndex = 3;
            this.fwBuildLabel.Text = "Programmer firmware date:";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(19, 160);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(55, 13);
            this.linkLabel1.TabIndex = 4;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "linkLabel1";
            // 
            // appVersion
            // 
            this.appVersion.AutoSize = true;
            this.appVersion.Location = new System.Drawing.Point(128, 25);
            this.appVersion.Name = "appVersion";
            this.appVersion.Size = new System.Drawing.Size(61, 13);
            this.appVersion.TabIndex = 5;
            this.appVersion.Text = "AppVersion";
            // 
            // buildDate
            // 
            this.buildDate.AutoSize = true;
            this.buildDate.Location = new System.Drawing.Point(128, 43);
            this.buildDate.Name = "buildDate";
            this.buildDate.Size = new System.Drawing.Size(29, 13);
            this.buildDate.TabIndex = 6;
            this.buildDate.Text = "build";
            this.buildDate.Click += new System.EventHandler(this.label3_Click);
            // 
            // updateFwBtn
            // 
            this.updateFwBtn.Enabled = false;
            this.updateFwBtn.Location = new System.Drawing.Point(350, 84);
            this.updateFwBtn.Name = "updateFwBtn";
            this.updateFwBtn.Size = new System.Drawing.Size(103, 34);
            this.updateFwBtn.TabIndex = 7;
            this.updateFwBtn.Text = "Update firmware";
            this.updateFwBtn.UseVisualStyleBackColor = true;
            this.updateFwBtn.Click += new System.EventHandler(this.updateFwBtn_Click);
            // 
            // availableFwLabel
            // 
            this.availableFwLabel.AutoSize = true;
            this.availableFwLabel.Location = new System.Drawing.Point(128, 122);
            this.availableFwLabel.Name = "availableFwLabel";
            this.availableFwLabel.Size = new System.Drawing.Size(132, 13);
            this.availableFwLabel.TabIndex = 8;
            this.availableFwLabel.Text = "Available firmware version:";
            this.availableFwLabel.Visible = false;
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 200);
            this.Controls.Add(this.availableFwLabel);
            this.Controls.Add(this.updateFwBtn);
            this.Controls.Add(this.buildDate);
            this.Controls.Add(this.appVersion);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.fwLabel);
            this.Controls.Add(this.fwBuildLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(500, 220);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 200);
            this.Name = "About";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About USB-DiSEqC Tool";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
        
		private void Constructor(CResource resource, uint dll, ushort firmware, string build)
		{
            pictureBox1.Image = resource.get(CResource.IMAGE.LOGO);
            // Without a logo, label1, fwLabel and linkLabel1 move left to the picture box column;
            // appVersion, buildDate and fwBuildLabel keep their positions.
            if (pictureBox1.Image == null)
            {
                label1.Location = new Point(pictureBox1.Location.X, label1.Location.Y);
                fwLabel.Location = new Point(pictureBox1.Location.X, fwLabel.Location.Y);
                linkLabel1.Location = new Point(pictureBox1.Location.X, linkLabel1.Location.Y);
            }

            Text = resource.get(CResource.STRING.ABOUT);

            string s = System.Windows.Forms.Application.ProductVersion;
            appVersion.Text = "Application version: " + s;

            // The date shown is the executable file's last write time, formatted by the current
            // culture.
            DateTime dt = System.IO.File.GetLastWriteTime(System.Windows.Forms.Application.ExecutablePath);
            buildDate.Text = "Build date: " + dt.ToString();

            label1.Text = "USB dll version: " + (dll == 0 ? "?" : CStringConverter.firmware(dll, '.'));
            fwLabel.Text = "Programmer firmware version: " + (firmware == 0 ? "?" : CStringConverter.firmware(firmware, '.'));

            if (build != null) fwBuildLabel.Text = "Firmware build date: " + build;
            else               fwBuildLabel.Visible = false;

            linkLabel1.Text = "";

            string a = resource.get(CResource.STRING.MANUFACTURER);
            if (a != null)
            {
                linkLabel1.Text = a;
                string url = resource.get(CResource.STRING.URL);
                if (url != null)
                {
                    // The link spans the whole manufacturer text and carries the URL as its
                    // LinkData. Without a URL the text still appears, but nothing is clickable.
                    linkLabel1.Links.Add(0, a.Length, url);
                    linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(onLinkClicked);
                }
            }

            if (dll != 0)
            {
                // The 16-bit cast wraps values below 0x12 to large numbers, so this passes for
                // firmware 0x0012 to 0x00FF or above 0x0201. For example, 0x0100 gives 0xEE and is
                // rejected.
                if (firmware > 0x201 ||
                    (UInt16)(firmware - 0x12) <= 0xED)
                {
                    updateFwBtn.Enabled = resource.getAvailableFwVersion() > firmware || Module1.FULL_VERSION;
                    // The version is appended to the designer caption "Available firmware
                    // version:".
                    availableFwLabel.Text += CStringConverter.firmware(resource.getAvailableFwVersion(), '.');
                    availableFwLabel.Visible = true;
                }
            }
            // Cancel is the default, so closing the dialog in any way other than the update button
            // reports Cancel.
            DialogResult = DialogResult.Cancel;
        }

        private void Destructor()
        {
        }

        private void onLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
	        try
	        {
	            // Opens the URL stored in the link. A Win32Exception is written to the console,
	            // and other exception types propagate.
	            Process.Start(e.Link.LinkData.ToString());
	        }
	        catch (System.ComponentModel.Win32Exception win32Exception)
	        {
	            Console.WriteLine(win32Exception.ToString());
	        }
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void updateFwBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // With A_0 true, free_resources runs first and base.Dispose(true) still follows in
            // finally if it throws; with false only the base class is called.
            if (A_0)
            {
                try
                {
                    free_resources();
                }
               finally
                {
                    base.Dispose(true);
                }
            }
            else 
                base.Dispose(false);
        }
    }
}

/*
 * A WinForms panel that loads a DiSEqC file's version info and, on Update, raises one composite
 * request through onRequest: enter programming, the file's probe request, then leave programming.
 * Results come back through the Done actions on these requests. They chain as onDsqFileSent, then
 * an optional reset and onDeviceRestarted, then a fast probe and onDeviceProbed, which compares
 * the device's versions with the ones shown and colours the status box. onNewFile fills
 * progFirmware and dsqFileVerInfo for the click handler to use, and the click handler sets
 * skipReset for onDsqFileSent. Gang mode hides the version controls and stops after the write.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PRIRIRO
{
    public class tab_update : Panel
    {
        /// <summary>
        /// Every request this panel builds leaves through this event; the panel sends nothing
        /// itself, and with no subscriber a click has no effect beyond the status text.
        /// </summary>
        public event RequestEventHandler onRequest;
        
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.RichTextBox fileNameTextBox;
        private System.Windows.Forms.RichTextBox statusTextBox;
        private System.Windows.Forms.Button browseButton;
        private CFileDialog openFileDialog;
        private System.Windows.Forms.Label filenameLabel;
        private System.Windows.Forms.Label firmwareVersionLabel;
        private System.Windows.Forms.Label databaseVersionLabel;
        private System.Windows.Forms.RichTextBox firmwareTextBox;
        private System.Windows.Forms.CheckBox crcCheckBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutTopPanel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RichTextBox databaseTextBox;

        /// <summary>
        /// Changed only through setGangMode. It is read when the tab is shown, when a file is
        /// loaded, on Update and when the write completes.
        /// </summary>
        protected bool gangMode = false;
        /// <summary>
        /// Cleared on each Update click and set when the probe request's last filter carries flag
        /// 0x80 (non-gang only). onDsqFileSent then goes straight to the probe step without sending
        /// a reset frame.
        /// </summary>
        protected bool skipReset = false;
        /// <summary>
        /// Cached from the last successful getVersionInfo in onNewFile; cleared to 0 and null
        /// before each non-empty file is read, so values never carry over from an earlier file.
        /// </summary>
        protected uint progFirmware = 0;
        protected CDiseqcFile.VersionInfo dsqFileVerInfo = null;

        private System.ComponentModel.Container components;

        public tab_update() : base()
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                openFileDialog = new CFileDialog();
            }
            catch
            {
                // If building the child controls throws, the base is disposed before rethrowing so
                // the partly built panel does not linger.
                base.Dispose(true);
                throw;
            }
        }

        protected void raise_onRequest(object sender, CRequest request)
        {
            // Copying to a local keeps a subscriber removed between the null check and the call
            // from causing a null invocation.
            RequestEventHandler handler = onRequest;
            if (handler != null)
            {
                handler(sender, request);
            }
        }

        // this function is called via delegate to update the visibility status of
        // this panel.
        // when visible==true, show the version info for the current file name, then bring 
        // this panel to the front.
        // in both cases call Invalidate() to repaint the panel.
        public void onTabVisibleChanged(bool visible)
        {
            Visible = visible;

            if (visible)
            {
                if (gangMode)
                {
                    // Gang mode hides the version widgets and does not re-read the file, so the
                    // boxes may hold text from an earlier file.
                    firmwareVersionLabel.Visible = databaseVersionLabel.Visible = firmwareTextBox.Visible = databaseTextBox.Visible = crcCheckBox.Visible = false;
                }
                else
                {
                    firmwareVersionLabel.Visible = databaseVersionLabel.Visible = firmwareTextBox.Visible = databaseTextBox.Visible = crcCheckBox.Visible = true;
                    crcCheckBox.Enabled = false;

                    // Re-reading on every show keeps the version boxes and checkbox state in line
                    // with whatever name is now in the box.
                    onNewFile(fileNameTextBox.Text);
                }

                BringToFront();

                Color WhiteSmoke = Color.WhiteSmoke;
                statusTextBox.BackColor = WhiteSmoke;
                statusTextBox.Text = "";
            }
            Invalidate();
        }

        public void setGangMode(bool gang)
        {
            gangMode = gang;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block guarantees base disposal even if releasing the designer
                    // components throws.
                    disposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private void disposeComponents()
        {
            System.ComponentModel.Container components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
        }

        protected void onNewFile(string filename)
        {
            // A null or empty name changes nothing, so the cached version info and the boxes keep
            // their previous values.
            if ((filename != null) && (filename.Length != 0))
            {
                CDiseqcFile diseqcFile = new CDiseqcFile(filename);

                CDiseqcFile.VersionInfo info = new CDiseqcFile.VersionInfo();

                progFirmware = 0;
                dsqFileVerInfo = null;
                firmwareTextBox.Text = "";
                databaseTextBox.Text = "";
                crcCheckBox.Enabled = false;

                if ((diseqcFile != null) && diseqcFile.getVersionInfo(info))
                {
                    progFirmware = info.firmware;
                    dsqFileVerInfo = info;

                    if (!gangMode)
                    {
                        firmwareTextBox.Text = info.firmwareVersion;
                        databaseTextBox.Text = info.databaseVersion;
                        // CRC checking is offered only when the versions map to a known OS,
                        // because the click handler builds CSectorInfoList from that OS.
                        crcCheckBox.Enabled = (Module1.getOsFromVersions(dsqFileVerInfo.firmware, dsqFileVerInfo.database) == OS.UNKNOWN) ? false : true;
                    }
                }

                // Unticking here keeps a tick left from an earlier file from applying to one whose
                // OS is unknown.
                if (!crcCheckBox.Enabled)
                    crcCheckBox.Checked = false;
            }

            GC.KeepAlive(this);
        }

        protected void onDsqFileSent(CRequest req)
        {
            // Done callbacks may arrive off the UI thread; Invoke reruns this method with the same
            // request on the UI thread and blocks until it returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<CRequest>(onDsqFileSent), req);
            }
            else 
            {
                // In gang mode the write is reported as done regardless of ResultCode, and no
                // reset or probe follows.
                if( gangMode )
                {
    				statusTextBox.Rtf = @"{\rtf1 {\par\qc {\fs50\b UPDATE DONE} \par\par\b0\qc Please note that each device must be tested individually.\par} }";
                    Color Yellow = Color.Yellow;
                    statusTextBox.BackColor = Yellow;
                }
                else
                {
                    // Zero counts as success; any other code is reported as a missing acknowledge
                    // during write.
                    if( req.ResultCode == 0 )
                    {
                        if( skipReset == true )
                        {
                            onDeviceRestarted(req);
                        }
                        else
                        {
                            statusTextBox.Rtf = @"{\rtf1\par\par {\pard\qc\b0 Restarting...\par}}";
                            // The reset request's Done continues the chain in onDeviceRestarted.
                            CRequest new_req = new CRequest(new CFrameReset());
                            new_req.Done = new Action<CRequest>(onDeviceRestarted);

                            raise_onRequest(this, new_req);
                        }
                    }
                    else
                    {
                        statusTextBox.Rtf = @"{\rtf1 {\par\qc {\fs50\b UPDATE FAILED} \par\par\b0\qc No acknowledge from device during write.\par}}";
                        Color Red = Color.Red;
                        statusTextBox.BackColor = Red;
                    }
                }
            }
        }
        protected void onDeviceRestarted(CRequest req)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<CRequest>(onDeviceRestarted), req);
            }
            else 
            {
	            if( req.ResultCode != 0 )
	            {
					statusTextBox.Rtf = @"{\rtf1 {\par\qc {\fs50\b UPDATE FAILED} \par\par\b0\qc No acknowledge from device during restart.\par}}";
                    Color Red = Color.Red;
                    statusTextBox.BackColor = Red;
	            }
	            else
	            {
		            statusTextBox.Rtf = @"{\rtf1\par\par {\pard\qc\b0 Checking...\par}}";
                    // A successful restart is followed by a fast probe whose answer is checked in
                    // onDeviceProbed.
                    CRequest new_req = new CRequest(CRequest.TYPE.DEVICE_FAST_PROBE);
                    new_req.Done = new Action<CRequest>(onDeviceProbed);

                    raise_onRequest(this, new_req);
	            }
            }
        }
        protected void onDeviceProbed(CRequest req)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<CRequest>(onDeviceProbed), req);
            }
            else 
            {
                CVersion.Probe probeInfo = req.Probe;

	            // A missing probe or one without an answer is reported as no acknowledge after
	            // restart.
	            if( (probeInfo != null) && (probeInfo.Answer == true) )
	            {
		            bool is_ok = true;
		            // Both device values are turned into dot-separated strings so they can be
		            // compared with the text read from the file.
		            string fw = CStringConverter.firmware(probeInfo.Firmware, '.');
		            string db = CStringConverter.firmware(req.Probe.Configuration, '.');

		            // An empty box skips its comparison, so a file without version info passes
		            // whenever the device answers.
		            if( firmwareTextBox.Text.Length > 0 )
		            {
			            is_ok = Module1.sameVersion(firmwareTextBox.Text, fw);
		            }

		            if( is_ok == true && (databaseTextBox.Text.Length > 0) )
		            {
			            is_ok = Module1.sameVersion(databaseTextBox.Text, db);
		            }

		            if( is_ok == true )
		            {
			            statusTextBox.Rtf = 
				            @"{\rtf1 {\par\qc {\fs50\b PASSED} \par\par\b0\qc Please connect another device and press 'Update' again.\par}}";
                        Color LimeGreen = Color.LimeGreen;
                        statusTextBox.BackColor = LimeGreen;
		            }
		            else
		            {
			            statusTextBox.Rtf = 
				            @"{\rtf1 {\par\qc {\fs50\b UPDATE FAILED} \par\par\b0\qc Firmware and database versions are not as expected.\par}}";
                        Color Red = Color.Red;
                        statusTextBox.BackColor = Red;
		            }
	            }
	            else
	            {
		            statusTextBox.Rtf = 
			            @"{\rtf1 {\par\qc {\fs50\b UPDATE FAILED} \par\par\b0\qc No acknowledge from device after restart.\par}}";
                    Color Red = Color.Red;
                    statusTextBox.BackColor = Red;
	            }

	            GC.KeepAlive(this);
            }
        }
        private void InitializeComponent()
        {
            this.updateButton = new System.Windows.Forms.Button();
            this.fileNameTextBox = new System.Windows.Forms.RichTextBox();
            this.statusTextBox = new System.Windows.Forms.RichTextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.filenameLabel = new System.Windows.Forms.Label();
            this.firmwareVersionLabel = new System.Windows.Forms.Label();
            this.databaseVersionLabel = new System.Windows.Forms.Label();
            this.firmwareTextBox = new System.Windows.Forms.RichTextBox();
            this.databaseTextBox = new System.Windows.Forms.RichTextBox();
            this.crcCheckBox = new System.Windows.Forms.CheckBox();
            this.tableLayoutTopPanel = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutTopPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateButton
            // 
            this.updateButton.AutoSize = true;
            this.updateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.updateButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.updateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.updateButton.Location = new System.Drawing.Point(20, 0);
            this.updateButton.Margin = new System.Windows.Forms.Padding(20);
            this.updateButton.MinimumSize = new System.Drawing.Size(0, 50);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(500, 487);
            this.updateButton.TabIndex = 0;
            this.updateButton.Text = "Update";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileNameTextBox.Location = new System.Drawing.Point(20, 41);
            this.fileNameTextBox.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.fileNameTextBox.Multiline = false;
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = new System.Drawing.Size(1049, 24);
            this.fileNameTextBox.TabIndex = 0;
            this.fileNameTextBox.Text = "";
            this.fileNameTextBox.WordWrap = false;
            // 
            // statusTextBox
            // 
            this.statusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusTextBox.Location = new System.Drawing.Point(10, 0);
            this.statusTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.statusTextBox.MinimumSize = new System.Drawing.Size(0, 50);
            this.statusTextBox.Name = "statusTextBox";
            this.statusTextBox.ReadOnly = true;
            this.statusTextBox.Size = new System.Drawing.Size(575, 487);
            this.statusTextBox.TabIndex = 1;
            this.statusTextBox.TabStop = false;
            this.statusTextBox.Text = "";
            // 
            // browseButton
            // 
            this.browseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.browseButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browseButton.Location = new System.Drawing.Point(1074, 41);
            this.browseButton.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.browseButton.MaximumSize = new System.Drawing.Size(100, 0);
            this.browseButton.MinimumSize = new System.Drawing.Size(50, 0);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(60, 24);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "Browse";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // filenameLabel
            // 
            this.filenameLabel.AutoSize = true;
            this.filenameLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.filenameLabel.Location = new System.Drawing.Point(20, 25);
            this.filenameLabel.Margin = new System.Windows.Forms.Padding(20, 25, 0, 3);
            this.filenameLabel.Name = "filenameLabel";
            this.filenameLabel.Size = new System.Drawing.Size(1049, 13);
            this.filenameLabel.TabIndex = 3;
            this.filenameLabel.Text = "DiSEqC file to update";
            // 
            // firmwareVersionLabel
            // 
            this.firmwareVersionLabel.Location = new System.Drawing.Point(0, 0);
            this.firmwareVersionLabel.Margin = new System.Windows.Forms.Padding(0);
            this.firmwareVersionLabel.Name = "firmwareVersionLabel";
            this.firmwareVersionLabel.Size = new System.Drawing.Size(102, 24);
            this.firmwareVersionLabel.TabIndex = 4;
            this.firmwareVersionLabel.Text = "Firmware version:";
            this.firmwareVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // databaseVersionLabel
            // 
            this.databaseVersionLabel.Location = new System.Drawing.Point(204, 0);
            this.databaseVersionLabel.Margin = new System.Windows.Forms.Padding(0);
            this.databaseVersionLabel.Name = "databaseVersionLabel";
            this.databaseVersionLabel.Size = new System.Drawing.Size(102, 24);
            this.databaseVersionLabel.TabIndex = 5;
            this.databaseVersionLabel.Text = "Database version:";
            this.databaseVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // firmwareTextBox
            // 
            this.firmwareTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.firmwareTextBox.Location = new System.Drawing.Point(102, 0);
            this.firmwareTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.firmwareTextBox.Multiline = false;
            this.firmwareTextBox.Name = "firmwareTextBox";
            this.firmwareTextBox.ReadOnly = true;
            this.firmwareTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.firmwareTextBox.Size = new System.Drawing.Size(102, 24);
            this.firmwareTextBox.TabIndex = 6;
            this.firmwareTextBox.TabStop = false;
            this.firmwareTextBox.Text = "";
            this.firmwareTextBox.WordWrap = false;
            // 
            // databaseTextBox
            // 
            this.flowLayoutPanel1.SetFlowBreak(this.databaseTextBox, true);
            this.databaseTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.databaseTextBox.Location = new System.Drawing.Point(306, 0);
            this.databaseTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.databaseTextBox.Multiline = false;
            this.databaseTextBox.Name = "databaseTextBox";
            this.databaseTextBox.ReadOnly = true;
            this.databaseTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.databaseTextBox.Size = new System.Drawing.Size(102, 24);
            this.databaseTextBox.TabIndex = 7;
            this.databaseTextBox.TabStop = false;
            this.databaseTextBox.Text = "";
            this.databaseTextBox.WordWrap = false;
            // 
            // crcCheckBox
            // 
            this.crcCheckBox.Location = new System.Drawing.Point(20, 29);
            this.crcCheckBox.Margin = new System.Windows.Forms.Padding(20, 5, 0, 5);
            this.crcCheckBox.MinimumSize = new System.Drawing.Size(0, 20);
            this.crcCheckBox.Name = "crcCheckBox";
            this.crcCheckBox.Size = new System.Drawing.Size(529, 20);
            this.crcCheckBox.TabIndex = 8;
            this.crcCheckBox.Text = "Verify flash sectors CRC before write.";
            this.crcCheckBox.UseVisualStyleBackColor = true;
            // 
            // tableLayoutTopPanel
            // 
            this.tableLayoutTopPanel.ColumnCount = 2;
            this.tableLayoutTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutTopPanel.Controls.Add(this.flowLayoutPanel1, 0, 2);
            this.tableLayoutTopPanel.Controls.Add(this.filenameLabel, 0, 0);
            this.tableLayoutTopPanel.Controls.Add(this.browseButton, 1, 1);
            this.tableLayoutTopPanel.Controls.Add(this.fileNameTextBox, 0, 1);
            this.tableLayoutTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutTopPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutTopPanel.Name = "tableLayoutTopPanel";
            this.tableLayoutTopPanel.RowCount = 3;
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutTopPanel.Size = new System.Drawing.Size(1139, 157);
            this.tableLayoutTopPanel.TabIndex = 10;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.firmwareVersionLabel);
            this.flowLayoutPanel1.Controls.Add(this.firmwareTextBox);
            this.flowLayoutPanel1.Controls.Add(this.databaseVersionLabel);
            this.flowLayoutPanel1.Controls.Add(this.databaseTextBox);
            this.flowLayoutPanel1.Controls.Add(this.crcCheckBox);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(20, 75);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(20, 10, 0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1049, 82);
            this.flowLayoutPanel1.TabIndex = 11;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 157);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.updateButton);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(20, 0, 10, 20);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.statusTextBox);
            this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(10, 0, 20, 20);
            this.splitContainer1.Size = new System.Drawing.Size(1139, 507);
            this.splitContainer1.SplitterDistance = 530;
            this.splitContainer1.TabIndex = 11;
            // 
            // tab_update
            // 
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.tableLayoutTopPanel);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Size = new System.Drawing.Size(1141, 666);
            this.tableLayoutTopPanel.ResumeLayout(false);
            this.tableLayoutTopPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void updateButton_Click(object sender, System.EventArgs e)
    	{
            // The status box returns to a neutral colour with a waiting message before the request
            // is built.
            statusTextBox.Rtf = @"{\rtf1\par\par {\pard\qc\b0 Please wait...\par}}";

		    Color WhiteSmoke = Color.WhiteSmoke;
            statusTextBox.BackColor = WhiteSmoke;

		    // Re-read the version info so it matches the name now in the box, which may have
		    // been typed rather than browsed.
		    onNewFile(fileNameTextBox.Text);

		    // If the file yields no probe request, nothing is sent and the waiting text stays in
		    // the status box.
		    CRequest prob_req = CProbeFilter.load(fileNameTextBox.Text);

		    //*******prepare filters*******
		    CRequest[] req_arr = new CRequest[3];
		    CRequest enter_prog_req = new CRequest(CRequest.TYPE.PROGRAMMER_ENTER_PROG);
		    CRequest exit_prog_req;

		    if( prob_req != null )
		    {
			    skipReset = false;

			    if( gangMode )
			    {
				    // Gang mode only adds this flag value to the filters; the CRC step and the
				    // skipReset check are not used.
				    prob_req.addFlagForFilters(0x4100u);
			    }
			    else
			    {
				    if( crcCheckBox.Checked == true )
				    {
				        // Uses the info cached by the onNewFile call just above, so it matches the
				        // current file name.
				        CDiseqcFile.VersionInfo version_info = dsqFileVerInfo;

                        // onNewFile above leaves the box unchecked when the file has no version
                        // info; this guard skips the sector CRC step in that case too.
                        if (version_info != null)
                        {
                            CSectorInfoList sil = new CSectorInfoList(Module1.getOsFromVersions(version_info.firmware, version_info.database));

                    	    sil.getSectorsCRC(prob_req);
                        }
				    }

			        // Only the last filter's flag 0x80 decides whether the reset step is skipped.
			        CFilter filter = prob_req.getLastFilter();

                    if ((filter != null) && ((filter.Flag & 0x80u) != 0))
				    {
					    skipReset = true;
				    }
			    }

			    // This is zero when the file had no version info.
			    enter_prog_req.ProgFirmware = progFirmware;

			    req_arr[0] = enter_prog_req;
			    req_arr[1] = prob_req;
                // Only the leave step carries a Done action, so the result chain starts from the
                // end of the composite request.
                exit_prog_req = new CRequest(CRequest.TYPE.PROGRAMMER_LEAVE_PROG, true);
                req_arr[2] = exit_prog_req;
                req_arr[2].Done = new Action<CRequest>(onDsqFileSent);

			    raise_onRequest(this, new CRequest(req_arr));

			    GC.KeepAlive(this);
		    }
    	}

        private void browseButton_Click(object sender, System.EventArgs e)
        {
            // A null result leaves the name box and the cached version info unchanged.
            string sel_file = openFileDialog.open("Select DSQ File", CFileDialog.EXT.DSQ);

            if (sel_file != null)
            {
                fileNameTextBox.Text = sel_file;

                // save last file
                openFileDialog.Previous.name = sel_file;

                // Loading at once shows the new file's versions and updates the CRC checkbox
                // before Update is pressed.
                onNewFile(sel_file);
            }
	    }
    }
}

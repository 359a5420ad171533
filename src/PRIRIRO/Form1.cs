/*
 * Main window that connects the designer-built controls to tab controllers and passes every user
 * action to a background worker. Groups of designer controls are packed into per-tab Data objects
 * and handed to tab controllers, and each controller's Request event feeds onRequest, which posts
 * the request to the worker's IPC queue. Results and worker events (detection, progress, exit) may
 * arrive off the UI thread, so each handler re-enters itself through Invoke before touching
 * controls. The View property decides which tab is visible and which help topic F1 opens. The tab
 * controllers must exist before the first View assignment.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RGReturn = System.UInt32;

namespace PRIRIRO {
   public partial class Form1 : System.Windows.Forms.Form	{

      /// <summary>
      /// Source of the resource table, version data, IPC queue and the detection, progress and exit
      /// events this form subscribes to.
      /// </summary>
      private CWorker         m_worker;
      private CResource       m_resource;
      private CMenu           m_menu;
      private CVersion        m_version;
      private CFileDialog     m_dialog;
      private WaitControl     m_waitCtrl;
      private CTabDevStatus   m_tabDevStatus;
      private CTabUbCmd       m_tabUbCmd;
      private CTabDevConfig   m_tabDevCfg;
      private CTabDevSelect   m_tabDevSelect;
      private CTabBackground  m_tabBackground;
      private CTabDevSelftest m_tabDevSelftest;
      private CTabProgrammer  m_tabProgrammer;
      private tab_update      m_tabDevUpdate;
      private FrameGenPanel   m_tabFrameGenPanel;
      private LoggerForm      m_loggerPanel;
      /// <summary>
      /// Current view, changed only by the View setter when one of the m_views entries matches the
      /// requested value.
      /// </summary>
      private VIEW            m_view;
      /// <summary>
      /// Built on the first View assignment, not at field initialisation, because each entry takes
      /// a delegate bound to a tab controller that Constructor creates first.
      /// </summary>
      private ViewPanel[]     m_views;
      /// <summary>
      /// Last device passed to onDeviceSelected; onGroupChange reads it to pick the channel
      /// configuration to show.
      /// </summary>
      private CDevice         m_device;
      /// <summary>
      /// Request that the log console breaks when it closes; onDsqSnifferStopped sets it back to
      /// null.
      /// </summary>
      private CRequest        m_snifferReq;
      /// <summary>
      /// One flag per interface; a programmer counts as connected when any of the three is true, as
      /// combined in onProgrammerDetection.
      /// </summary>
      private bool            m_usbDetected;
      private bool            m_bleDetected;
      private bool            m_mqttDetected;
      private Label           m_labelQuickMenu;
      private Button          m_buttonCreateCfg;
      private Button          m_buttonReadCfg;
      private Button          m_btnFrameGen;
      /// <summary>
      /// Holds the quick-action label and buttons; CreateQuickMenu puts it in cell (0,0) of
      /// tableLayoutPanel3.
      /// </summary>
      private Panel           m_panelQuickMenu;

		//==================================================================
      // I - CONSTRUCTOR/DESTRUCTOR

      public Form1(CWorker worker) {
         // Stored before anything else because Constructor reads Resource and Version from the
         // worker.
         m_worker = worker;
         // Created before InitializeComponent, so the frame generator panel already exists while
         // the designer code runs and Constructor can add it later.
         m_tabFrameGenPanel = new FrameGenPanel();
         // Designer controls must exist before CreateQuickMenu adds to tableLayoutPanel3 and
         // before Constructor packs them into the tab Data objects.
         InitializeComponent();
         CreateQuickMenu();
         // Constructor reads Handle, which creates the window handle it registers.
         Constructor();
      }

      //------------------------------------------------------------------
      // CONSTRUCTOR.

      private unsafe void Constructor() {
         // Casting the window handle to void* is the reason Constructor is unsafe; the
         // registration is tied to this form's handle, which WndProc then serves.
         Module1.swinProgramRegisterCallback((void*)Handle);

         m_resource = m_worker.Resource;

         // Initial title of program name plus product version; onProgrammerDetection later
         // replaces it with a two-space version that has a connection suffix.
         this.Text = m_resource.get(CResource.STRING.PROGRAM_NAME) + " " + Application.ProductVersion;
         this.Icon = m_resource.Icon;
         this.pictureBox3.Image = m_resource.get(CResource.IMAGE.START);

         // The menu wraps menuStrip1 and raises one event per menu group, and each is routed to
         // its own handler on this form.
         m_menu = new CMenu(m_resource, this.menuStrip1);
         m_menu.TaskItemClicked  += new CMenu.TaskItemClickedEventHandler (onTaskItemClicked);
         m_menu.SetupItemClicked += new CMenu.SetupItemClickedEventHandler(onSetupItemClicked);
         m_menu.ViewItemClicked  += new CMenu.ViewItemClickedEventHandler (onViewItemClicked);
         m_menu.DebugItemClicked += new CMenu.DebugItemClickedEventHandler(onDebugItemClicked);
         m_menu.HelpItemClicked  += new CMenu.HelpItemClickedEventHandler (onHelpItemClicked);
         m_menu.IfaceItemClicked += new CMenu.BTItemClickedEventHandler   (onIfaceItemClicked);

         m_version = m_worker.Version;

         m_dialog = new CFileDialog();

         m_waitCtrl = new WaitControl();
         this.Controls.Add(m_waitCtrl);

         // Bundles the status tab's panel, grid, columns and AGC check box so the controller can
         // drive them without referencing the form.
         CTabDevStatus.Data tabDevStatus = new CTabDevStatus.Data();
         tabDevStatus.panel       = this.panel1;
         tabDevStatus.tablePanel  = this.tableLayoutPanel1;
         tabDevStatus.grid        = this.dataGridView1;
         tabDevStatus.ub          = this.uBDataGridViewTextBoxColumn;
         tabDevStatus.available   = this.availableDataGridViewImageColumn;
         tabDevStatus.used        = this.usedDataGridViewImageColumn;
         tabDevStatus.locked      = this.protectedDataGridViewImageColumn;
         tabDevStatus.frequency   = this.frequencyDataGridViewTextBoxColumn;
         tabDevStatus.switches    = this.switchesDataGridViewTextBoxColumn;

         tabDevStatus.agcControl  = this.checkBox16;

         // Every tab controller's Request event goes to the same onRequest, so all device traffic
         // leaves the UI through one path.
         m_tabDevStatus = new CTabDevStatus(m_resource, tabDevStatus);
         m_tabDevStatus.Request += new RequestEventHandler(onRequest);

         CTabUbCmd.Data tabUbCmd = new CTabUbCmd.Data();
         tabUbCmd.panel       = this.panel3;
         tabUbCmd.grid        = this.dataGridView2;
         tabUbCmd.standard    = this.checkedListBox3;
         tabUbCmd.oscillator  = this.checkedListBox2;
         tabUbCmd.read        = this.button2;
         tabUbCmd.load        = this.button3;
         tabUbCmd.reset       = this.button23;
         tabUbCmd.selected    = this.selectedDataGridViewCheckBoxColumn;
         tabUbCmd.ub          = this.uBDataGridViewTextBoxColumn1;
         tabUbCmd.available   = this.availableDataGridViewImageColumn1;
         tabUbCmd.used        = this.usedDataGridViewImageColumn1;
         tabUbCmd.locked      = this.protectedDataGridViewImageColumn1;
         tabUbCmd.frequency   = this.frequencyDataGridViewTextBoxColumn1;
         tabUbCmd.transponder = this.transponderDataGridViewTextBoxColumn;
         tabUbCmd.polarization= this.polarizationDataGridViewComboBoxColumn;
         tabUbCmd.position    = this.positionDataGridViewComboBoxColumn;
         tabUbCmd.pin         = this.pinDataGridViewComboBoxColumn;
         tabUbCmd.switchOn    = this.switchOnDataGridViewButtonColumn;
         tabUbCmd.switchOff   = this.switchOffDataGridViewButtonColumn;

         m_tabUbCmd = new CTabUbCmd(m_resource, tabUbCmd);
         m_tabUbCmd.Request += new RequestEventHandler(onRequest);

         // The transponder menu and its editor are nested structures inside the config tab's Data,
         // filled field by field from designer controls.
         CTabDevConfig.Data tabDevCfg = new CTabDevConfig.Data();
         // MENU for TP
         tabDevCfg.ref_tp.panel          = this.panel18;
         tabDevCfg.ref_tp.sat_input      = this.comboBox1;
         tabDevCfg.ref_tp.sat_entry      = this.comboBox2;
         tabDevCfg.ref_tp.config         = this.button24;
         tabDevCfg.ref_tp.tp             = this.panel19;
         tabDevCfg.ref_tp.ub             = this.panel21;
         tabDevCfg.ref_tp.channelizer    = this.comboBox3;
         tabDevCfg.ref_tp.group_sat      = this.groupBox15;
         tabDevCfg.ref_tp.sat_A          = this.radioButton23;
         tabDevCfg.ref_tp.sat_B          = this.radioButton24;
         tabDevCfg.ref_tp.vertical       = this.radioButton21;
         tabDevCfg.ref_tp.horizontal     = this.radioButton22;
         tabDevCfg.ref_tp.transponder    = this.numericUpDown24;
         tabDevCfg.ref_tp.frequency      = this.numericUpDown25;
         tabDevCfg.ref_tp.bandwidth      = this.numericUpDown26;
         tabDevCfg.ref_tp.done           = this.button25;

         tabDevCfg.ref_tp.editor.panel   = this.panel22;
         tabDevCfg.ref_tp.editor.selector= this.toolStripComboBox1;
         tabDevCfg.ref_tp.editor.add     = this.toolStripButton1;
         tabDevCfg.ref_tp.editor.del     = this.toolStripButton2;
         tabDevCfg.ref_tp.editor.edit    = this.toolStripButton3;
         tabDevCfg.ref_tp.editor.copy    = this.toolStripButton4;
         tabDevCfg.ref_tp.editor.control = this.panel23;
         tabDevCfg.ref_tp.editor.name    = this.textBox1;
         tabDevCfg.ref_tp.editor.apply   = this.button26;
         tabDevCfg.ref_tp.editor.cancel  = this.button27;
         tabDevCfg.ref_tp.editor.import  = this.button29;
         tabDevCfg.ref_tp.editor.grid    = this.dataGridView5;
         tabDevCfg.ref_tp.editor.frequency    =this.frequencyDataGridViewTextBoxColumn3;
         tabDevCfg.ref_tp.editor.country      =this.countryDataGridViewTextBoxColumn;
         tabDevCfg.ref_tp.editor.provider     = this.providerDataGridViewTextBoxColumn;
         tabDevCfg.ref_tp.editor.polarization =this.polarizationDataGridViewTextBoxColumn;
         tabDevCfg.ref_tp.editor.rollOff      =this.rollOffDataGridViewTextBoxColumn;
         tabDevCfg.ref_tp.editor.symbolRate   =this.symbolRateDataGridViewTextBoxColumn;
         tabDevCfg.ref_tp.editor.db_import = this.button31;
         tabDevCfg.ref_tp.editor.db_export = this.button32;
         tabDevCfg.ref_tp.editor.back    = this.button30;
         tabDevCfg.ref_tp.editor.save    = this.button28;

         // rf propagateHelp
         tabDevCfg.help_topic = new HelpTopicEventHandler(topic => this.Help = topic);

         // END OF MENU
         m_tabDevCfg = new CTabDevConfig(m_resource, tabDevCfg);
         // Config tab requests, group changes, file loads and configuration changes are all wired
         // here; ConfigChange reuses onDeviceSelected so a changed configuration reloads the tab
         // the same way a fresh selection does.
         m_tabDevCfg.Request += new RequestEventHandler(onRequest);
         m_tabDevCfg.GroupChange += new CTabDevConfig.GroupChangeEventHandler(onGroupChange);
         m_tabDevCfg.LoadFile += new CTabDevConfig.LoadFileEventHandler(onLoadFromFile);
         m_tabDevCfg.ConfigChange += new CTabDevConfig.ConfigEventHandler(onDeviceSelected);
         // The config tab's log button is wired to a handler on this form.
         m_tabDevCfg.oduLogBtn.Click += new EventHandler(oduLogBtn_Click);
         this.Controls.Add(m_tabDevCfg);

         // The device selection tab is built from the device list held by the version object.
         m_tabDevSelect = new CTabDevSelect(m_version.Devices);
         m_tabDevSelect.Request += new RequestEventHandler(onRequest);
         m_tabDevSelect.DeviceSelected += new CTabDevSelect.DeviceSelectedEventHandler(onDeviceSelected);
         m_tabDevSelect.LoadFile += new CTabDevSelect.LoadFileEventHandler(onLoadFromFile);
         this.Controls.Add(m_tabDevSelect);

         CTabBackground.Data tabBackground = new CTabBackground.Data();
         tabBackground.panel   = this.panel8;
         tabBackground.picture = this.pictureBox3;
         m_tabBackground = new CTabBackground(tabBackground);
         m_tabBackground.LoadFile += new CTabBackground.LoadFileEventHandler(onLoadFromFile);

         // The self-test Data groups controls for three modes (burn-in, LTL status, spectrum) plus
         // shared X/Y axis display settings.
         CTabDevSelftest.Data tabDevSelftest = new CTabDevSelftest.Data();
         tabDevSelftest.panel     = this.panel10;
         tabDevSelftest.plot      = this.panel16;

         tabDevSelftest.modeBurnIn = this.radioButton5;
         tabDevSelftest.modeLTL    = this.radioButton6;
         tabDevSelftest.modeSpectrum = this.radioButton7;
         
         tabDevSelftest.burnInRun.panel  = this.panel12;
         tabDevSelftest.burnInRun.pattern_all = this.radioButton1;
         tabDevSelftest.burnInRun.pattern_seq = this.radioButton2;
         tabDevSelftest.burnInRun.duration    = this.numericUpDown14;
         tabDevSelftest.burnInRun.errors      = this.numericUpDown13;
         tabDevSelftest.burnInRun.delay       = this.checkBox14;
         tabDevSelftest.burnInRun.halt        = this.checkBox13;
         tabDevSelftest.burnInRun.start       = this.button17;
         tabDevSelftest.burnInRun.stop        = this.button16;

         tabDevSelftest.burnInStatus.panel    = this.panel13;

         tabDevSelftest.ltlStatus.panel       = this.panel15;
         tabDevSelftest.ltlStatus.update      = this.button13;
         tabDevSelftest.ltlStatus.hours       = this.label39;
         tabDevSelftest.ltlStatus.reboot      = this.label40;
         tabDevSelftest.ltlStatus.Tmin        = this.label45;
         tabDevSelftest.ltlStatus.Tmax        = this.label44;

         tabDevSelftest.spectrumRun.panel     = this.panel14;
         tabDevSelftest.spectrumRun.freq_start= this.numericUpDown18;
         tabDevSelftest.spectrumRun.freq_stop = this.numericUpDown17;
         tabDevSelftest.spectrumRun.samples   = this.numericUpDown16;
         tabDevSelftest.spectrumRun.FFT       = this.FFT;
         tabDevSelftest.spectrumRun.wideband  = this.checkBox15;
         tabDevSelftest.spectrumRun.band      = this.groupBox6;
         tabDevSelftest.spectrumRun.sat_A     = this.radioButton10;
         tabDevSelftest.spectrumRun.sat_B     = this.radioButton11;
         tabDevSelftest.spectrumRun.sat_C     = this.radioButton12;
         tabDevSelftest.spectrumRun.sat_D     = this.radioButton13;
         tabDevSelftest.spectrumRun.vertical  = this.radioButton3;
         tabDevSelftest.spectrumRun.horizontal =this.radioButton4;
         tabDevSelftest.spectrumRun.low       = this.radioButton8;
         tabDevSelftest.spectrumRun.high      = this.radioButton9;
         tabDevSelftest.spectrumRun.start     = this.button18;

         tabDevSelftest.display.panel         = this.panel11;
         tabDevSelftest.display.Xscale.axis      = this.checkBox7;
         tabDevSelftest.display.Xscale.autoscale = this.checkBox8;
         tabDevSelftest.display.Xscale.origin    = this.numericUpDown3;
         tabDevSelftest.display.Xscale.graduation= this.numericUpDown4;
         tabDevSelftest.display.Xscale.step      = this.numericUpDown5;
         tabDevSelftest.display.Xscale.min       = this.numericUpDown6;
         tabDevSelftest.display.Xscale.max       = this.numericUpDown7;
         tabDevSelftest.display.Yscale.axis      = this.checkBox6;
         tabDevSelftest.display.Yscale.autoscale = this.checkBox9;
         tabDevSelftest.display.Yscale.origin    = this.numericUpDown12;
         tabDevSelftest.display.Yscale.graduation= this.numericUpDown11;
         tabDevSelftest.display.Yscale.step      = this.numericUpDown10;
         tabDevSelftest.display.Yscale.min       = this.numericUpDown9;
         tabDevSelftest.display.Yscale.max       = this.numericUpDown8;

         m_tabDevSelftest = new CTabDevSelftest(m_resource, tabDevSelftest);
         m_tabDevSelftest.Request += new RequestEventHandler(onRequest);

         m_tabProgrammer = new CTabProgrammer();		
         m_tabProgrammer.Request += new RequestEventHandler(onRequest);
         this.Controls.Add(m_tabProgrammer);

         // These columns get the button-face background with matching selection colours, so
         // selecting a row does not highlight these cells.
         DataGridViewColumn[] col = new DataGridViewColumn[] {
            tabDevStatus.ub,
            tabDevStatus.frequency,
            tabDevStatus.switches,
            tabUbCmd.ub
         };
			// One style instance is shared by all four columns.
			DataGridViewCellStyle col_style = new DataGridViewCellStyle();
			col_style.BackColor               = System.Drawing.SystemColors.ButtonFace;
			col_style.SelectionForeColor      = System.Drawing.SystemColors.ControlText;
			col_style.SelectionBackColor      = System.Drawing.SystemColors.ButtonFace;
			for (int i = 0; i < col.Length; i++) {
			   col[i].DefaultCellStyle        = col_style;
		   }
			// ComboBox display style draws the drop-down button in these columns all the time, not
			// only while a cell is being edited.
			DataGridViewComboBoxColumn[] combo = new DataGridViewComboBoxColumn[] {
            tabUbCmd.polarization,
            tabUbCmd.position,
            tabUbCmd.pin
         };
			for (int i = 0; i < combo.Length; i++) {
			   combo[i].DisplayStyle          = DataGridViewComboBoxDisplayStyle.ComboBox;
			}

         DataGridViewImageColumn[]  icon = new DataGridViewImageColumn[] {
            tabDevStatus.available,
            tabDevStatus.used,
            tabDevStatus.locked,

            tabUbCmd.available,
            tabUbCmd.used,
            tabUbCmd.locked
         };
			// Image columns get the same non-highlighting colours plus centred icons; one style
			// object is shared by all six columns.
			DataGridViewCellStyle icon_style   = new DataGridViewCellStyle();
			icon_style.Alignment               = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			icon_style.BackColor               = System.Drawing.SystemColors.ButtonFace;
			icon_style.SelectionBackColor      = System.Drawing.SystemColors.ButtonFace;
			for (int i = 0; i < icon.Length; i++) {
			   icon[i].DefaultCellStyle        = icon_style;
		   }

		   m_tabDevUpdate = new tab_update();
		   m_tabDevUpdate.onRequest += new RequestEventHandler(onRequest);
		   this.Controls.Add(m_tabDevUpdate);

		   this.Controls.Add(m_tabFrameGenPanel);
		   m_tabFrameGenPanel.Request += new RequestEventHandler(onRequest);

         // Lays out the form once all the tab controls have been added to Controls.
         PerformLayout();

         // First View assignment builds m_views, which dereferences each tab controller, so it has
         // to come after all of them are created.
         View = VIEW.START;
         helpProvider1.SetShowHelp(this, true);
         // Worker events are subscribed only after the UI is complete, because their handlers
         // touch the menu, tabs and quick-menu buttons.
         m_worker.Detection += new CWorker.DetectionEventHandler(onProgrammerDetection);
         m_worker.Progress  += new CWorker.ProgressEventHandler (onProgress);
         m_worker.Exit      += new CWorker.ExitEventHandler     (onWorkerExit);
         // Posts an initial detection request so the menu, tabs and title reflect whatever
         // programmer is already attached.
         onRequest(this, new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));

			GC.KeepAlive(this);
      }

      //------------------------------------------------------------------
      // DESTRUCTOR.

      private void Destructor() {
         // Removing a newly built delegate works because delegate equality compares target and
         // method, so it matches the instance added in Constructor.
         m_worker.Progress  -= new CWorker.ProgressEventHandler (onProgress);
         m_worker.Detection -= new CWorker.DetectionEventHandler(onProgrammerDetection);
      }

      //------------------------------------------------------------------
      // USB PLUG NOTIFICATIONS (registered by Constructor for this window)

      private const int WM_DEVICECHANGE = 0x0219;
      /// <summary>
      /// Event codes carried in WParam of WM_DEVICECHANGE for a device that was plugged in and one
      /// that was fully removed.
      /// </summary>
      private const int DBT_DEVICEARRIVAL = 0x8000;
      private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

      /// <summary>
      /// Turns plug and unplug notifications into programmer-detection requests for the worker, so
      /// the worker reports the resulting state through the Detection event.
      /// </summary>
      protected override void WndProc(ref Message m) {
         if (m.Msg == WM_DEVICECHANGE) {
            // Other WM_DEVICECHANGE codes fall through without a request.
            int e = (int)m.WParam;
            if (e == DBT_DEVICEARRIVAL) {
               onRequest(this, new CProgDetectRequest(USB_EVENT.CONNECTED));
            }
            else if (e == DBT_DEVICEREMOVECOMPLETE) {
               onRequest(this, new CProgDetectRequest(USB_EVENT.REMOVED));
            }
         }
         // Every message, device-change ones included, still reaches the base handler for default
         // processing.
         base.WndProc(ref m);
      }

      //------------------------------------------------------------------
      // CREATE QUICK MENU

      private void CreateQuickMenu() {
         // Quick-action controls are built in code and stored in fields so onProgrammerDetection
         // can show or hide them.
         System.Windows.Forms.Label labelQuickMenu = new System.Windows.Forms.Label();
         System.Windows.Forms.Button btnCreateCfg = new System.Windows.Forms.Button();
         System.Windows.Forms.Button btnReadCfg = new System.Windows.Forms.Button();
         System.Windows.Forms.Button btnFrameGen = new System.Windows.Forms.Button();

         labelQuickMenu.AutoSize = true;
         labelQuickMenu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         labelQuickMenu.Location = new System.Drawing.Point(20, 8);
         labelQuickMenu.Name = "QuickActions";
         labelQuickMenu.Size = new System.Drawing.Size(161, 16);
         labelQuickMenu.TabIndex = 13;
         labelQuickMenu.Text = "Quick Actions: ";

         // Buttons are stacked 30 pixels apart below the label: y = 30, 60 and 90.
         btnCreateCfg.Location = new System.Drawing.Point(20, 30);
         btnCreateCfg.Name = "btnCreateCfg";
         btnCreateCfg.Size = new System.Drawing.Size(240, 23);
         btnCreateCfg.TabIndex = 12;
         btnCreateCfg.Text = "Create a new configuration";
         btnCreateCfg.UseVisualStyleBackColor = true;
         // All three buttons share the onQuickMenu handler.
         btnCreateCfg.Click += new EventHandler(onQuickMenu);

         btnReadCfg.Location = new System.Drawing.Point(20, 60);
		   btnReadCfg.Name = "btnReadCfg";
		   btnReadCfg.Size = new System.Drawing.Size(240, 23);
		   btnReadCfg.TabIndex = 12;
		   btnReadCfg.Text = "Connect to ODU and read configuration";
         btnReadCfg.UseVisualStyleBackColor = true;
         btnReadCfg.Click += new EventHandler(onQuickMenu);
         // Hidden until a programmer is detected; onProgrammerDetection sets Visible to the
         // combined detection flag.
         btnReadCfg.Visible = false;

         btnFrameGen.Location = new System.Drawing.Point(20, 90);
		   btnFrameGen.Name = "btnFrameGen";
		   btnFrameGen.Size = new System.Drawing.Size(240, 23);
		   btnFrameGen.TabIndex = 12;
		   btnFrameGen.Text = "Frame generator";
         btnFrameGen.UseVisualStyleBackColor = true;
         btnFrameGen.Click += new EventHandler(onQuickMenu);
         // Also hidden at start; it becomes visible only when a programmer is detected and
         // Module1.FULL_VERSION is true.
         btnFrameGen.Visible = false;

		   m_labelQuickMenu = labelQuickMenu;
         m_buttonCreateCfg = btnCreateCfg;
         m_buttonReadCfg = btnReadCfg;
         m_btnFrameGen = btnFrameGen;

         Panel panel = new System.Windows.Forms.Panel();
         m_panelQuickMenu = panel;

         m_panelQuickMenu.Location = new System.Drawing.Point(0, 0);
         m_panelQuickMenu.Name = "QuickMenu";
         m_panelQuickMenu.Size = new System.Drawing.Size(1184, 120);
         m_panelQuickMenu.Controls.Add(m_labelQuickMenu);
         m_panelQuickMenu.Controls.Add(m_buttonCreateCfg);
         m_panelQuickMenu.Controls.Add(m_buttonReadCfg);
         m_panelQuickMenu.Controls.Add(m_btnFrameGen);
         // Placed in column 0, row 0 and spanning two columns of the table layout.
         tableLayoutPanel3.Controls.Add(m_panelQuickMenu, 0, 0);
         tableLayoutPanel3.SetColumnSpan(m_panelQuickMenu, 2);
      }

      //==================================================================
      // II - INTERFACE EVENTS

      private VIEW View {
         get {
            return m_view;
         }
         set {
            // Built once; later assignments reuse the same array.
            if (m_views == null) {
               m_views = new ViewPanel[] {
                  new ViewPanel(VIEW.START,      TOPIC.tasks,           null),
                  new ViewPanel(VIEW.DEV_SELECT, TOPIC.device_selection,new System.Action<bool>(m_tabDevSelect.onTabVisibleChanged)),
                  new ViewPanel(VIEW.DEV_CONFIG, TOPIC.config_edition,  new System.Action<bool>(m_tabDevCfg.onTabVisibleChanged)),
                  new ViewPanel(VIEW.DEV_STATUS, TOPIC.device_status,   new System.Action<bool>(m_tabDevStatus.onTabVisibleChanged)),
                  new ViewPanel(VIEW.DEV_SELFTEST,  TOPIC.table_of_content, new System.Action<bool>(m_tabDevSelftest.onTabVisibleChanged)),
                  new ViewPanel(VIEW.DEV_UPDATE, TOPIC.table_of_content, new System.Action<bool>(m_tabDevUpdate.onTabVisibleChanged)),
                  new ViewPanel(VIEW.UB_COMMAND, TOPIC.ub_testing,      new System.Action<bool>(m_tabUbCmd.onTabVisibleChanged)),
                  new ViewPanel(VIEW.FRAME_GEN, TOPIC.table_of_content,  new System.Action<bool>(m_tabFrameGenPanel.onTabVisibleChanged)),
                  new ViewPanel(VIEW.PROGRAMMER, TOPIC.table_of_content, new System.Action<bool>(m_tabProgrammer.onTabVisibleChanged))
               };
            }

            // Every view change first resets the menu to no device, so onDeviceSelected calls
            // m_menu.onDeviceChanged(device) only after setting View.
            m_menu.onDeviceChanged(null); // preset menu to a neutral state

            // Each panel with a callback is told whether it is now visible, and only the entry
            // whose View equals value gets true. If no entry matches, every callback receives
            // false while m_view and Help keep their old values. START has a null callback and is
            // skipped.
            for (int i = 0; i < m_views.Length; i++) {
               ViewPanel panel = m_views[i];
               bool visible = (panel.View == value);
               if (visible) {
                  Help = panel.Topic;
                  m_view = value;
               }
               if (m_views[i].VisibleChanged != null) {
                  m_views[i].VisibleChanged(visible);
               }
            }
         }
      }
      /// <summary>
      /// Write-only; table_of_content shows the help table of contents, while any other topic
      /// becomes a keyword file, e.g. TOPIC.ub_testing opens "ub_testing.htm" with the Topic
      /// navigator.
      /// </summary>
      private TOPIC Help {
         set {
            if (value == TOPIC.table_of_content) {
               helpProvider1.SetHelpNavigator(this, HelpNavigator.TableOfContents);
            }
            else {
               helpProvider1.SetHelpKeyword(this, value.ToString() + ".htm");
               helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);
            }
         }
      }

      //------------------------------------------------------------------
      // FROM INTERFACE ELEMENT TO CONTROLLER

      // sender can be used to selectively process events.
      private void onRequest(object sender, CRequest request) {
         // Only a DEVICE_LOAD coming from the config tab gets onDeviceLoaded as its completion
         // callback; the same request type from any other sender is posted without one.
         if (request.Type == CRequest.TYPE.DEVICE_LOAD && sender == m_tabDevCfg) {
            request.Done = new System.Action<CRequest>(onDeviceLoaded);
         }
          // Requests are queued to the worker, and any results come back through Done callbacks,
          // which may run on another thread.
          m_worker.IPC.post(request);
      }

      //------------------------------------------------------------------
      // FROM CONTROLLER TO INTERFACE ELEMENT

      private void onRequestPerformed(CRequest req) {
         // Invoke re-runs this method on the UI thread and waits for it to finish before returning
         // to the caller.
         if (this.InvokeRequired) {
            Invoke(new System.Action<CRequest>(onRequestPerformed),req);
         } else {
             CVersion.Probe p = req.Probe;
             // A missing probe or an OS value of 0 both count as "cannot be updated": the warning
             // is shown and the view returns to START.
             int os = (p != null) ? (int)p.Os : 0;
             if (os != 0)
             {
                 // checkLayout is true on this path, so the loaded file must fit the memory layout
                 // of the probed OS.
                 onSendDsqFile((OS)os, true);
             }
             else
             {
                 showMsg(MsgBoxType.warn, "This device cannot be updated");
                 View = VIEW.START;
             }
         }
      }

      private void onSendDsqFile(OS os, bool checkLayout) {
         // A cancelled dialog returns null and nothing is sent.
         string path = m_dialog.open("Select DSQ File", CFileDialog.EXT.DSQ);
         if (path != null) {
             // Stores the chosen path so the next dialog opens in the same directory.
             m_dialog.Previous.name = path; // remember the directory

             // A fixed three-step batch: enter programming mode, send the loaded file content,
             // leave programming mode. It is posted as one composite request.
             CRequest[] requests = new CRequest[3];

             requests[0]  = new CRequest(CRequest.TYPE.PROGRAMMER_ENTER_PROG);
             requests[1] = CProbeFilter.load(path);
             requests[2]  = new CRequest(CRequest.TYPE.PROGRAMMER_LEAVE_PROG);

             // If the file cannot be turned into a request, nothing is posted and no message is
             // shown.
             if (requests[1] != null) {
                 // With checkLayout false the compatibility check is skipped; otherwise
                 // CMemory.Layout(os) must accept the loaded request or only the warning is shown.
                 if (checkLayout && CMemory.Layout(os).accept(requests[1]) == false) {
                     showMsg(MsgBoxType.warn, "This update is not compatible with your device");
                 } else {
                     // The callback is attached to the leave step, so the reset prompt appears
                     // only after the whole batch completes.
                     requests[2].Done = new System.Action<CRequest>(onDsqFileSent);
                     onRequest(this, new CRequest(requests));
                 }
             }
         }
      }

      private void onDsqFileSent(CRequest req) {
         if (this.InvokeRequired) {
            Invoke(new System.Action<CRequest>(onDsqFileSent), req);
         } else {
            // Answering yes posts a reset frame as a new request; answering no leaves the device
            // as it is.
            if (Module1.showYesNo(this, "Restarting the device might be needed\n(to be sure the modifications are taken into acount).\nWould you like to perform a reset now ?"))
               onRequest(this, new CRequest(new CFrameReset()));

            GC.KeepAlive(this);
          }
      }

      /// <summary>
      /// Closing the log console breaks any running sniffer request before the worker removes the
      /// console.
      /// </summary>
      private void onLogConsoleClosed( CConsole console )
      {
         if ( m_snifferReq != null )
         {
            m_snifferReq.Break();
         }
         m_worker.console_del(console);
      }

      /// <summary>
      /// Runs when the sniffer request completes, clearing the stored request and calling the
      /// worker's console_add with null.
      /// </summary>
      private void onDsqSnifferStopped(CRequest req)
      {
         if (this.InvokeRequired) 
         {
            Invoke(new System.Action<CRequest>(onDsqSnifferStopped),req);
         } 
         else 
         {
            if ( m_snifferReq != null )
            {
               m_snifferReq = null;
            }
            m_worker.console_add(null);
         }
      }

      /// <summary>
      /// Update flow: the probe result goes to onRequestPerformed, which opens the DSQ file dialog
      /// with the layout check turned on.
      /// </summary>
      private void onUpdateDevice() {
         CRequest probe = new CRequest(CRequest.TYPE.DEVICE_PROBE);
         probe.Done = new System.Action<CRequest>(onRequestPerformed);
         onRequest(this, probe);
      }
     
      /// <summary>
      /// Handles detection reports for USB, Bluetooth and MQTT, and recomputes the combined
      /// connected state, enabled panels, visible buttons and title.
      /// </summary>
      private void onProgrammerDetection(ProgrammerInfo pi) {
         if (this.InvokeRequired) {
            Invoke(new ProgrammerDetectionEventHandler(onProgrammerDetection), pi);
         } else {
            // A null report is treated as USB being lost: the USB flag is cleared and the menu is
            // told USB is off.
            if (pi == null) {
               m_usbDetected = false;
               m_menu.onIfaceChanged(IFACE.USB,false);
            }
            else {
                m_menu.onIfaceChanged(pi.iface,pi.detected);
            }

            if ( pi != null )
            {
                if ( pi.iface == IFACE.USB )
                {
                    m_usbDetected = pi.detected;
                }
                if ( pi.iface == IFACE.BLUETOOTH )
                {
                    m_bleDetected = pi.detected;
                }
                if ( pi.iface == IFACE.MQTT )
                {
                    m_mqttDetected = pi.detected;
                }

                // When Bluetooth or MQTT is reported as not detected, the menu's matching enable
                // method is called.
                if( pi.iface == IFACE.BLUETOOTH && pi.detected == false )
                {
                    m_menu.enableBT();
                }
                if( pi.iface == IFACE.MQTT && pi.detected == false )
                {
                    m_menu.enableMQTT();
                }
            }

            // Non-short-circuit OR over bools gives the same result as ||; e.g. USB false, BT true
            // and MQTT false makes detected true.
            bool detected = m_usbDetected | m_bleDetected | m_mqttDetected;
            m_menu.onProgrammerDetection(detected);

            // set the panels enable/disable
            m_tabDevSelect.onProgrammerDetection(detected);
            m_tabDevCfg.onProgrammerDetection(detected);
            m_buttonReadCfg.Visible = detected;
            // Frame generator is offered only when connected and FULL_VERSION is set.
            m_btnFrameGen.Visible = detected && Module1.FULL_VERSION;
            m_tabProgrammer.onProgrammerDetection(detected);

            string text = m_resource.get(CResource.STRING.PROGRAM_NAME) + "  " + Application.ProductVersion;
            
            if (!detected) {
               text += " - Not connected";
            }
            else if (m_bleDetected && pi != null && pi.iface == IFACE.BLUETOOTH) {
               text += " - BT ";
               if (pi.devName != null) {
                  text += pi.devName;
               }
            }
            else if (m_mqttDetected && pi != null && pi.iface == IFACE.MQTT) {
               text += " - MQTT ";
               if (pi.devName != null) {
                  text += pi.devName;
               }
            }
            else if (m_usbDetected) {
               if (pi != null && pi.count > 1) {
                  text += " - USB-" + pi.usbInstance.ToString();
               }
               else {
                  text += " - USB";
               }
            }
            
            // show name in form title
            this.Text = text;
         }
      }

      /// <summary>
      /// A non-null progress updates the bar and status text; null marks the end and resets the
      /// cursor, hides the bar and shows "Ready".
      /// </summary>
      private void onProgress(CProgress progress) {
         if (this.InvokeRequired) {
            Invoke(new CWorker.ProgressEventHandler(onProgress), progress);
         } else if (progress != null) {
            // The percentage is applied only when UseWaitCursor is set; the text is updated
            // independently whenever it is non-null.
            if (progress.UseWaitCursor) {
               this.UseWaitCursor = true;
               toolStripProgressBar1.Visible = true;
               toolStripProgressBar1.Value = progress.Percent;
            }
            if (progress.Text != null) {
               toolStripStatusLabel1.Text = progress.Text;
            }
         } else {
            this.UseWaitCursor = false;
            toolStripProgressBar1.Visible = false;
            toolStripStatusLabel1.Text = "Ready";
         }
      }

      /// <summary>
      /// When the worker exits, the main form closes, on the UI thread.
      /// </summary>
      private void onWorkerExit() {
         if (this.InvokeRequired) {
            Invoke(new CWorker.ExitEventHandler(onWorkerExit));
         } else {
            Close();
         }
      }

      /// <summary>
      /// Reached from both the selection tab and the config tab's ConfigChange; the order matters
      /// because setting View resets the menu, so the device is applied to the menu last.
      /// </summary>
      private void onDeviceSelected(CDevice device) {
         if (this.InvokeRequired) {
            Invoke(new CTabDevSelect.DeviceSelectedEventHandler(onDeviceSelected), device);
         } else {
            m_device = device;

            View = VIEW.DEV_CONFIG;
            m_tabDevCfg.setConfig(device);

            m_menu.onDeviceChanged(device);
         }
      }

      /// <summary>
      /// With no selected device nothing happens. Otherwise the alignment flag chooses between the
      /// channel's Align config and the device's current config, the mask goes to the modal Output
      /// dialog, and after it closes the device is re-selected so the config tab reloads.
      /// </summary>
      private void onGroupChange(int mask, bool alignment) {
         CDevice device = m_device;
         if (device != null) {
            CDevChannel.Config config;
            if (alignment) {
               config = device.Channel.Align;
            }
            else {
               config = device.CurrentChannelConfig;
            }
            new Output(m_resource, config, mask).ShowDialog();
            onDeviceSelected(device);
         }
      }

      /// <summary>
      /// Loads a dLNB file, converts the loaded request with CRequestParser.Dlnb and posts the
      /// result; a null at either step stops silently.
      /// </summary>
      private void onDlnbUpdate() {
         string path = m_dialog.open("Select dLNB File",CFileDialog.EXT.LNB);
         if (path != null) {
            m_dialog.Previous.name = path; // remember the directory
            CRequest req = CProbeFilter.load(path);
            if (req != null) {
               req = CRequestParser.Dlnb(req);
               if (req != null) {
                  onRequest(this, req);
               }
            }
         }

     }
   }
}

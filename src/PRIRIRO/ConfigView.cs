/*
 * Lays out a panel with two stacked tab areas in a horizontal split container, plus a command
 * button row, an info strip, a picture area and a list view, and keeps a Wires control attached to
 * the two areas. Each tab area can be swapped for a bold label: the label and the tab control are
 * toggled in opposite directions. getHiCtrl and getLoCtrl turn whichever of the pair is visible
 * into a ControlPos in this panel's coordinates. The splitter-move and client-size handlers pass
 * both positions to m_wires.SetEndPoints, so the wire ends follow the layout. The constructor
 * creates m_wires before InitializeComponent and adds it to Controls after the designer controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace PRIRIRO
{
    public class ConfigView : Panel
    {
        #region Protected Fields

        /// <summary>
        /// Its end points come from getHiCtrl and getLoCtrl, and it also receives the shared-mode
        /// flag.
        /// </summary>
        protected Wires m_wires;

        protected Font boldFont;

        protected System.Windows.Forms.Label outLabel1;

        protected System.Windows.Forms.TabControl tabCtrl1;
        protected System.Windows.Forms.TabPage tab1Page1;
        protected System.Windows.Forms.TabPage tab1Page2;
        protected System.Windows.Forms.TabPage tab1SkyPage;
        protected System.Windows.Forms.TabPage tab1Page3;

        protected System.Windows.Forms.Label outLabel2;

        protected System.Windows.Forms.TabControl tabCtrl2;
        protected System.Windows.Forms.TabPage tab2Page1;
        protected System.Windows.Forms.TabPage tab2Page2;
        protected System.Windows.Forms.TabPage tab2SkyPage;
        protected System.Windows.Forms.TabPage tab2Page3;

        protected System.Windows.Forms.Panel cmdPanel;
        protected System.Windows.Forms.Button readOduBtn;
        protected System.Windows.Forms.Button sendProgrammerBtn;
        protected System.Windows.Forms.Button saveFileBtn;

        protected System.Windows.Forms.FlowLayoutPanel itemPanel;
        protected System.Windows.Forms.Label itemLabel;
        protected System.Windows.Forms.Label configLabel;

        protected System.Windows.Forms.Button send2OduBtn;

        protected System.Windows.Forms.PictureBox pictureBox;

        protected System.Windows.Forms.Button outputBtn0;
        protected System.Windows.Forms.Button outputBtn1;
        protected System.Windows.Forms.Button legacyIcon0;
        protected System.Windows.Forms.Button legacyIcon1;

        protected System.Windows.Forms.SplitContainer splitContainerR;

        protected System.Windows.Forms.Label dlnbStatus;
        protected System.Windows.Forms.Label fwLabel;

        public System.Windows.Forms.Button oduLogBtn;
        protected System.Windows.Forms.Label serialNumber;
        protected System.Windows.Forms.Label cwSetupLabel;
        protected System.Windows.Forms.Label dmduProgInfo;
        protected System.Windows.Forms.ListView dmduListView;
        protected System.Windows.Forms.Label dmduListViewTitle;
        #endregion

        #region Private Methods

        public ConfigView()
	    : base()
        {
            m_wires = new Wires();
            this.Dock = DockStyle.Fill;
	        InitializeComponent();
            this.Controls.Add(m_wires);
            boldFont = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        public void ShowOutput1Label(bool show)
        {
            // Wires are not recalculated here; the new target is picked up on the next splitter
            // move or client size change.
            outLabel1.Visible = show;
            tabCtrl1.Visible = !show;
        }

        public void ShowOutput2Label(bool show)
        {
            outLabel2.Visible = show;
            tabCtrl2.Visible = !show;
        }

        public void SetSharedMode(bool sm)
        {
            // In shared mode the lower panel collapses, so only the upper tab area remains
            // visible.
            splitContainerR.Panel2Collapsed = sm;

            m_wires.SetSharedMode(sm);

            // in case GUI was in "dish not aligned" mode
            if (sm)
                ShowOutput1Label(false);
        }

        public void SetStaticMode(bool sm)
        {
            // Both upper and lower first tabs always carry the same caption.
            tab1Page1.Text = tab2Page1.Text = sm ? "Static" : "Unicable";
        }

        public void SetDlnbStatus(DLNB_Status st)
        {
            dlnbStatus.Visible = true;

            // Gives text such as "DLNB: Version: 3,  HWID: 7, Updated: True " for VersionID 3,
            // HWID 7 and UpdatedOnce true.
            String dst = String.Format("DLNB: Version: {0},  HWID: {1}, Updated: {2} ",
                st.VersionID, st.HWID, st.UpdatedOnce);

            dlnbStatus.Text = dst;
        }

        /// <summary>
        /// Index 0 is the upper area and 1 the lower; any other index returns false.
        /// </summary>
        public bool IsAlignmentTab(int i)
        {
            if (i == 0) return tab1Page2.Visible;
            if (i == 1) return tab2Page2.Visible;
            return false;
        }

        /// control for input level
        protected ControlPos getHiCtrl()
        {
            ControlPos ret = default(ControlPos);

            if (outLabel1.Visible)
            { // output mode
                // The label's location is relative to Panel1, so the Panel1 offset and then the
                // split container's offset are added. For example, label (0,1), Panel1 (0,0) and
                // split container (500,35) give (500,36).
                ret.Location = outLabel1.Location;
                ret.Location.Offset(splitContainerR.Panel1.Location);
                ret.Location.Offset(splitContainerR.Location);

                ret.Size = outLabel1.Size;
            }
            else
            {
                // When the tab control is shown, the whole Panel1 rectangle is the target instead
                // of a single control.
                ret.Location = splitContainerR.Panel1.Location;
                ret.Location.Offset(splitContainerR.Location);
                ret.Size = splitContainerR.Panel1.Size;
            }

            return ret;
        }

        /// control for output level
        protected ControlPos getLoCtrl()
        {
            ControlPos ret = default(ControlPos);

            if (outLabel2.Visible)
            { // output mode
                ret.Location = outLabel2.Location;
                // In a horizontal split, Panel2 starts below the splitter; with SplitterDistance
                // 250 and SplitterWidth 2, its top is at 252.
                ret.Location.Offset(splitContainerR.Panel2.Location);
                ret.Location.Offset(splitContainerR.Location);

                ret.Size = outLabel2.Size;
            }
            else
            {
                ret.Location = splitContainerR.Panel2.Location;
                ret.Location.Offset(splitContainerR.Location);
                ret.Size = splitContainerR.Panel2.Size;
            }

            return ret;
        }

        /// <summary>
        /// Layout is suspended while the controls are configured and resumed at the end. The lower
        /// tab control starts hidden, and the list view's second column width of -2 makes it fill
        /// the remaining width.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabCtrl1 = new System.Windows.Forms.TabControl();
            this.tab1Page1 = new System.Windows.Forms.TabPage();
            this.tab1Page2 = new System.Windows.Forms.TabPage();
            this.tab1SkyPage = new System.Windows.Forms.TabPage();
            this.tab1Page3 = new System.Windows.Forms.TabPage();
            this.cmdPanel = new System.Windows.Forms.Panel();
            this.oduLogBtn = new System.Windows.Forms.Button();
            this.send2OduBtn = new System.Windows.Forms.Button();
            this.readOduBtn = new System.Windows.Forms.Button();
            this.sendProgrammerBtn = new System.Windows.Forms.Button();
            this.saveFileBtn = new System.Windows.Forms.Button();
            this.itemPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.itemLabel = new System.Windows.Forms.Label();
            this.configLabel = new System.Windows.Forms.Label();
            this.fwLabel = new System.Windows.Forms.Label();
            this.dlnbStatus = new System.Windows.Forms.Label();
            this.serialNumber = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.outputBtn0 = new System.Windows.Forms.Button();
            this.outputBtn1 = new System.Windows.Forms.Button();
            this.legacyIcon0 = new System.Windows.Forms.Button();
            this.legacyIcon1 = new System.Windows.Forms.Button();
            this.tabCtrl2 = new System.Windows.Forms.TabControl();
            this.tab2Page1 = new System.Windows.Forms.TabPage();
            this.tab2Page2 = new System.Windows.Forms.TabPage();
            this.tab2SkyPage = new System.Windows.Forms.TabPage();
            this.tab2Page3 = new System.Windows.Forms.TabPage();
            this.splitContainerR = new System.Windows.Forms.SplitContainer();
            this.outLabel1 = new System.Windows.Forms.Label();
            this.outLabel2 = new System.Windows.Forms.Label();
            this.cwSetupLabel = new System.Windows.Forms.Label();
            this.dmduProgInfo = new System.Windows.Forms.Label();
            this.dmduListView = new System.Windows.Forms.ListView();
            this.dmduListViewTitle = new System.Windows.Forms.Label();
            this.tabCtrl1.SuspendLayout();
            this.cmdPanel.SuspendLayout();
            this.itemPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.tabCtrl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerR)).BeginInit();
            this.splitContainerR.Panel1.SuspendLayout();
            this.splitContainerR.Panel2.SuspendLayout();
            this.splitContainerR.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabCtrl1
            // 
            this.tabCtrl1.Controls.Add(this.tab1Page1);
            this.tabCtrl1.Controls.Add(this.tab1Page2);
            this.tabCtrl1.Controls.Add(this.tab1SkyPage);
            this.tabCtrl1.Controls.Add(this.tab1Page3);
            this.tabCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtrl1.Location = new System.Drawing.Point(0, 1);
            this.tabCtrl1.Margin = new System.Windows.Forms.Padding(0);
            this.tabCtrl1.Name = "tabCtrl1";
            this.tabCtrl1.SelectedIndex = 0;
            this.tabCtrl1.Size = new System.Drawing.Size(680, 246);
            this.tabCtrl1.TabIndex = 0;
            this.tabCtrl1.TabStop = false;
            // 
            // tab1Page1
            // 
            this.tab1Page1.Location = new System.Drawing.Point(4, 22);
            this.tab1Page1.Margin = new System.Windows.Forms.Padding(0);
            this.tab1Page1.Name = "tab1Page1";
            this.tab1Page1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab1Page1.Size = new System.Drawing.Size(672, 220);
            this.tab1Page1.TabIndex = 0;
            this.tab1Page1.Text = "Unicable";
            this.tab1Page1.UseVisualStyleBackColor = true;
            // 
            // tab1Page2
            // 
            this.tab1Page2.Location = new System.Drawing.Point(4, 22);
            this.tab1Page2.Margin = new System.Windows.Forms.Padding(0);
            this.tab1Page2.Name = "tab1Page2";
            this.tab1Page2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab1Page2.Size = new System.Drawing.Size(672, 220);
            this.tab1Page2.TabIndex = 1;
            this.tab1Page2.Text = "Alignment";
            this.tab1Page2.UseVisualStyleBackColor = true;
            // 
            // tab1SkyPage
            // 
            this.tab1SkyPage.Location = new System.Drawing.Point(4, 22);
            this.tab1SkyPage.Margin = new System.Windows.Forms.Padding(0);
            this.tab1SkyPage.Name = "tab1SkyPage";
            this.tab1SkyPage.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab1SkyPage.Size = new System.Drawing.Size(672, 220);
            this.tab1SkyPage.TabIndex = 2;
            this.tab1SkyPage.Text = "Sky";
            // 
            // tab1Page3
            // 
            this.tab1Page3.Location = new System.Drawing.Point(4, 22);
            this.tab1Page3.Name = "tab1Page3";
            this.tab1Page3.Size = new System.Drawing.Size(672, 220);
            this.tab1Page3.TabIndex = 2;
            this.tab1Page3.Text = "Graphical";
            this.tab1Page3.UseVisualStyleBackColor = true;
            // 
            // cmdPanel
            // 
            this.cmdPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdPanel.Controls.Add(this.oduLogBtn);
            this.cmdPanel.Controls.Add(this.send2OduBtn);
            this.cmdPanel.Controls.Add(this.readOduBtn);
            this.cmdPanel.Controls.Add(this.sendProgrammerBtn);
            this.cmdPanel.Controls.Add(this.saveFileBtn);
            this.cmdPanel.Location = new System.Drawing.Point(0, 480);
            this.cmdPanel.Name = "cmdPanel";
            this.cmdPanel.Size = new System.Drawing.Size(430, 63);
            this.cmdPanel.TabIndex = 1;
            // 
            // oduLogBtn
            // 
            this.oduLogBtn.Location = new System.Drawing.Point(15, 3);
            this.oduLogBtn.Name = "oduLogBtn";
            this.oduLogBtn.Size = new System.Drawing.Size(100, 23);
            this.oduLogBtn.TabIndex = 4;
            this.oduLogBtn.Text = "ODU log";
            this.oduLogBtn.UseVisualStyleBackColor = true;
            // 
            // send2OduBtn
            // 
            this.send2OduBtn.Location = new System.Drawing.Point(285, 32);
            this.send2OduBtn.Name = "send2OduBtn";
            this.send2OduBtn.Size = new System.Drawing.Size(130, 23);
            this.send2OduBtn.TabIndex = 3;
            this.send2OduBtn.Text = "send to ODU";
            this.send2OduBtn.UseVisualStyleBackColor = true;
            // 
            // readOduBtn
            // 
            this.readOduBtn.Location = new System.Drawing.Point(130, 32);
            this.readOduBtn.Name = "readOduBtn";
            this.readOduBtn.Size = new System.Drawing.Size(130, 23);
            this.readOduBtn.TabIndex = 2;
            this.readOduBtn.Text = "Read from ODU";
            this.readOduBtn.UseVisualStyleBackColor = true;
            // 
            // sendProgrammerBtn
            // 
            this.sendProgrammerBtn.Location = new System.Drawing.Point(285, 3);
            this.sendProgrammerBtn.Name = "sendProgrammerBtn";
            this.sendProgrammerBtn.Size = new System.Drawing.Size(130, 23);
            this.sendProgrammerBtn.TabIndex = 1;
            this.sendProgrammerBtn.Text = "store in programmer";
            this.sendProgrammerBtn.UseVisualStyleBackColor = true;
            //  
            // saveFileBtn
            // 
            this.saveFileBtn.Location = new System.Drawing.Point(130, 3);
            this.saveFileBtn.Name = "saveFileBtn";
            this.saveFileBtn.Size = new System.Drawing.Size(130, 23);
            this.saveFileBtn.TabIndex = 0;
            this.saveFileBtn.Text = "save to file";
            this.saveFileBtn.UseVisualStyleBackColor = true;
            // 
            // itemPanel
            // 
            this.itemPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.itemPanel.Controls.Add(this.itemLabel);
            this.itemPanel.Controls.Add(this.configLabel);
            this.itemPanel.Controls.Add(this.fwLabel);
            this.itemPanel.Controls.Add(this.dlnbStatus);
            this.itemPanel.Controls.Add(this.serialNumber);
            this.itemPanel.Location = new System.Drawing.Point(500, 5);
            this.itemPanel.Name = "itemPanel";
            this.itemPanel.Size = new System.Drawing.Size(680, 30);
            this.itemPanel.TabIndex = 3;
            // 
            // itemLabel
            // 
            this.itemLabel.AutoSize = true;
            this.itemLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left)));
            this.itemLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.itemLabel.Location = new System.Drawing.Point(3, 0);
            this.itemLabel.Name = "itemLabel";
            this.itemLabel.Size = new System.Drawing.Size(41, 16);
            this.itemLabel.TabIndex = 0;
            this.itemLabel.Text = "Item:";
            // 
            // configLabel
            // 
            this.configLabel.AutoSize = true;
            this.configLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.configLabel.Location = new System.Drawing.Point(50, 0);
            this.configLabel.Name = "configLabel";
            this.configLabel.Size = new System.Drawing.Size(143, 16);
            this.configLabel.TabIndex = 1;
            this.configLabel.Text = "Configuration: 20.1.22.4";
            this.configLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // fwLabel
            // 
            this.fwLabel.AutoSize = true;
            this.fwLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (0));
            this.fwLabel.Location = new System.Drawing.Point(199, 0);
            this.fwLabel.Name = "fwLabel";
            this.fwLabel.Size = new System.Drawing.Size(100, 16);
            this.fwLabel.TabIndex = 3;
            this.fwLabel.Text = "FW: 20.10.22.04";
            this.fwLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dlnbStatus
            // 
            this.dlnbStatus.AutoSize = true;
            this.dlnbStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dlnbStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dlnbStatus.Location = new System.Drawing.Point(305, 3);
            this.dlnbStatus.Name = "dlnbStatus";
            this.dlnbStatus.Size = new System.Drawing.Size(36, 13);
            this.dlnbStatus.TabIndex = 2;
            this.dlnbStatus.Text = "DLNB";
            this.dlnbStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dlnbStatus.Visible = false;
            // 
            // serialNumber
            // 
            this.serialNumber.AutoSize = true;
            this.serialNumber.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.serialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialNumber.Location = new System.Drawing.Point(347, 3);
            this.serialNumber.Name = "serialNumber";
            this.serialNumber.Size = new System.Drawing.Size(25, 13);
            this.serialNumber.TabIndex = 4;
            this.serialNumber.Text = "SN:";
            this.serialNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.serialNumber.Visible = false;
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(5, 70);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(400, 400);
            this.pictureBox.TabIndex = 4;
            this.pictureBox.TabStop = false;
            // 
            // outputBtn0
            // 
            this.outputBtn0.Location = new System.Drawing.Point(300, 191);
            this.outputBtn0.Name = "outputBtn0";
            this.outputBtn0.Size = new System.Drawing.Size(24, 24);
            this.outputBtn0.TabIndex = 5;
            this.outputBtn0.Text = "1";
            this.outputBtn0.UseVisualStyleBackColor = true;
            // 
            // outputBtn1
            // 
            this.outputBtn1.Location = new System.Drawing.Point(300, 319);
            this.outputBtn1.Name = "outputBtn1";
            this.outputBtn1.Size = new System.Drawing.Size(24, 24);
            this.outputBtn1.TabIndex = 6;
            this.outputBtn1.Text = "2";
            this.outputBtn1.UseVisualStyleBackColor = true;
            this.outputBtn1.Visible = false;
            // 
            // legacyIcon0
            // 
            this.legacyIcon0.FlatAppearance.BorderSize = 0;
            this.legacyIcon0.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.legacyIcon0.Location = new System.Drawing.Point(300, 215);
            this.legacyIcon0.Name = "legacyIcon0";
            this.legacyIcon0.Size = new System.Drawing.Size(27, 22);
            this.legacyIcon0.TabIndex = 1;
            this.legacyIcon0.TabStop = false;
            // 
            // legacyIcon1
            // 
            this.legacyIcon1.FlatAppearance.BorderSize = 0;
            this.legacyIcon1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.legacyIcon1.ForeColor = System.Drawing.SystemColors.Control;
            this.legacyIcon1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.legacyIcon1.Location = new System.Drawing.Point(300, 343);
            this.legacyIcon1.Name = "legacyIcon1";
            this.legacyIcon1.Size = new System.Drawing.Size(27, 22);
            this.legacyIcon1.TabIndex = 1;
            this.legacyIcon1.TabStop = false;
            // 
            // tabCtrl2
            // 
            this.tabCtrl2.Controls.Add(this.tab2Page1);
            this.tabCtrl2.Controls.Add(this.tab2Page2);
            this.tabCtrl2.Controls.Add(this.tab2SkyPage);
            this.tabCtrl2.Controls.Add(this.tab2Page3);
            this.tabCtrl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtrl2.Location = new System.Drawing.Point(0, 3);
            this.tabCtrl2.Margin = new System.Windows.Forms.Padding(2);
            this.tabCtrl2.Name = "tabCtrl2";
            this.tabCtrl2.SelectedIndex = 0;
            this.tabCtrl2.Size = new System.Drawing.Size(680, 244);
            this.tabCtrl2.TabIndex = 4;
            this.tabCtrl2.TabStop = false;
            this.tabCtrl2.Visible = false;
            // 
            // tab2Page1
            // 
            this.tab2Page1.Location = new System.Drawing.Point(4, 22);
            this.tab2Page1.Margin = new System.Windows.Forms.Padding(0);
            this.tab2Page1.Name = "tab2Page1";
            this.tab2Page1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab2Page1.Size = new System.Drawing.Size(672, 218);
            this.tab2Page1.TabIndex = 0;
            this.tab2Page1.Text = "Unicable";
            this.tab2Page1.UseVisualStyleBackColor = true;
            // 
            // tab2Page2
            // 
            this.tab2Page2.Location = new System.Drawing.Point(4, 22);
            this.tab2Page2.Margin = new System.Windows.Forms.Padding(0);
            this.tab2Page2.Name = "tab2Page2";
            this.tab2Page2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab2Page2.Size = new System.Drawing.Size(672, 218);
            this.tab2Page2.TabIndex = 1;
            this.tab2Page2.Text = "Alignment";
            this.tab2Page2.UseVisualStyleBackColor = true;
            // 
            // tab2SkyPage
            // 
            this.tab2SkyPage.Location = new System.Drawing.Point(4, 22);
            this.tab2SkyPage.Margin = new System.Windows.Forms.Padding(0);
            this.tab2SkyPage.Name = "tab2SkyPage";
            this.tab2SkyPage.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab2SkyPage.Size = new System.Drawing.Size(672, 218);
            this.tab2SkyPage.TabIndex = 2;
            this.tab2SkyPage.Text = "Sky";
            // 
            // tab2Page3
            // 
            this.tab2Page3.Location = new System.Drawing.Point(4, 22);
            this.tab2Page3.Name = "tab2Page3";
            this.tab2Page3.Size = new System.Drawing.Size(672, 218);
            this.tab2Page3.TabIndex = 2;
            this.tab2Page3.Text = "Graphical";
            this.tab2Page3.UseVisualStyleBackColor = true;
            // 
            // splitContainerR
            // 
            this.splitContainerR.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerR.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitContainerR.Location = new System.Drawing.Point(500, 35);
            this.splitContainerR.Name = "splitContainerR";
            this.splitContainerR.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerR.Panel1
            // 
            this.splitContainerR.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerR.Panel1.Controls.Add(this.outLabel1);
            this.splitContainerR.Panel1.Controls.Add(this.tabCtrl1);
            this.splitContainerR.Panel1.Padding = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.splitContainerR.Panel1MinSize = 40;
            // 
            // splitContainerR.Panel2
            // 
            this.splitContainerR.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerR.Panel2.Controls.Add(this.outLabel2);
            this.splitContainerR.Panel2.Controls.Add(this.tabCtrl2);
            this.splitContainerR.Panel2.Padding = new System.Windows.Forms.Padding(0, 3, 0, 1);
            this.splitContainerR.Panel2MinSize = 40;
            this.splitContainerR.Size = new System.Drawing.Size(680, 500);
            this.splitContainerR.SplitterDistance = 250;
            this.splitContainerR.SplitterIncrement = 10;
            this.splitContainerR.SplitterWidth = 2;
            this.splitContainerR.TabIndex = 7;
            this.splitContainerR.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.onSplitterMoved);
            // 
            // outLabel1
            // 
            this.outLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outLabel1.Location = new System.Drawing.Point(0, 1);
            this.outLabel1.Name = "outLabel1";
            this.outLabel1.Size = new System.Drawing.Size(680, 246);
            this.outLabel1.TabIndex = 8;
            this.outLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.outLabel1.Visible = false;
            // 
            // outLabel2
            // 
            this.outLabel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outLabel2.Location = new System.Drawing.Point(0, 3);
            this.outLabel2.Name = "outLabel2";
            this.outLabel2.Size = new System.Drawing.Size(680, 244);
            this.outLabel2.TabIndex = 9;
            this.outLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.outLabel2.Visible = false;
            // 
            // cwSetupLabel
            // 
            this.cwSetupLabel.AutoSize = true;
            this.cwSetupLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cwSetupLabel.Location = new System.Drawing.Point(41, 25);
            this.cwSetupLabel.Name = "cwSetupLabel";
            this.cwSetupLabel.Size = new System.Drawing.Size(143, 16);
            this.cwSetupLabel.TabIndex = 5;
            this.cwSetupLabel.Text = "Configuration: 20.1.22.4";
            this.cwSetupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dmduProgInfo
            // 
            this.dmduProgInfo.AutoSize = true;
            this.dmduProgInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dmduProgInfo.Location = new System.Drawing.Point(15, 438);
            this.dmduProgInfo.Name = "dmduProgInfo";
            this.dmduProgInfo.Size = new System.Drawing.Size(100, 16);
            this.dmduProgInfo.TabIndex = 5;
            this.dmduProgInfo.Text = "FW:";
            this.dmduProgInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dmduListView
            // 
            this.dmduListView.GridLines = true;
            this.dmduListView.HideSelection = false;
            this.dmduListView.Location = new System.Drawing.Point(5, 190);
            this.dmduListView.Name = "dmduListView";
            this.dmduListView.Scrollable = false;
            this.dmduListView.Size = new System.Drawing.Size(320, 62);
            this.dmduListView.TabIndex = 8;
            this.dmduListView.Columns.Add("LNB", 41, HorizontalAlignment.Center);
            this.dmduListView.Columns.Add("Update Action", -2, HorizontalAlignment.Left);
            this.dmduListView.UseCompatibleStateImageBehavior = false;
            this.dmduListView.View = System.Windows.Forms.View.Details;
            this.dmduListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            // 
            // dmduListViewTitle
            // 
            this.dmduListViewTitle.AutoSize = true;
            this.dmduListViewTitle.Location = new System.Drawing.Point(8, 173);
            this.dmduListViewTitle.Name = "dmduListViewTitle";
            this.dmduListViewTitle.Size = new System.Drawing.Size(170, 13);
            this.dmduListViewTitle.TabIndex = 10;
            this.dmduListViewTitle.Text = "When programmer is connected to";
            // 
            // ConfigView
            // 
            this.Controls.Add(this.dmduListViewTitle);
            this.Controls.Add(this.dmduListView);
            this.Controls.Add(this.splitContainerR);
            this.Controls.Add(this.itemPanel);
            this.Controls.Add(this.legacyIcon0);
            this.Controls.Add(this.legacyIcon1);
            this.Controls.Add(this.outputBtn1);
            this.Controls.Add(this.dmduProgInfo);
            this.Controls.Add(this.cwSetupLabel);
            this.Controls.Add(this.outputBtn0);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.cmdPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Location = new System.Drawing.Point(2, 25);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ConfigView";
            this.Size = new System.Drawing.Size(1180, 545);
            this.ClientSizeChanged += new System.EventHandler(this.onClientSizeChanged);
            this.tabCtrl1.ResumeLayout(false);
            this.cmdPanel.ResumeLayout(false);
            this.itemPanel.ResumeLayout(false);
            this.itemPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.tabCtrl2.ResumeLayout(false);
            this.splitContainerR.Panel1.ResumeLayout(false);
            this.splitContainerR.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerR)).EndInit();
            this.splitContainerR.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        void onSplitterMoved(object sender, SplitterEventArgs e)
        {
            ControlPos loCtrl = getLoCtrl();
            ControlPos hiCtrl = getHiCtrl();

            // Both ends are recomputed together, because moving the splitter shifts Panel2 and
            // resizes Panel1.
            m_wires.SetEndPoints(hiCtrl, loCtrl, false);
        }

        // Client size has changed (layout perhaps), update wires
        void onClientSizeChanged(object sender, EventArgs e)
        {
            // Anchoring resizes the split container with the panel, so both end positions change.
            ControlPos loCtrl = getLoCtrl();
            ControlPos hiCtrl = getHiCtrl();

            m_wires.SetEndPoints(hiCtrl, loCtrl, false);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                // Runs in finally so the base panel and its child controls are disposed even if
                // components.Dispose throws.
                base.Dispose(disposing);
            }
        }

        #endregion

        private System.ComponentModel.IContainer components;
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    public partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private MenuStrip menuStrip1;
        private StatusStrip statusStrip1;
        private ToolStripProgressBar toolStripProgressBar1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private HelpProvider helpProvider1;

        // start view (background)
        private Panel panel8;
        private TableLayoutPanel tableLayoutPanel3;
        private PictureBox pictureBox3;

        // device status view
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox checkBox16;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn uBDataGridViewTextBoxColumn;
        private DataGridViewImageColumn availableDataGridViewImageColumn;
        private DataGridViewImageColumn usedDataGridViewImageColumn;
        private DataGridViewImageColumn protectedDataGridViewImageColumn;
        private DataGridViewTextBoxColumn frequencyDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn switchesDataGridViewTextBoxColumn;

        // user band command view
        private Panel panel3;
        private CheckedListBox checkedListBox3;
        private CheckedListBox checkedListBox2;
        private Button button2;
        private Button button3;
        private Button button23;
        private DataGridView dataGridView2;
        private DataGridViewCheckBoxColumn selectedDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn uBDataGridViewTextBoxColumn1;
        private DataGridViewImageColumn availableDataGridViewImageColumn1;
        private DataGridViewImageColumn usedDataGridViewImageColumn1;
        private DataGridViewImageColumn protectedDataGridViewImageColumn1;
        private DataGridViewTextBoxColumn frequencyDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn transponderDataGridViewTextBoxColumn;
        private DataGridViewComboBoxColumn polarizationDataGridViewComboBoxColumn;
        private DataGridViewComboBoxColumn positionDataGridViewComboBoxColumn;
        private DataGridViewComboBoxColumn pinDataGridViewComboBoxColumn;
        private DataGridViewButtonColumn switchOnDataGridViewButtonColumn;
        private DataGridViewButtonColumn switchOffDataGridViewButtonColumn;

        // reference transponder view (over the configuration view)
        private Panel panel18;
        private ComboBox comboBox1;
        private ComboBox comboBox2;
        private Button button24;
        private ComboBox comboBox3;
        private GroupBox groupBox15;
        private RadioButton radioButton23;
        private RadioButton radioButton24;
        private RadioButton radioButton21;
        private RadioButton radioButton22;
        private NumericUpDown numericUpDown24;
        private NumericUpDown numericUpDown25;
        private NumericUpDown numericUpDown26;
        private Button button25;
        private Panel panel19;
        private Panel panel21;

        // transponder database editor (over the reference transponder view)
        private Panel panel22;
        private ToolStrip toolStrip1;
        private ToolStripComboBox toolStripComboBox1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private Panel panel23;
        private TextBox textBox1;
        private Button button26;
        private Button button27;
        private Button button29;
        private DataGridView dataGridView5;
        private DataGridViewTextBoxColumn frequencyDataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn countryDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn providerDataGridViewTextBoxColumn;
        private DataGridViewComboBoxColumn polarizationDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn rollOffDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn symbolRateDataGridViewTextBoxColumn;
        private Button button31;
        private Button button32;
        private Button button30;
        private Button button28;

        // self test view
        private Panel panel10;
        private RadioButton radioButton5;
        private RadioButton radioButton6;
        private RadioButton radioButton7;
        private Panel panel12;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private NumericUpDown numericUpDown14;
        private NumericUpDown numericUpDown13;
        private CheckBox checkBox14;
        private CheckBox checkBox13;
        private Button button17;
        private Button button16;
        private Panel panel13;
        private Panel panel15;
        private Button button13;
        private Label label39;
        private Label label40;
        private Label label45;
        private Label label44;
        private Panel panel14;
        private NumericUpDown numericUpDown18;
        private NumericUpDown numericUpDown17;
        private NumericUpDown numericUpDown16;
        private NumericUpDown FFT;
        private CheckBox checkBox15;
        private GroupBox groupBox6;
        private RadioButton radioButton10;
        private RadioButton radioButton11;
        private RadioButton radioButton12;
        private RadioButton radioButton13;
        private Panel panelPolarization;
        private RadioButton radioButton3;
        private RadioButton radioButton4;
        private Panel panelBand;
        private RadioButton radioButton8;
        private RadioButton radioButton9;
        private Button button18;
        private Panel panel11;
        private CheckBox checkBox7;
        private CheckBox checkBox8;
        private NumericUpDown numericUpDown3;
        private NumericUpDown numericUpDown4;
        private NumericUpDown numericUpDown5;
        private NumericUpDown numericUpDown6;
        private NumericUpDown numericUpDown7;
        private CheckBox checkBox6;
        private CheckBox checkBox9;
        private NumericUpDown numericUpDown12;
        private NumericUpDown numericUpDown11;
        private NumericUpDown numericUpDown10;
        private NumericUpDown numericUpDown9;
        private NumericUpDown numericUpDown8;
        private Panel panel16;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destructor();
                // Once the window is gone the worker's Exit has nothing left to close (an Invoke on
                // the disposed window would throw on the worker thread).
                m_worker.Exit -= new CWorker.ExitEventHandler(onWorkerExit);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Views added after the menu and status bars (the tabs built in Constructor, the logger)
        /// are docked between them: the bars stay last in the z-order, so they are docked first.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            statusStrip1.SendToBack();
            menuStrip1.SendToBack();
        }

        // Places c in parent at (x, y) with the given size and text.
        private static T put<T>(Control parent, T c, int x, int y, int w, int h, string text) where T : Control
        {
            c.Location = new Point(x, y);
            c.Size = new Size(w, h);
            if (text != null) c.Text = text;
            parent.Controls.Add(c);
            return c;
        }

        private static NumericUpDown range(NumericUpDown c, int min, int max, int value)
        {
            c.Minimum = min;
            c.Maximum = max;
            c.Value = value;
            return c;
        }

        private static Panel view(Panel p)
        {
            p.Dock = DockStyle.Fill;
            p.Location = new Point(0, 24);
            p.Size = new Size(1184, 715);
            p.Visible = false;
            return p;
        }

        private static T column<T>(T c, string property, string header, int width) where T : DataGridViewColumn
        {
            c.DataPropertyName = property;
            c.HeaderText = header;
            c.Width = width;
            return c;
        }

        private static DataGridView grid(DataGridView g, params DataGridViewColumn[] columns)
        {
            ((System.ComponentModel.ISupportInitialize)g).BeginInit();
            g.AutoGenerateColumns = false;
            g.AllowUserToAddRows = false;
            g.AllowUserToDeleteRows = false;
            g.RowHeadersVisible = false;
            g.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            g.Columns.AddRange(columns);
            ((System.ComponentModel.ISupportInitialize)g).EndInit();
            return g;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            this.menuStrip1 = new MenuStrip();
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Dock = DockStyle.Top;

            this.toolStripProgressBar1 = new ToolStripProgressBar();
            this.toolStripProgressBar1.Visible = false;
            this.toolStripStatusLabel1 = new ToolStripStatusLabel("Ready");
            this.statusStrip1 = new StatusStrip();
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripProgressBar1, this.toolStripStatusLabel1 });

            this.helpProvider1 = new HelpProvider();
            this.helpProvider1.HelpNamespace = "help.chm";

            // ---- start view: quick menu (row 0, filled by CreateQuickMenu) over the start image
            this.panel8 = new Panel();
            this.panel8.Name = "panel8";
            this.panel8.Dock = DockStyle.Fill;
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 120F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pictureBox3 = new PictureBox();
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Dock = DockStyle.Fill;
            this.pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
            this.tableLayoutPanel3.Controls.Add(this.pictureBox3, 0, 1);
            this.tableLayoutPanel3.SetColumnSpan(this.pictureBox3, 2);
            this.panel8.Controls.Add(this.tableLayoutPanel3);

            // ---- device status view: labels on the left, AGC box and user band grid on the right
            this.panel1 = view(new Panel());
            this.panel1.Name = "panel1";
            this.uBDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "UB", "UB", 60);
            this.availableDataGridViewImageColumn = column(new DataGridViewImageColumn(), "Available", "Available", 70);
            this.usedDataGridViewImageColumn = column(new DataGridViewImageColumn(), "Used", "Used", 70);
            this.protectedDataGridViewImageColumn = column(new DataGridViewImageColumn(), "Protected", "Protected", 70);
            this.frequencyDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "Frequency", "Frequency (MHz)", 110);
            this.switchesDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "Switches", "Switches", 80);
            this.dataGridView1 = put(this.panel1, grid(new DataGridView(), this.uBDataGridViewTextBoxColumn,
                this.availableDataGridViewImageColumn, this.usedDataGridViewImageColumn, this.protectedDataGridViewImageColumn,
                this.frequencyDataGridViewTextBoxColumn, this.switchesDataGridViewTextBoxColumn), 300, 40, 872, 663, null);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.checkBox16 = put(this.panel1, new CheckBox(), 300, 10, 300, 24, null);
            this.checkBox16.Name = "checkBox16";
            this.tableLayoutPanel1 = put(this.panel1, new TableLayoutPanel(), 12, 10, 280, 300, null);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 28F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // nine rows: caption and value of the four labels, plus the extra firmware line (row 4)
            this.tableLayoutPanel1.RowCount = 9;
            for (int i = 0; i < 9; i++)
            {
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            this.tableLayoutPanel1.AutoSize = true;

            // ---- user band command view: standard, oscillator and buttons over the grid
            this.panel3 = view(new Panel());
            this.panel3.Name = "panel3";
            this.checkedListBox3 = put(this.panel3, new CheckedListBox(), 12, 10, 200, 50, null);
            this.checkedListBox3.Name = "checkedListBox3";
            this.checkedListBox2 = put(this.panel3, new CheckedListBox(), 224, 10, 200, 50, null);
            this.checkedListBox2.Name = "checkedListBox2";
            this.button2 = put(this.panel3, new Button(), 440, 10, 160, 23, null);
            this.button2.Name = "button2";
            this.button3 = put(this.panel3, new Button(), 440, 37, 160, 23, null);
            this.button3.Name = "button3";
            this.button23 = put(this.panel3, new Button(), 612, 10, 100, 23, null);
            this.button23.Name = "button23";
            this.selectedDataGridViewCheckBoxColumn = column(new DataGridViewCheckBoxColumn(), "Selected", "", 30);
            this.uBDataGridViewTextBoxColumn1 = column(new DataGridViewTextBoxColumn(), "UB", "UB", 60);
            this.uBDataGridViewTextBoxColumn1.ReadOnly = true;
            this.availableDataGridViewImageColumn1 = column(new DataGridViewImageColumn(), "Available", "Available", 70);
            this.usedDataGridViewImageColumn1 = column(new DataGridViewImageColumn(), "Used", "Used", 70);
            this.protectedDataGridViewImageColumn1 = column(new DataGridViewImageColumn(), "Protected", "Protected", 70);
            this.frequencyDataGridViewTextBoxColumn1 = column(new DataGridViewTextBoxColumn(), "Frequency", "Frequency (MHz)", 110);
            this.transponderDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "Transponder", "Transponder (MHz)", 120);
            this.polarizationDataGridViewComboBoxColumn = column(new DataGridViewComboBoxColumn(), "Polarization", "Polarization", 100);
            this.positionDataGridViewComboBoxColumn = column(new DataGridViewComboBoxColumn(), "Position", "Position", 80);
            this.pinDataGridViewComboBoxColumn = column(new DataGridViewComboBoxColumn(), "Pin", "PIN", 80);
            this.switchOnDataGridViewButtonColumn = column(new DataGridViewButtonColumn(), "", "", 80);
            this.switchOnDataGridViewButtonColumn.Text = "Switch on";
            this.switchOnDataGridViewButtonColumn.UseColumnTextForButtonValue = true;
            this.switchOffDataGridViewButtonColumn = column(new DataGridViewButtonColumn(), "", "", 80);
            this.switchOffDataGridViewButtonColumn.Text = "Switch off";
            this.switchOffDataGridViewButtonColumn.UseColumnTextForButtonValue = true;
            this.dataGridView2 = put(this.panel3, grid(new DataGridView(), this.selectedDataGridViewCheckBoxColumn,
                this.uBDataGridViewTextBoxColumn1, this.availableDataGridViewImageColumn1, this.usedDataGridViewImageColumn1,
                this.protectedDataGridViewImageColumn1, this.frequencyDataGridViewTextBoxColumn1, this.transponderDataGridViewTextBoxColumn,
                this.polarizationDataGridViewComboBoxColumn, this.positionDataGridViewComboBoxColumn, this.pinDataGridViewComboBoxColumn,
                this.switchOnDataGridViewButtonColumn, this.switchOffDataGridViewButtonColumn), 12, 70, 1160, 633, null);
            this.dataGridView2.Name = "dataGridView2";

            // ---- reference transponder view: selection row over the transponder and user band plots
            this.panel18 = view(new Panel());
            this.panel18.Name = "panel18";
            this.comboBox1 = put(this.panel18, new ComboBox(), 12, 10, 150, 21, null);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox2 = put(this.panel18, new ComboBox(), 170, 10, 250, 21, null);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.button24 = put(this.panel18, new Button(), 428, 9, 110, 23, null);
            this.button24.Name = "button24";
            this.comboBox3 = put(this.panel18, new ComboBox(), 546, 10, 150, 21, null);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
            this.button25 = put(this.panel18, new Button(), 1072, 9, 100, 23, null);
            this.button25.Name = "button25";
            this.button25.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.groupBox15 = put(this.panel18, new GroupBox(), 12, 38, 160, 44, "Satellite");
            this.groupBox15.Name = "groupBox15";
            this.radioButton23 = put(this.groupBox15, new RadioButton(), 8, 16, 70, 20, null);
            this.radioButton23.Name = "radioButton23";
            this.radioButton24 = put(this.groupBox15, new RadioButton(), 80, 16, 70, 20, null);
            this.radioButton24.Name = "radioButton24";
            this.radioButton21 = put(this.panel18, new RadioButton(), 184, 54, 80, 20, null);
            this.radioButton21.Name = "radioButton21";
            this.radioButton22 = put(this.panel18, new RadioButton(), 268, 54, 90, 20, null);
            this.radioButton22.Name = "radioButton22";
            put(this.panel18, new Label(), 370, 56, 80, 16, "Transponder:");
            this.numericUpDown24 = put(this.panel18, new NumericUpDown(), 452, 54, 80, 20, null);
            this.numericUpDown24.Name = "numericUpDown24";
            put(this.panel18, new Label(), 544, 56, 70, 16, "Frequency:");
            this.numericUpDown25 = put(this.panel18, new NumericUpDown(), 616, 54, 80, 20, null);
            this.numericUpDown25.Name = "numericUpDown25";
            put(this.panel18, new Label(), 708, 56, 70, 16, "Bandwidth:");
            this.numericUpDown26 = put(this.panel18, new NumericUpDown(), 780, 54, 80, 20, null);
            this.numericUpDown26.Name = "numericUpDown26";
            this.panel19 = put(this.panel18, new Panel(), 12, 90, 1160, 300, null);
            this.panel19.Name = "panel19";
            this.panel19.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel21 = put(this.panel18, new Panel(), 12, 398, 1160, 305, null);
            this.panel21.Name = "panel21";
            this.panel21.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // ---- transponder database editor: list toolbar, name row, grid, bottom buttons
            this.panel22 = view(new Panel());
            this.panel22.Name = "panel22";
            this.toolStripComboBox1 = new ToolStripComboBox();
            this.toolStripComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Size = new Size(300, 23);
            this.toolStripButton1 = new ToolStripButton();
            this.toolStripButton2 = new ToolStripButton();
            this.toolStripButton3 = new ToolStripButton();
            this.toolStripButton4 = new ToolStripButton();
            this.toolStrip1 = new ToolStrip();
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripComboBox1, this.toolStripButton1,
                this.toolStripButton2, this.toolStripButton3, this.toolStripButton4 });
            this.panel22.Controls.Add(this.toolStrip1);
            this.panel23 = put(this.panel22, new Panel(), 12, 30, 1160, 32, null);
            this.panel23.Name = "panel23";
            this.panel23.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            put(this.panel23, new Label(), 0, 8, 50, 16, "Name:");
            this.textBox1 = put(this.panel23, new TextBox(), 52, 5, 300, 20, null);
            this.textBox1.Name = "textBox1";
            this.button26 = put(this.panel23, new Button(), 360, 4, 30, 23, null);
            this.button26.Name = "button26";
            this.button27 = put(this.panel23, new Button(), 394, 4, 30, 23, null);
            this.button27.Name = "button27";
            this.button29 = put(this.panel23, new Button(), 440, 4, 180, 23, null);
            this.button29.Name = "button29";
            this.frequencyDataGridViewTextBoxColumn3 = column(new DataGridViewTextBoxColumn(), "Frequency", "Frequency (MHz)", 110);
            this.countryDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "Country", "Country", 150);
            this.providerDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "Provider", "Provider", 250);
            this.polarizationDataGridViewTextBoxColumn = column(new DataGridViewComboBoxColumn(), "Polarization", "Polarization", 100);
            this.rollOffDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "RollOff", "Roll-off", 80);
            this.symbolRateDataGridViewTextBoxColumn = column(new DataGridViewTextBoxColumn(), "SymbolRate", "Symbol rate", 100);
            this.dataGridView5 = put(this.panel22, grid(new DataGridView(), this.frequencyDataGridViewTextBoxColumn3,
                this.countryDataGridViewTextBoxColumn, this.providerDataGridViewTextBoxColumn, this.polarizationDataGridViewTextBoxColumn,
                this.rollOffDataGridViewTextBoxColumn, this.symbolRateDataGridViewTextBoxColumn), 12, 68, 1160, 600, null);
            this.dataGridView5.Name = "dataGridView5";
            AnchorStyles bottomLeft = AnchorStyles.Bottom | AnchorStyles.Left;
            AnchorStyles bottomRight = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button31 = put(this.panel22, new Button(), 12, 678, 150, 27, null);
            this.button31.Name = "button31";
            this.button31.Anchor = bottomLeft;
            this.button32 = put(this.panel22, new Button(), 170, 678, 150, 27, null);
            this.button32.Name = "button32";
            this.button32.Anchor = bottomLeft;
            this.button30 = put(this.panel22, new Button(), 864, 678, 150, 27, null);
            this.button30.Name = "button30";
            this.button30.Anchor = bottomRight;
            this.button28 = put(this.panel22, new Button(), 1022, 678, 150, 27, null);
            this.button28.Name = "button28";
            this.button28.Anchor = bottomRight;

            // ---- self test view: mode row, run/status panels and display scales on the left, plot on the right
            this.panel10 = view(new Panel());
            this.panel10.Name = "panel10";
            this.radioButton5 = put(this.panel10, new RadioButton(), 12, 10, 100, 20, "Burn-in");
            this.radioButton5.Name = "radioButton5";
            this.radioButton6 = put(this.panel10, new RadioButton(), 112, 10, 110, 20, "Long term log");
            this.radioButton6.Name = "radioButton6";
            this.radioButton7 = put(this.panel10, new RadioButton(), 222, 10, 90, 20, "Spectrum");
            this.radioButton7.Name = "radioButton7";

            this.panel12 = put(this.panel10, new Panel(), 12, 40, 300, 180, null);
            this.panel12.Name = "panel12";
            this.radioButton1 = put(this.panel12, new RadioButton(), 0, 0, 140, 20, "All patterns");
            this.radioButton1.Name = "radioButton1";
            this.radioButton2 = put(this.panel12, new RadioButton(), 150, 0, 140, 20, "Sequential patterns");
            this.radioButton2.Name = "radioButton2";
            put(this.panel12, new Label(), 0, 32, 140, 16, "Duration (hours):");
            this.numericUpDown14 = put(this.panel12, range(new NumericUpDown(), 0, 10000, 1), 150, 30, 80, 20, null);
            this.numericUpDown14.Name = "numericUpDown14";
            put(this.panel12, new Label(), 0, 60, 140, 16, "Maximum errors:");
            this.numericUpDown13 = put(this.panel12, range(new NumericUpDown(), 0, 100000, 0), 150, 58, 80, 20, null);
            this.numericUpDown13.Name = "numericUpDown13";
            this.checkBox14 = put(this.panel12, new CheckBox(), 0, 86, 290, 20, "Delay");
            this.checkBox14.Name = "checkBox14";
            this.checkBox13 = put(this.panel12, new CheckBox(), 0, 110, 290, 20, "Halt on error");
            this.checkBox13.Name = "checkBox13";
            this.button17 = put(this.panel12, new Button(), 0, 140, 100, 25, "Start");
            this.button17.Name = "button17";
            this.button16 = put(this.panel12, new Button(), 110, 140, 100, 25, "Stop");
            this.button16.Name = "button16";

            this.panel13 = put(this.panel10, new Panel(), 12, 230, 300, 180, null);
            this.panel13.Name = "panel13";

            this.panel15 = put(this.panel10, new Panel(), 12, 40, 300, 140, null);
            this.panel15.Name = "panel15";
            this.button13 = put(this.panel15, new Button(), 0, 0, 100, 25, "Update");
            this.button13.Name = "button13";
            string[] ltl = { "Operating hours:", "Reboots:", "Minimum temperature:", "Maximum temperature:" };
            for (int i = 0; i < ltl.Length; i++)
            {
                put(this.panel15, new Label(), 0, 36 + 24 * i, 150, 16, ltl[i]);
            }
            this.label39 = put(this.panel15, new Label(), 160, 36, 120, 16, "");
            this.label39.Name = "label39";
            this.label40 = put(this.panel15, new Label(), 160, 60, 120, 16, "");
            this.label40.Name = "label40";
            this.label45 = put(this.panel15, new Label(), 160, 84, 120, 16, "");
            this.label45.Name = "label45";
            this.label44 = put(this.panel15, new Label(), 160, 108, 120, 16, "");
            this.label44.Name = "label44";

            this.panel14 = put(this.panel10, new Panel(), 12, 40, 300, 370, null);
            this.panel14.Name = "panel14";
            put(this.panel14, new Label(), 0, 2, 140, 16, "Start frequency (MHz):");
            this.numericUpDown18 = put(this.panel14, range(new NumericUpDown(), 0, 3000, 950), 150, 0, 80, 20, null);
            this.numericUpDown18.Name = "numericUpDown18";
            put(this.panel14, new Label(), 0, 30, 140, 16, "Stop frequency (MHz):");
            this.numericUpDown17 = put(this.panel14, range(new NumericUpDown(), 0, 3000, 2150), 150, 28, 80, 20, null);
            this.numericUpDown17.Name = "numericUpDown17";
            put(this.panel14, new Label(), 0, 58, 140, 16, "Samples:");
            this.numericUpDown16 = put(this.panel14, range(new NumericUpDown(), 0, 65535, 512), 150, 56, 80, 20, null);
            this.numericUpDown16.Name = "numericUpDown16";
            put(this.panel14, new Label(), 0, 86, 140, 16, "FFT:");
            this.FFT = put(this.panel14, range(new NumericUpDown(), 0, 65535, 256), 150, 84, 80, 20, null);
            this.FFT.Name = "FFT";
            this.checkBox15 = put(this.panel14, new CheckBox(), 0, 112, 200, 20, "Wideband");
            this.checkBox15.Name = "checkBox15";
            this.groupBox6 = put(this.panel14, new GroupBox(), 0, 138, 290, 120, "Band");
            this.groupBox6.Name = "groupBox6";
            this.radioButton10 = put(this.groupBox6, new RadioButton(), 8, 18, 65, 20, "Sat A");
            this.radioButton10.Name = "radioButton10";
            this.radioButton11 = put(this.groupBox6, new RadioButton(), 78, 18, 65, 20, "Sat B");
            this.radioButton11.Name = "radioButton11";
            this.radioButton12 = put(this.groupBox6, new RadioButton(), 148, 18, 65, 20, "Sat C");
            this.radioButton12.Name = "radioButton12";
            this.radioButton13 = put(this.groupBox6, new RadioButton(), 218, 18, 65, 20, "Sat D");
            this.radioButton13.Name = "radioButton13";
            this.panelPolarization = put(this.groupBox6, new Panel(), 8, 46, 270, 26, null);
            this.panelPolarization.Name = "panelPolarization";
            this.radioButton3 = put(this.panelPolarization, new RadioButton(), 0, 2, 100, 20, "Vertical");
            this.radioButton3.Name = "radioButton3";
            this.radioButton4 = put(this.panelPolarization, new RadioButton(), 110, 2, 100, 20, "Horizontal");
            this.radioButton4.Name = "radioButton4";
            this.panelBand = put(this.groupBox6, new Panel(), 8, 80, 270, 26, null);
            this.panelBand.Name = "panelBand";
            this.radioButton8 = put(this.panelBand, new RadioButton(), 0, 2, 100, 20, "Low band");
            this.radioButton8.Name = "radioButton8";
            this.radioButton9 = put(this.panelBand, new RadioButton(), 110, 2, 100, 20, "High band");
            this.radioButton9.Name = "radioButton9";
            this.button18 = put(this.panel14, new Button(), 0, 268, 100, 25, "Start");
            this.button18.Name = "button18";

            this.panel11 = put(this.panel10, new Panel(), 12, 420, 300, 215, null);
            this.panel11.Name = "panel11";
            put(this.panel11, new Label(), 110, 8, 80, 16, "X scale");
            put(this.panel11, new Label(), 200, 8, 80, 16, "Y scale");
            string[] scale = { "Axis", "Autoscale", "Origin", "Graduation", "Step", "Minimum", "Maximum" };
            for (int i = 0; i < scale.Length; i++)
            {
                put(this.panel11, new Label(), 0, 32 + 26 * i, 100, 16, scale[i]);
            }
            this.checkBox7 = put(this.panel11, new CheckBox(), 110, 30, 20, 20, "");
            this.checkBox7.Name = "checkBox7";
            this.checkBox6 = put(this.panel11, new CheckBox(), 200, 30, 20, 20, "");
            this.checkBox6.Name = "checkBox6";
            this.checkBox8 = put(this.panel11, new CheckBox(), 110, 56, 20, 20, "");
            this.checkBox8.Name = "checkBox8";
            this.checkBox9 = put(this.panel11, new CheckBox(), 200, 56, 20, 20, "");
            this.checkBox9.Name = "checkBox9";
            NumericUpDown[] x = { this.numericUpDown3 = new NumericUpDown(), this.numericUpDown4 = new NumericUpDown(),
                this.numericUpDown5 = new NumericUpDown(), this.numericUpDown6 = new NumericUpDown(), this.numericUpDown7 = new NumericUpDown() };
            NumericUpDown[] y = { this.numericUpDown12 = new NumericUpDown(), this.numericUpDown11 = new NumericUpDown(),
                this.numericUpDown10 = new NumericUpDown(), this.numericUpDown9 = new NumericUpDown(), this.numericUpDown8 = new NumericUpDown() };
            for (int i = 0; i < x.Length; i++)
            {
                put(this.panel11, x[i], 110, 82 + 26 * i, 80, 20, null).Name = "numericUpDown" + (3 + i);
                put(this.panel11, y[i], 200, 82 + 26 * i, 80, 20, null).Name = "numericUpDown" + (12 - i);
            }

            this.panel16 = put(this.panel10, new Panel(), 324, 40, 848, 663, null);
            this.panel16.Name = "panel16";
            this.panel16.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // ---- Form1: the views fill the client area between the menu and the status bar
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1184, 761);
            this.Controls.Add(this.panel22);
            this.Controls.Add(this.panel18);
            this.Controls.Add(this.panel10);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.onLoad);
            this.FormClosing += new FormClosingEventHandler(this.onFormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

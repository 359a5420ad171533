/*
 * Builds a fixed-layout WinForms control whose parts get only position, size and some captions,
 * with no handlers or value texts. Caption and value rows come from loops over parallel arrays, so
 * each index picks both a control's caption and its row. Both group boxes sit on one panel that
 * fills the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO.GUI
{
    /// <summary>
    /// Designer part of the programmer screen: status (voltages, LNB voltage, 22 kHz, loop, button
    /// function, auto standby) on the left, the five DiSEqC timings on the right. CTabProgrammer
    /// sets the texts and handlers.
    /// </summary>
    public class ProgrammerView : UserControl
    {
        protected System.Windows.Forms.Panel panel17;
        protected System.Windows.Forms.GroupBox statusGroupBox;
        /// <summary>
        /// label57 through batVoltageLabel form the value column of the status rows; row i sits at
        /// y = 25 + i*25, so the battery value lands at y = 100.
        /// </summary>
        protected System.Windows.Forms.Label label57;
        protected System.Windows.Forms.Label label58;
        protected System.Windows.Forms.Label label59;
        protected System.Windows.Forms.Label batVoltageLabel;
        protected System.Windows.Forms.GroupBox voltageGroupBox;
        protected System.Windows.Forms.RadioButton radioButton14;
        protected System.Windows.Forms.RadioButton radioButton15;
        protected System.Windows.Forms.RadioButton radioButton16;
        protected System.Windows.Forms.GroupBox toneGroupBox;
        protected System.Windows.Forms.RadioButton radioButton17;
        protected System.Windows.Forms.RadioButton radioButton18;
        protected System.Windows.Forms.GroupBox loopGroupBox;
        protected System.Windows.Forms.RadioButton radioButton19;
        protected System.Windows.Forms.RadioButton radioButton20;
        protected System.Windows.Forms.GroupBox btnFunctionGroupBox;
        protected System.Windows.Forms.RadioButton scanSwitchBtn;
        protected System.Windows.Forms.RadioButton onTheGoBtn;
        protected System.Windows.Forms.GroupBox autoStandbyGroupBox;
        protected System.Windows.Forms.NumericUpDown autoStandbyNumericUpDown;
        protected System.Windows.Forms.Button statusReadBtn;
        protected System.Windows.Forms.Button statusApplyBtn;
        protected System.Windows.Forms.GroupBox timingGroupBox;
        /// <summary>
        /// The timing spinners are laid out in array order 19, 15, 22, 21, 20, not by name; row i
        /// is at y = 23 + i*28, so the last sits at y = 135, above the button row at y = 170.
        /// </summary>
        protected System.Windows.Forms.NumericUpDown numericUpDown19;
        protected System.Windows.Forms.NumericUpDown numericUpDown15;
        protected System.Windows.Forms.NumericUpDown numericUpDown22;
        protected System.Windows.Forms.NumericUpDown numericUpDown21;
        protected System.Windows.Forms.NumericUpDown numericUpDown20;
        protected System.Windows.Forms.Button button14;
        protected System.Windows.Forms.Button button15;
        protected System.Windows.Forms.Button button19;

        public ProgrammerView()
        {
            // Every field stays null until this call returns.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.panel17 = new System.Windows.Forms.Panel();
            this.statusGroupBox = new System.Windows.Forms.GroupBox();
            this.label57 = new System.Windows.Forms.Label();
            this.label58 = new System.Windows.Forms.Label();
            this.label59 = new System.Windows.Forms.Label();
            this.batVoltageLabel = new System.Windows.Forms.Label();
            this.voltageGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButton14 = new System.Windows.Forms.RadioButton();
            this.radioButton15 = new System.Windows.Forms.RadioButton();
            this.radioButton16 = new System.Windows.Forms.RadioButton();
            this.toneGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButton17 = new System.Windows.Forms.RadioButton();
            this.radioButton18 = new System.Windows.Forms.RadioButton();
            this.loopGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButton19 = new System.Windows.Forms.RadioButton();
            this.radioButton20 = new System.Windows.Forms.RadioButton();
            this.btnFunctionGroupBox = new System.Windows.Forms.GroupBox();
            this.scanSwitchBtn = new System.Windows.Forms.RadioButton();
            this.onTheGoBtn = new System.Windows.Forms.RadioButton();
            this.autoStandbyGroupBox = new System.Windows.Forms.GroupBox();
            this.autoStandbyNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.statusReadBtn = new System.Windows.Forms.Button();
            this.statusApplyBtn = new System.Windows.Forms.Button();
            this.timingGroupBox = new System.Windows.Forms.GroupBox();
            this.numericUpDown19 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown15 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown22 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown21 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown20 = new System.Windows.Forms.NumericUpDown();
            this.button14 = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.button19 = new System.Windows.Forms.Button();
            this.panel17.SuspendLayout();
            this.SuspendLayout();
            // 
            // status captions and values
            // 
            Label[] captions = new Label[4];
            Label[] values = { label57, label58, label59, batVoltageLabel };
            string[] texts = { "DC input:", "LNB input:", "LNB loop:", "Battery:" };
            for (int i = 0; i < captions.Length; i++)
            {
                captions[i] = new System.Windows.Forms.Label();
                captions[i].Location = new System.Drawing.Point(15, 25 + i * 25);
                captions[i].Size = new System.Drawing.Size(100, 20);
                captions[i].Text = texts[i];
                values[i].Location = new System.Drawing.Point(120, 25 + i * 25);
                values[i].Size = new System.Drawing.Size(100, 20);
                this.statusGroupBox.Controls.Add(captions[i]);
                this.statusGroupBox.Controls.Add(values[i]);
            }
            // 
            // voltageGroupBox
            // 
            this.voltageGroupBox.Location = new System.Drawing.Point(15, 130);
            this.voltageGroupBox.Size = new System.Drawing.Size(130, 95);
            this.voltageGroupBox.Text = "LNB voltage";
            this.radioButton14.Location = new System.Drawing.Point(10, 20);
            this.radioButton15.Location = new System.Drawing.Point(10, 44);
            this.radioButton16.Location = new System.Drawing.Point(10, 68);
            this.voltageGroupBox.Controls.AddRange(new Control[] { radioButton14, radioButton15, radioButton16 });
            // 
            // toneGroupBox
            // 
            this.toneGroupBox.Location = new System.Drawing.Point(155, 130);
            this.toneGroupBox.Size = new System.Drawing.Size(130, 95);
            this.toneGroupBox.Text = "22 kHz";
            this.radioButton17.Location = new System.Drawing.Point(10, 20);
            this.radioButton18.Location = new System.Drawing.Point(10, 44);
            this.toneGroupBox.Controls.AddRange(new Control[] { radioButton17, radioButton18 });
            // 
            // loopGroupBox
            // 
            this.loopGroupBox.Location = new System.Drawing.Point(295, 130);
            this.loopGroupBox.Size = new System.Drawing.Size(130, 95);
            this.loopGroupBox.Text = "LNB loop";
            this.radioButton19.Location = new System.Drawing.Point(10, 20);
            this.radioButton20.Location = new System.Drawing.Point(10, 44);
            this.loopGroupBox.Controls.AddRange(new Control[] { radioButton19, radioButton20 });
            // 
            // btnFunctionGroupBox
            // 
            this.btnFunctionGroupBox.Location = new System.Drawing.Point(15, 235);
            this.btnFunctionGroupBox.Size = new System.Drawing.Size(200, 75);
            this.btnFunctionGroupBox.Text = "Button function";
            this.scanSwitchBtn.Location = new System.Drawing.Point(10, 20);
            this.scanSwitchBtn.Size = new System.Drawing.Size(150, 20);
            this.scanSwitchBtn.Text = "Scan switch";
            this.onTheGoBtn.Location = new System.Drawing.Point(10, 44);
            this.onTheGoBtn.Size = new System.Drawing.Size(150, 20);
            this.onTheGoBtn.Text = "On the go";
            this.btnFunctionGroupBox.Controls.AddRange(new Control[] { scanSwitchBtn, onTheGoBtn });
            // 
            // autoStandbyGroupBox
            // 
            this.autoStandbyGroupBox.Location = new System.Drawing.Point(225, 235);
            this.autoStandbyGroupBox.Size = new System.Drawing.Size(200, 75);
            this.autoStandbyGroupBox.Text = "Automatic standby (min, -1 = off)";
            this.autoStandbyNumericUpDown.Location = new System.Drawing.Point(10, 30);
            this.autoStandbyNumericUpDown.Size = new System.Drawing.Size(80, 20);
            this.autoStandbyNumericUpDown.Minimum = -1;
            this.autoStandbyNumericUpDown.Maximum = 254;
            this.autoStandbyGroupBox.Controls.Add(this.autoStandbyNumericUpDown);
            // 
            // statusReadBtn, statusApplyBtn
            // 
            this.statusReadBtn.Location = new System.Drawing.Point(440, 25);
            this.statusReadBtn.Size = new System.Drawing.Size(100, 25);
            this.statusApplyBtn.Location = new System.Drawing.Point(440, 55);
            this.statusApplyBtn.Size = new System.Drawing.Size(100, 25);
            // 
            // statusGroupBox
            // 
            this.statusGroupBox.Location = new System.Drawing.Point(10, 10);
            this.statusGroupBox.Size = new System.Drawing.Size(555, 325);
            this.statusGroupBox.Text = "Programmer status";
            this.statusGroupBox.Controls.AddRange(new Control[] { voltageGroupBox, toneGroupBox, loopGroupBox,
                btnFunctionGroupBox, autoStandbyGroupBox, statusReadBtn, statusApplyBtn });
            // 
            // timingGroupBox: the five values in the order CTabProgrammer reads them
            // 
            NumericUpDown[] timings = { numericUpDown19, numericUpDown15, numericUpDown22, numericUpDown21, numericUpDown20 };
            string[] names = { "DiSEqC 1.x T1+T2", "DiSEqC 1.x T4", "DiSEqC 2.0 T1+T2", "DiSEqC 2.0 T4", "DiSEqC 2.0 T6" };
            Label[] timingCaptions = new Label[timings.Length];
            for (int i = 0; i < timings.Length; i++)
            {
                timingCaptions[i] = new System.Windows.Forms.Label();
                timingCaptions[i].Location = new System.Drawing.Point(15, 25 + i * 28);
                timingCaptions[i].Size = new System.Drawing.Size(130, 20);
                timingCaptions[i].Text = names[i];
                timings[i].Location = new System.Drawing.Point(150, 23 + i * 28);
                timings[i].Size = new System.Drawing.Size(80, 20);
                this.timingGroupBox.Controls.Add(timingCaptions[i]);
                this.timingGroupBox.Controls.Add(timings[i]);
            }
            this.button14.Location = new System.Drawing.Point(15, 170);
            this.button14.Size = new System.Drawing.Size(120, 25);
            this.button15.Location = new System.Drawing.Point(140, 170);
            this.button15.Size = new System.Drawing.Size(100, 25);
            this.button19.Location = new System.Drawing.Point(245, 170);
            this.button19.Size = new System.Drawing.Size(70, 25);
            this.timingGroupBox.Controls.AddRange(new Control[] { button14, button15, button19 });
            this.timingGroupBox.Location = new System.Drawing.Point(575, 10);
            this.timingGroupBox.Size = new System.Drawing.Size(330, 210);
            this.timingGroupBox.Text = "DiSEqC timings (ms)";
            // 
            // panel17
            // 
            this.panel17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel17.Controls.Add(this.statusGroupBox);
            this.panel17.Controls.Add(this.timingGroupBox);
            // 
            // ProgrammerView
            // 
            this.Controls.Add(this.panel17);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Size = new System.Drawing.Size(920, 345);
            this.panel17.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

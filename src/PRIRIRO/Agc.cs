/*
 * Dialog that edits a device's DAC attenuation and optional power threshold. After the controls
 * are built, ranges and values are loaded from the device's DataRange objects and their sum is
 * shown live. Apply writes the values back to the device and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    public class Agc : Form
    {
        private Label m_atten_label;
        private Label m_power_label;
        private NumericUpDown m_atten;
        private NumericUpDown m_power;
        private Label label3;
        private Label m_sum;
        private Button button1;
        private CheckBox m_power_enable;
        private Container components;
        private CDevice m_dev;

        public Agc(CDevice device)
        {
            m_dev = device;
            InitializeComponent();
            Constructor();
        }

        private void InitializeComponent()
        {
            this.m_atten_label = new Label();
            this.m_power_label = new Label();
            this.m_atten = new NumericUpDown();
            this.m_power = new NumericUpDown();
            this.label3 = new Label();
            this.m_sum = new Label();
            this.button1 = new Button();
            this.m_power_enable = new CheckBox();
            ((ISupportInitialize)(this.m_atten)).BeginInit();
            ((ISupportInitialize)(this.m_power)).BeginInit();
            this.SuspendLayout();
            // 
            // m_atten_label
            // 
            this.m_atten_label.AutoSize = true;
            this.m_atten_label.Location = new Point(23, 45);
            this.m_atten_label.Name = "m_atten_label";
            this.m_atten_label.Size = new Size(89, 13);
            this.m_atten_label.TabIndex = 0;
            this.m_atten_label.Text = "DAC Attenuation:";
            // 
            // m_power_label
            // 
            this.m_power_label.AutoSize = true;
            this.m_power_label.Enabled = false;
            this.m_power_label.Location = new Point(23, 19);
            this.m_power_label.Name = "m_power_label";
            this.m_power_label.Size = new Size(64, 13);
            this.m_power_label.TabIndex = 1;
            this.m_power_label.Text = "Digital Gain:";
            // 
            // m_atten
            // 
            this.m_atten.Location = new Point(123, 43);
            this.m_atten.Name = "m_atten";
            this.m_atten.ReadOnly = true;
            this.m_atten.Size = new Size(70, 20);
            this.m_atten.TabIndex = 2;
            // 
            // m_power
            // 
            this.m_power.Enabled = false;
            this.m_power.Location = new Point(123, 17);
            this.m_power.Name = "m_power";
            this.m_power.ReadOnly = true;
            this.m_power.Size = new Size(70, 20);
            this.m_power.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(120, 66);
            this.label3.Name = "label3";
            this.label3.Size = new Size(73, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "----------------------";
            // 
            // m_sum
            // 
            this.m_sum.AutoSize = true;
            this.m_sum.Location = new Point(120, 79);
            this.m_sum.Name = "m_sum";
            this.m_sum.Size = new Size(35, 13);
            this.m_sum.TabIndex = 5;
            this.m_sum.Text = "label4";
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.Location = new Point(227, 102);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 6;
            this.button1.Text = "Apply";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // m_power_enable
            // 
            this.m_power_enable.AutoSize = true;
            this.m_power_enable.Location = new Point(199, 18);
            this.m_power_enable.Name = "m_power_enable";
            this.m_power_enable.Size = new Size(104, 17);
            this.m_power_enable.TabIndex = 7;
            this.m_power_enable.Text = "Feature Enabled";
            this.m_power_enable.UseVisualStyleBackColor = true;
            // 
            // Agc
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(314, 137);
            this.Controls.Add(this.m_power_enable);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.m_sum);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_power);
            this.Controls.Add(this.m_atten);
            this.Controls.Add(this.m_power_label);
            this.Controls.Add(this.m_atten_label);
            this.MaximizeBox = false;
            this.MaximumSize = new Size(330, 175);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(330, 175);
            this.Name = "Agc";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Digital Gain Settings";
            ((ISupportInitialize)(this.m_atten)).EndInit();
            ((ISupportInitialize)(this.m_power)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void Constructor()
        {
            m_power_enable.CheckedChanged += new EventHandler(onCheckedChanged);
            button1.Click += new EventHandler(onClick);

            // Ranges and values are loaded before the ValueChanged handlers are attached; the
            // explicit call at the end computes the sum once.
            setNumericUpDown(m_atten, m_dev.DacAttenuation);
            setNumericUpDown(m_power, m_dev.PowerThreshold);

            m_atten.ValueChanged += new EventHandler(onValueChanged);
            m_power.ValueChanged += new EventHandler(onValueChanged);

            m_power_enable.Enabled = (m_dev.PowerThreshold != null);
            // Setting Checked here fires onCheckedChanged, which is already attached, so the power
            // label and field follow the stored Enabled state.
            m_power_enable.Checked = (m_dev.PowerThreshold != null && m_dev.PowerThreshold.Enabled);

            onValueChanged(null, null);
        }

        private void Destructor()
        {
        }

        private void setNumericUpDown(NumericUpDown nud, DataRange dr)
        {
            if (dr != null)
            {
                decimal min = dr.Min;
                decimal max = dr.Max;
                // Min and Max may come in either order, and the smaller becomes Minimum; for
                // example, Min 0 and Max -20 give a range of -20 to 0.
                nud.Minimum = (min < max) ? min : max;
                nud.Maximum = (min < max) ? max : min;
                nud.Value = dr.Data;
                nud.Increment = dr.Increment;
                nud.DecimalPlaces = dr.DecimalPlaces;
            }
        }

        private void onValueChanged(object sender, EventArgs e)
        {
            // Power is added only while its checkbox is ticked. For example, attenuation 5 and
            // gain 3 show "8 dBm", or "5 dBm" when unticked.
            decimal sum = m_atten.Value;
            if (m_power_enable.Checked)
                sum += m_power.Value;
            m_sum.Text = sum + " dBm";
        }

        private void onClick(object sender, EventArgs e)
        {
            // Either range may be null on a device, in which case it is skipped. The threshold
            // stores both its Enabled flag and its value.
            DataRange atten = m_dev.DacAttenuation;
            if (atten != null)
            {
                atten.Data = m_atten.Value;
            }
            DataRange power = m_dev.PowerThreshold;
            if (power != null)
            {
                power.Enabled = m_power_enable.Checked;
                power.Data = m_power.Value;
            }
            Close();
        }

        private void onCheckedChanged(object sender, EventArgs e)
        {
            m_power_label.Enabled = m_power_enable.Checked;
            m_power.Enabled = m_power_enable.Checked;
            onValueChanged(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destructor();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}

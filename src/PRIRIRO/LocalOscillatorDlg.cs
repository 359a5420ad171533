/*
 * Copies a LOFConfig into m_lc, shows its eight oscillator values in spin boxes limited to 0 to
 * 30000, and on OK writes the boxes back into the copy. The caller's object is never changed, and
 * on Cancel m_lc still holds the unedited copy. The widebandMode, satCD and advanced fields pass
 * through untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    /// <summary>
    /// Edits the local oscillators of the inputs and of the receiver (STB) side. The dialog works
    /// on a copy: m_lc holds the edited values once OK is pressed.
    /// </summary>
    public class LocalOscillatorDlg : Form
    {
        public LOFConfig m_lc;

        private NumericUpDown[] m_lof;
        private Button m_ok;
        private Button m_cancel;

        private static string[] NAMES = {
            "Input A low", "Input A high", "Input B low", "Input B high",
            "STB A low", "STB A high", "STB B low", "STB B high" };

        public LocalOscillatorDlg(LOFConfig lc)
        {
            m_lc = new LOFConfig();
            // With a null argument the copy keeps the defaults of a new LOFConfig.
            if (lc != null)
            {
                // The raw value keeps the hybrid flag in bit 0 of stbALOFLo.
                m_lc.stbALOFLo = lc.rawStbALOFLo;
                m_lc.stbALOFHi = lc.stbALOFHi;
                m_lc.stbBLOFLo = lc.stbBLOFLo;
                m_lc.stbBLOFHi = lc.stbBLOFHi;
                m_lc.inputALOFLo = lc.inputALOFLo;
                m_lc.inputALOFHi = lc.inputALOFHi;
                m_lc.inputBLOFLo = lc.inputBLOFLo;
                m_lc.inputBLOFHi = lc.inputBLOFHi;
                m_lc.widebandMode = lc.widebandMode;
                m_lc.satCD = lc.satCD;
                m_lc.advanced = lc.advanced;
            }

            InitializeComponent();

            // Same order as NAMES and as the writes in onOkClick, so index i means the same
            // oscillator in all three.
            int[] values = {
                m_lc.inputALOFLo, m_lc.inputALOFHi, m_lc.inputBLOFLo, m_lc.inputBLOFHi,
                m_lc.stbALOFLo, m_lc.stbALOFHi, m_lc.stbBLOFLo, m_lc.stbBLOFHi };
            for (int i = 0; i < m_lof.Length; ++i)
            {
                // Clamped because a NumericUpDown rejects a Value outside its range; e.g. 35000
                // shows as 30000 and -5 as 0.
                m_lof[i].Value = Math.Max(m_lof[i].Minimum, Math.Min(m_lof[i].Maximum, values[i]));
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            m_lof = new NumericUpDown[NAMES.Length];
            for (int i = 0; i < NAMES.Length; ++i)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(20, 22 + 28 * i);
                label.Text = NAMES[i] + " [MHz]:";
                this.Controls.Add(label);

                m_lof[i] = new NumericUpDown();
                m_lof[i].Location = new Point(150, 20 + 28 * i);
                m_lof[i].Size = new Size(80, 20);
                m_lof[i].Minimum = 0;
                m_lof[i].Maximum = 30000;
                this.Controls.Add(m_lof[i]);
            }

            m_ok = new Button();
            m_ok.Location = new Point(70, 250);
            m_ok.Size = new Size(75, 23);
            m_ok.Text = "OK";
            m_ok.DialogResult = DialogResult.OK;
            m_ok.Click += new EventHandler(onOkClick);

            m_cancel = new Button();
            m_cancel.Location = new Point(155, 250);
            m_cancel.Size = new Size(75, 23);
            m_cancel.Text = "Cancel";
            m_cancel.DialogResult = DialogResult.Cancel;

            this.Controls.Add(m_ok);
            this.Controls.Add(m_cancel);
            this.AcceptButton = m_ok;
            this.CancelButton = m_cancel;
            this.ClientSize = new Size(250, 290);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Local Oscillators";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void onOkClick(object sender, EventArgs e)
        {
            m_lc.inputALOFLo = (int)m_lof[0].Value;
            m_lc.inputALOFHi = (int)m_lof[1].Value;
            m_lc.inputBLOFLo = (int)m_lof[2].Value;
            m_lc.inputBLOFHi = (int)m_lof[3].Value;
            m_lc.stbALOFLo = (int)m_lof[4].Value;
            m_lc.stbALOFHi = (int)m_lof[5].Value;
            m_lc.stbBLOFLo = (int)m_lof[6].Value;
            m_lc.stbBLOFHi = (int)m_lof[7].Value;
        }
    }
}

/*
 * Lets the user pick, for each of eight slots, one of the distinct values already in the
 * configuration's input map. On OK it writes a fresh eight-entry map back into that same
 * InputConfig object, which getInputConfig returns. The combo box items and m_items share one
 * order, so a selected index maps straight to a value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    /// <summary>
    /// Assigns a device input to each of the eight port map slots (LO set A then B, each
    /// polarization and band). OK writes the choice into the input configuration.
    /// </summary>
    public class InputAssignmentDlg : Form
    {
        private InputConfig m_ic;
        /// <summary>
        /// Distinct map values in first-seen order; e.g. map {1,2,1,15} gives [1,2,15], shown as
        /// Input 1, Input 2 and -.
        /// </summary>
        private List<int> m_items;
        private ComboBox[] m_slot;
        private Button m_ok;
        private Button m_cancel;

        public InputAssignmentDlg(InputConfig ic)
        {
            m_ic = ic;
            m_items = new List<int>(ic.getItemsNum());

            int[] map = ic.inputMap;
            if (map != null)
            {
                foreach (int value in map)
                {
                    if (!m_items.Contains(value))
                        m_items.Add(value);
                }
            }

            // Needs m_ic set first, since the labels read it; it also creates the m_slot array
            // used below.
            InitializeComponent();

            for (int i = 0; i < m_slot.Length; ++i)
            {
                foreach (int value in m_items)
                    m_slot[i].Items.Add(value == 15 ? "-" : "Input " + value);

                if (map != null && i < map.Length)
                    m_slot[i].SelectedIndex = m_items.IndexOf(map[i]);
            }
        }

        public InputConfig getInputConfig()
        {
            return m_ic;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            m_slot = new ComboBox[8];
            for (int i = 0; i < m_slot.Length; ++i)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(20, 22 + 28 * i);
                label.Text = "LO " + (i < 4 ? "A" : "B") + ", " + m_ic.getDefPolar(i) + " " + m_ic.getDefBandStr(i) + ":";
                this.Controls.Add(label);

                m_slot[i] = new ComboBox();
                m_slot[i].DropDownStyle = ComboBoxStyle.DropDownList;
                m_slot[i].Location = new Point(130, 20 + 28 * i);
                m_slot[i].Size = new Size(100, 21);
                this.Controls.Add(m_slot[i]);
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
            this.Text = "Input Assignment";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void onOkClick(object sender, EventArgs e)
        {
            int[] map = new int[m_slot.Length];

            // A slot left empty is not connected (15).
            for (int i = 0; i < m_slot.Length; ++i)
                map[i] = (m_slot[i].SelectedIndex >= 0) ? m_items[m_slot[i].SelectedIndex] : 15;

            m_ic.inputMap = map;
        }
    }
}

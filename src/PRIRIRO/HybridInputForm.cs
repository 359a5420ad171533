/*
 * A dialog for picking an LO set, a satellite group and a satellite, preset from a ResetDBCode.
 * The LO set list shows four entries built from the LOFConfig frequencies, labelled per switch
 * input when devWithSwitch is true. The group list holds four groups, and the satellite list holds
 * nine entries named after the chosen group. Changing the group rebuilds the satellite list but
 * keeps its selected index. Apply copies the three selected indices into setNum, sat and group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    public class HybridInputForm : Form
    {
        public int setNum;
        public byte sat;
        public byte group;
        private ComboBox loSetComboBox;
        private ComboBox satComboBox;
        private ComboBox groupComboBox;
        private Label label1;
        private Label label2;
        private Label label3;
        private TableLayoutPanel tableLayoutPanel1;
        private Button buttonOK;
        private Button buttonCancel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The lists are filled before any selection is made, because a SelectedIndex outside the
        /// items throws ArgumentOutOfRangeException. The catch then disposes the half-built form
        /// and rethrows.
        /// </summary>
        public HybridInputForm(ResetDBCode rstCode, LOFConfig lofCfg, bool devWithSwitch)
        {
            try
            {
                InitializeComponent();
                if (!devWithSwitch)
                {
                    // Equal A frequencies print once, for example "1 - 9750 MHz"; different ones
                    // print as "1 - 9750 / 10600 MHz".
                    if (lofCfg.inputALOFLo == lofCfg.inputALOFHi)
                        this.loSetComboBox.Items.Add(string.Format("1 - {0} MHz", (object)lofCfg.inputALOFLo));
                    else
                        this.loSetComboBox.Items.Add(string.Format("1 - {0} / {1} MHz", (object)lofCfg.inputALOFLo, (object)lofCfg.inputALOFHi));
                    this.loSetComboBox.Items.Add(string.Format("2 - {0} MHz", (object)lofCfg.inputBLOFLo));
                    this.loSetComboBox.Items.Add(string.Format("3 - {0} MHz", (object)lofCfg.inputBLOFHi));
                    this.loSetComboBox.Items.Add(string.Format("4 - {0} MHz", (object)lofCfg.inputBLOFHi));
                }
                else
                {
                    if (lofCfg.inputALOFLo == lofCfg.inputALOFHi)
                    {
                        this.loSetComboBox.Items.Add(string.Format("1 - SW-Q: {0} MHz, SW-WB: {1} MHz", (object)lofCfg.inputALOFLo, (object)lofCfg.inputBLOFLo));
                        this.loSetComboBox.Items.Add(string.Format("2 - SW-Q: {0} MHz, SW-WB: {1} MHz", (object)lofCfg.inputALOFLo, (object)lofCfg.inputBLOFHi));
                    }
                    else
                    {
                        this.loSetComboBox.Items.Add(string.Format("1 - SW-Q: {0} / {1} MHz, SW-WB: {2} MHz", (object)lofCfg.inputALOFLo, (object)lofCfg.inputALOFHi, (object)lofCfg.inputBLOFLo));
                        this.loSetComboBox.Items.Add(string.Format("2 - SW-Q: {0} / {1} MHz, SW-WB: {2} MHz", (object)lofCfg.inputALOFLo, (object)lofCfg.inputALOFHi, (object)lofCfg.inputBLOFHi));
                    }
                    this.loSetComboBox.Items.Add(string.Format("3 - SW-Q: {0} MHz, SW-WB: {1} MHz", (object)lofCfg.inputBLOFHi, (object)lofCfg.inputBLOFLo));
                    this.loSetComboBox.Items.Add(string.Format("4 - SW-Q: {0} MHz, SW-WB: {1} MHz", (object)lofCfg.inputBLOFLo, (object)lofCfg.inputBLOFHi));
                }
                this.loSetComboBox.SelectedIndex = rstCode.getLOSetIdx();
                // The satellite list is empty here, so fillSatOptions falls back to index 0, and
                // the next line sets the preset.
                this.fillSatOptions(rstCode.getGrpIdx(), this.satComboBox);
                this.satComboBox.SelectedIndex = rstCode.getSatIdx();
                this.groupComboBox.Items.Add((object)"ABCD");
                this.groupComboBox.Items.Add((object)"EFGH");
                this.groupComboBox.Items.Add((object)"IJKL");
                this.groupComboBox.Items.Add((object)"MNOP");
                // Setting this index raises SelectedIndexChanged, which rebuilds the satellite
                // list for the same group and keeps the satellite just selected.
                this.groupComboBox.SelectedIndex = rstCode.getGrpIdx();
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds satComboBox with the names for group grp and restores its earlier selected
        /// index. The chosen slot therefore stays while its name changes; for example, "B" in group
        /// 0 becomes "J" in group 2.
        /// </summary>
        protected void fillSatOptions(byte grp, ComboBox combo)
        {
            string[] items = new string[9]
            {
        "Default",
        "A",
        "B",
        "C",
        "D",
        "AB-A",
        "CD-C",
        "AB-B",
        "CD-D"
            };
            int index = 0;
            if (this.satComboBox.SelectedIndex != -1)
                index = this.satComboBox.SelectedIndex;
            // Group 0, and any value above 3, keeps the A to D names.
            if (grp > (byte)0)
            {
                switch ((int)grp)
                {
                    case 1:
                        items = new string[9]
                        {
              "Default",
              "E",
              "F",
              "G",
              "H",
              "EF-E",
              "GH-G",
              "EF-F",
              "GH-H"
                        };
                        break;
                    case 2:
                        items = new string[9]
                        {
              "Default",
              "I",
              "J",
              "K",
              "L",
              "IJ-I",
              "KL-K",
              "IJ-J",
              "KL-L"
                        };
                        break;
                    case 3:
                        items = new string[9]
                        {
              "Default",
              "M",
              "N",
              "O",
              "P",
              "MN-M",
              "OP-O",
              "MN-N",
              "OP-P"
                        };
                        break;
                }
            }
            this.satComboBox.Items.Clear();
            this.satComboBox.Items.AddRange((object[])items);
            this.satComboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Both buttons carry DialogResult values, so either one ends a modal ShowDialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.loSetComboBox = new ComboBox();
            this.satComboBox = new ComboBox();
            this.groupComboBox = new ComboBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
            this.tableLayoutPanel1 = tableLayoutPanel;
            tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            this.loSetComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.loSetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.loSetComboBox.FormattingEnabled = true;
            this.loSetComboBox.Location = new Point(97, 52);
            this.loSetComboBox.Name = "loSetComboBox";
            this.loSetComboBox.Size = new Size(259, 21);
            this.loSetComboBox.TabIndex = 0;
            this.satComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.satComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.satComboBox.FormattingEnabled = true;
            this.satComboBox.Location = new Point(97, 126);
            this.satComboBox.Name = "satComboBox";
            this.satComboBox.Size = new Size(259, 21);
            this.satComboBox.TabIndex = 1;
            this.groupComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.groupComboBox.FormattingEnabled = true;
            this.groupComboBox.Location = new Point(97, 90);
            this.groupComboBox.Name = "groupComboBox";
            this.groupComboBox.Size = new Size(259, 21);
            this.groupComboBox.TabIndex = 2;
            this.groupComboBox.SelectedIndexChanged += (new EventHandler(this.groupComboBox_SelectedIndexChanged));
            this.buttonOK.Anchor = AnchorStyles.Top;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(203, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "Apply";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += (new EventHandler(this.buttonOK_Click));
            this.buttonCancel.Anchor = AnchorStyles.Top;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(42, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.label1.Location = new Point(32, 126);
            this.label1.Name = "label1";
            this.label1.Size = new Size(47, 21);
            this.label1.TabIndex = 8;
            this.label1.Text = "Sat:";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            this.label2.Location = new Point(32, 52);
            this.label2.Name = "label2";
            this.label2.Size = new Size(50, 21);
            this.label2.TabIndex = 9;
            this.label2.Text = "LO Set:";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            this.label3.Location = new Point(12, 90);
            this.label3.Name = "label3";
            this.label3.Size = new Size(70, 21);
            this.label3.TabIndex = 5;
            this.label3.Text = "Sat Group:";
            this.label3.TextAlign = ContentAlignment.MiddleRight;
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.Controls.Add((Control)this.buttonCancel, 0, 0);
            this.tableLayoutPanel1.Controls.Add((Control)this.buttonOK, 1, 0);
            this.tableLayoutPanel1.Location = new Point(38, 173);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.Size = new Size(321, 40);
            this.tableLayoutPanel1.TabIndex = 10;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(399, 216);
            this.Controls.Add((Control)this.tableLayoutPanel1);
            this.Controls.Add((Control)this.label3);
            this.Controls.Add((Control)this.label2);
            this.Controls.Add((Control)this.label1);
            this.Controls.Add((Control)this.groupComboBox);
            this.Controls.Add((Control)this.satComboBox);
            this.Controls.Add((Control)this.loSetComboBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HybridInputForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Hybrid Input";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Copies the selections when Apply is clicked. The caller reads setNum, sat and group
        /// after ShowDialog returns OK.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.setNum = this.loSetComboBox.SelectedIndex;
            this.sat = (byte)this.satComboBox.SelectedIndex;
            this.group = (byte)this.groupComboBox.SelectedIndex;
        }

        private void groupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty selection gives SelectedIndex -1. The byte cast turns it into 255, and the
            // check resets that to group 0.
            byte grp = (byte)this.groupComboBox.SelectedIndex;
            if (grp > (byte)3)
                grp = (byte)0;
            this.fillSatOptions(grp, this.satComboBox);
        }

        /// <summary>
        /// Disposes the component container, then the base form even if the container throws.
        /// Finalization skips the container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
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

/*
 * Dialog that asks whether to use the built-in factory reset and, if so, which FactoryResetInput
 * option to apply. The combo box lists the enum names, and setInput and the OK handler treat its
 * selected index as the enum value. The choice is copied into resetOptions only on OK, so after
 * Cancel getInput returns the value last set by setInput or by an earlier OK. Callers can lock the
 * checkbox on with forceBuiltIn, or turn the option off with disableBuiltIn, before showing the
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
	public partial class FactoryResetDlg : Form
	{
		private FactoryResetInput resetOptions;

		private CheckBox useBuiltIn;

		private ComboBox inputComboBox;

		private Button btnCancel;

		private Button btnOK;

		private Label inputLabel;

		private System.ComponentModel.Container components = null;
		public FactoryResetDlg()
		{
			// Set only after every setup step succeeds; if any step throws, the finally block
			// disposes the partly built form before the exception propagates.
			bool flag = false;
			try
			{
				this.InitializeComponent();
				this.useBuiltIn.Checked = true;
				this.inputComboBox.Items.AddRange(Enum.GetNames(typeof(FactoryResetInput)));
				this.setInput(FactoryResetInput.DB0_Quattro_Default);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		// PRIRIRO.FactoryResetDlg
		public bool useBuiltInReset()
		{
			return this.useBuiltIn.Checked;
		}

		// PRIRIRO.FactoryResetDlg
		public void disableBuiltIn()
		{
			this.useBuiltIn.Checked = false;
			this.inputComboBox.Enabled = false;
			this.inputLabel.Enabled = false;
		}

		// PRIRIRO.FactoryResetDlg
		public void forceBuiltIn()
		{
			this.useBuiltIn.Checked = true;
			this.useBuiltIn.Enabled = false;
		}

		// PRIRIRO.FactoryResetDlg
		public FactoryResetInput getInput()
		{
			return this.resetOptions;
		}

		// PRIRIRO.FactoryResetDlg
		public void setInput(FactoryResetInput input)
		{
			this.resetOptions = input;
			this.inputComboBox.SelectedIndex = (int)input;
		}

		// PRIRIRO.FactoryResetDlg
		private void btnOK_Click(object sender, EventArgs e)
		{
			// The combo items follow the enum declaration order, so the index is the value.
			this.resetOptions = (FactoryResetInput)this.inputComboBox.SelectedIndex;
		}

		private void disposeComponents()
		{
			IDisposable disposable = this.components;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		private void InitializeComponent()
		{
			this.useBuiltIn = new CheckBox();
			this.inputComboBox = new ComboBox();
			this.btnCancel = new Button();
			this.btnOK = new Button();
			this.inputLabel = new Label();
			base.SuspendLayout();
			this.useBuiltIn.AutoSize = true;
			this.useBuiltIn.Location = new Point(47, 56);
			this.useBuiltIn.Name = "useBuiltIn";
			this.useBuiltIn.Size = new Size(194, 20);
			this.useBuiltIn.TabIndex = 0;
			this.useBuiltIn.Text = "Use built-in factory reset";
			this.useBuiltIn.UseVisualStyleBackColor = true;
			this.useBuiltIn.CheckedChanged += new EventHandler(this.useBuiltIn_CheckedChanged);
			this.inputComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.inputComboBox.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 238);
			this.inputComboBox.FormattingEnabled = true;
			this.inputComboBox.Location = new Point(47, 130);
			this.inputComboBox.MaxDropDownItems = 10;
			this.inputComboBox.Name = "inputComboBox";
			this.inputComboBox.Size = new Size(290, 24);
			this.inputComboBox.TabIndex = 1;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(47, 195);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(120, 32);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(217, 195);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(120, 32);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.inputLabel.AutoSize = true;
			this.inputLabel.Location = new Point(44, 105);
			this.inputLabel.Name = "inputLabel";
			this.inputLabel.Size = new Size(140, 16);
			this.inputLabel.TabIndex = 4;
			this.inputLabel.Text = "Select input option:";
			base.AcceptButton = this.btnOK;
			base.CancelButton = this.btnCancel;
			base.ClientSize = new Size(384, 262);
			base.Controls.Add(this.inputLabel);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.inputComboBox);
			base.Controls.Add(this.useBuiltIn);
			this.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 238);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FactoryResetDlg";
			base.ShowIcon = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Factory reset";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		// PRIRIRO.FactoryResetDlg
		private void useBuiltIn_CheckedChanged(object sender, EventArgs e)
		{
			this.inputComboBox.Enabled = this.useBuiltIn.Checked;

			this.inputLabel.Enabled = this.useBuiltIn.Checked;
		}

		// PRIRIRO.FactoryResetDlg
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The return still runs the finally, so disposing releases components and then the
				// base form; base.Dispose(false) below is reached only when disposing is false.
				try
				{
					this.disposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}

/*
 * A dialog with one text box whose trimmed contents keyCode returns; OK and Cancel, also reached
 * by Enter and Escape, only set the dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the product activation key. The key is only read here; CVersion.setActivationKey
/// decides whether it is valid.
/// </summary>
public class RegisterDlg : Form
{
    private Label label1;
    private TextBox keyTextBox;
    private Button okBtn;
    private Button cancelBtn;

    public RegisterDlg(string title, Icon icon)
    {
        InitializeComponent();
        Text = title;
        Icon = icon;
    }

    /// <summary>
    /// The key as typed, without surrounding blanks.
    /// </summary>
    public string keyCode
    {
        // An empty box gives an empty string.
        get { return keyTextBox.Text.Trim(); }
    }

    private void InitializeComponent()
    {
        this.label1 = new System.Windows.Forms.Label();
        this.keyTextBox = new System.Windows.Forms.TextBox();
        this.okBtn = new System.Windows.Forms.Button();
        this.cancelBtn = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 15);
        this.label1.Name = "label1";
        this.label1.Text = "Activation key:";
        // 
        // keyTextBox
        // 
        this.keyTextBox.Location = new System.Drawing.Point(12, 35);
        this.keyTextBox.Name = "keyTextBox";
        this.keyTextBox.Size = new System.Drawing.Size(360, 20);
        this.keyTextBox.TabIndex = 0;
        // 
        // okBtn
        // 
        this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okBtn.Location = new System.Drawing.Point(216, 70);
        this.okBtn.Name = "okBtn";
        this.okBtn.Size = new System.Drawing.Size(75, 23);
        this.okBtn.TabIndex = 1;
        this.okBtn.Text = "OK";
        // 
        // cancelBtn
        // 
        this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelBtn.Location = new System.Drawing.Point(297, 70);
        this.cancelBtn.Name = "cancelBtn";
        this.cancelBtn.Size = new System.Drawing.Size(75, 23);
        this.cancelBtn.TabIndex = 2;
        this.cancelBtn.Text = "Cancel";
        // 
        // RegisterDlg
        // 
        this.AcceptButton = this.okBtn;
        this.CancelButton = this.cancelBtn;
        this.ClientSize = new System.Drawing.Size(384, 105);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.keyTextBox);
        this.Controls.Add(this.okBtn);
        this.Controls.Add(this.cancelBtn);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "RegisterDlg";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

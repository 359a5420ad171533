using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Modal editor of the dLNB file settings (a property grid over a DLNB) shown before a .lnb file
/// is written.
/// </summary>
public class DLNBDlg : Form
{
    private PropertyGrid m_grid;
    private Button m_ok;
    private Button m_cancel;

    public DLNBDlg(DLNB dlnb)
    {
        m_grid = new PropertyGrid();
        m_ok = new Button();
        m_cancel = new Button();
        SuspendLayout();

        m_grid.Location = new Point(8, 8);
        m_grid.Size = new Size(300, 260);
        m_grid.ToolbarVisible = false;
        m_grid.SelectedObject = dlnb;

        m_ok.Text = "OK";
        m_ok.DialogResult = DialogResult.OK;
        m_ok.Location = new Point(152, 276);

        m_cancel.Text = "Cancel";
        m_cancel.DialogResult = DialogResult.Cancel;
        m_cancel.Location = new Point(233, 276);

        AcceptButton = m_ok;
        CancelButton = m_cancel;
        ClientSize = new Size(316, 308);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "dLNB file";
        Controls.Add(m_grid);
        Controls.Add(m_ok);
        Controls.Add(m_cancel);
        ResumeLayout(false);
    }

    /// <summary>
    /// Edits dlnb in place; true when the user confirmed with OK.
    /// </summary>
    public static bool ShowModalDialog(DLNB dlnb)
    {
        using (DLNBDlg dlg = new DLNBDlg(dlnb))
        {
            return dlg.ShowDialog() == DialogResult.OK;
        }
    }
}

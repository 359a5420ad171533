using System.Drawing;
using System.Windows.Forms;
using MyCommLib;

namespace PRIRIRO
{
    /// <summary>
    /// Burn In status (answer of B7h, or the status read with the burn in data) and the button
    /// that asks the device for it.
    /// </summary>
    public class BurnInStatusControl : UserControl
    {
        public Button updateBtn;
        /** Red flag shown when the last status reports a failed test */
        public Panel signalPanel;
        private Label m_status;

        public BurnInStatusControl()
        {
            this.updateBtn = new Button();
            this.updateBtn.Text = "Update";
            this.updateBtn.Location = new Point(3, 3);
            this.updateBtn.Size = new Size(75, 23);

            this.signalPanel = new Panel();
            this.signalPanel.BackColor = Color.Red;
            this.signalPanel.Location = new Point(84, 7);
            this.signalPanel.Size = new Size(14, 14);
            this.signalPanel.Visible = false;

            this.m_status = new Label();
            this.m_status.Location = new Point(3, 30);
            this.m_status.AutoSize = true;

            this.Controls.Add(this.updateBtn);
            this.Controls.Add(this.signalPanel);
            this.Controls.Add(this.m_status);
        }

        public void setStatus(CNvramBurnInStatus status)
        {
            string text = "Set: " + status.Set + "\nCompleted: " + status.Completed + "\nFailed: " + status.Failed
                + "\nReboots: " + status.Reboot + "\nTime [min]: " + status.Time;
            if (status.hasSignalParams())
            {
                text += "\nNo-Locks: " + status.NumberOfNoLocks + "\nPower [dBuV]: " + status.MinPower + " .. " + status.MaxPower
                    + "\nSNR [dB]: " + status.MinSNR + " .. " + status.MaxSNR;
            }
            this.m_status.Text = text;
            this.signalPanel.Visible = status.Failed;
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    /// <summary>
    /// Buttons at the bottom of the Self-Test tab: read the selected data set, read the spectrum
    /// again, export the data to a file.
    /// </summary>
    public class SelfTestButtons : UserControl
    {
        public Button read;
        public Button readAgain;
        public Button save;

        public SelfTestButtons()
        {
            this.read = new Button();
            this.readAgain = new Button();
            this.save = new Button();

            this.read.Text = "Read";
            this.read.Location = new Point(3, 3);
            this.read.Size = new Size(90, 23);

            this.readAgain.Text = "Read Again";
            this.readAgain.Location = new Point(99, 3);
            this.readAgain.Size = new Size(90, 23);
            // Shown in spectrum mode only, once a spectrum is out.
            this.readAgain.Visible = false;

            this.save.Text = "Export";
            this.save.Location = new Point(195, 3);
            this.save.Size = new Size(90, 23);
            // Enabled once there is data to export.
            this.save.Enabled = false;

            this.Controls.Add(this.read);
            this.Controls.Add(this.readAgain);
            this.Controls.Add(this.save);
            this.Size = new Size(290, 30);
        }
    }
}

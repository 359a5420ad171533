using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Device selection view: lists the devices the product offers; activating one (double-click
/// or Enter) raises DeviceSelected with its factory configuration, and a configuration file
/// dropped on the view raises LoadFile.
/// </summary>
public class CTabDevSelect : Panel
{
    public delegate void DeviceSelectedEventHandler(CDevice device);
    public delegate void LoadFileEventHandler(string filename);

    public event RequestEventHandler Request;
    public event DeviceSelectedEventHandler DeviceSelected;
    public event LoadFileEventHandler LoadFile;

    private ListView m_list;

    public CTabDevSelect(CDevice[] devices)
    {
        Label title = new Label();
        title.Dock = DockStyle.Top;
        title.Height = 30;
        title.Font = new Font("Microsoft Sans Serif", 9.75F);
        title.Text = "Select the device to configure (or drop a configuration file here):";

        ImageList images = new ImageList();
        images.ColorDepth = ColorDepth.Depth32Bit;
        images.ImageSize = new Size(96, 96);

        m_list = new ListView();
        m_list.Dock = DockStyle.Fill;
        m_list.MultiSelect = false;
        m_list.View = System.Windows.Forms.View.LargeIcon;
        m_list.LargeImageList = images;
        for (int i = 0; i < devices.Length; i++)
        {
            CDevice device = devices[i];
            int image = -1;
            if (device.Image != null)
            {
                images.Images.Add(device.Image);
                image = images.Images.Count - 1;
            }
            ListViewItem item = new ListViewItem(device.ToString(), image);
            item.Tag = device;
            m_list.Items.Add(item);
        }
        m_list.ItemActivate += onItemActivate;

        Dock = DockStyle.Fill;
        Visible = false;
        Controls.Add(m_list);
        Controls.Add(title);

        // Files may be dropped on the list or on the title.
        AllowDrop = true;
        m_list.AllowDrop = true;
        DragEnter += onDragEnter;
        DragDrop += onDragDrop;
        m_list.DragEnter += onDragEnter;
        m_list.DragDrop += onDragDrop;
    }

    public void onTabVisibleChanged(bool visible)
    {
        Visible = visible;
        if (visible)
        {
            BringToFront();
        }
    }

    /// <summary>
    /// Every device can be configured without a programmer, so the list stays as it is.
    /// </summary>
    public void onProgrammerDetection(bool detected)
    {
    }

    private void onItemActivate(object sender, EventArgs e)
    {
        if (m_list.SelectedItems.Count == 1)
        {
            // A new configuration starts from the item's factory database, whatever an earlier
            // edit or load left in it.
            CVersion.Probe probe = new CVersion.Probe();
            probe.Devices = new CDevice[] { (CDevice)m_list.SelectedItems[0].Tag };
            DeviceSelected?.Invoke(CVersion.Instance().loadFactory(probe));
        }
    }

    private void onDragEnter(object sender, DragEventArgs e)
    {
        if (Module1.translate(e) != null)
        {
            e.Effect = DragDropEffects.Copy;
        }
    }

    private void onDragDrop(object sender, DragEventArgs e)
    {
        string filename = Module1.translate(e);
        if (filename != null)
        {
            LoadFile?.Invoke(filename);
        }
    }
}

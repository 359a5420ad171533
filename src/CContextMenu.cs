/*
 * Wraps a WinForms ContextMenuStrip built from an array of Item descriptors. The implicit
 * conversion lets the wrapper be passed wherever a ContextMenuStrip is expected, and each
 * assignment to Items rebuilds the strip's entries.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.Drawing;

public class CContextMenu
{
    private ContextMenuStrip m_context;

    static public implicit operator ContextMenuStrip(CContextMenu menu)
    {
        return menu.m_context;
    }
    public CContextMenu(Item[] items)
    {
        m_context = new ContextMenuStrip();
        Items = items;
    }
    public class Item
    {
        public Image Image;
        public string Text;
        public System.EventHandler Handler;
        public Item(Image image, string text, System.EventHandler handler)
        {
            Image = image;
            Text = text;
            Handler = handler;
        }
    }
    public Item[] Items
    {
        set
        {
             // Each assignment replaces all existing entries; assigning null leaves an empty menu.
             m_context.Items.Clear();
             if (value != null)
             {
                 for (int i = 0; i < value.Length; ++i)
                 {
                     // An item without a Handler is still listed, but disabled and with no Click
                     // subscription.
                     bool enabled = (value[i].Handler != null);
                     ToolStripMenuItem it = new ToolStripMenuItem();
                     it.Text = value[i].Text;
                     it.Enabled = enabled;
                     it.Image = value[i].Image;
                     if (enabled)
                     {
                        it.Click += value[i].Handler; 
                     }
                     m_context.Items.Add(it); 
                 }
             }
        }
    }
}

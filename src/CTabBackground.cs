/*
 * Turns a panel into a drop target for files: Module1.translate is applied to each drag, and a
 * non-null result is accepted as a copy on entry and passed to LoadFile subscribers on drop. The
 * Data instance passed in must already have its panel set, because the constructor uses it
 * immediately.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public class CTabBackground
{
    public delegate void LoadFileEventHandler(string filename);

    public class Data
    {
        public Panel panel;

        public PictureBox picture;
    }

    private Data m_data;

    private LoadFileEventHandler loadFileEvent;

    /// <summary>
    /// Add and remove are synchronized, so concurrent subscribers are combined into the delegate
    /// chain without losing each other.
    /// </summary>
    public event LoadFileEventHandler LoadFile
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            loadFileEvent = (LoadFileEventHandler)Delegate.Combine(loadFileEvent, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            loadFileEvent = (LoadFileEventHandler)Delegate.Remove(loadFileEvent, value);
        }
    }

    [SpecialName]
    protected void raise_LoadFile(string value0)
    {
        // Reading the field into a local first means a concurrent remove cannot empty it between
        // the null check and the call.
        LoadFileEventHandler loadFileEventHandler = loadFileEvent;
        loadFileEventHandler?.Invoke(value0);
    }

    public CTabBackground(Data data)
    {
        m_data = data;
        // Windows Forms raises DragEnter and DragDrop only on controls that allow dropping.
        m_data.panel.AllowDrop = true;
        Panel panel = m_data.panel;
        panel.DragEnter += onDragEnter;
        Panel panel2 = m_data.panel;
        panel2.DragDrop += onDragDrop;
        Panel panel3 = m_data.panel;
        panel3.DragLeave += onDragLeave;
    }

    private void onDragEnter(object sender, DragEventArgs e)
    {
        // When translate returns null, Effect keeps its default, so the cursor shows no drop and
        // DragDrop is not raised.
        if (Module1.translate(e) != null)
        {
            e.Effect = DragDropEffects.Copy;
        }
        GC.KeepAlive(this);
    }

    private void onDragDrop(object sender, DragEventArgs e)
    {
        // The drop is translated again, and a null result raises nothing.
        string text = Module1.translate(e);
        if (text != null)
        {
            LoadFileEventHandler loadFileEventHandler = loadFileEvent;
            loadFileEventHandler?.Invoke(text);
        }
        GC.KeepAlive(this);
    }

    private void onDragLeave(object sender, EventArgs e)
    {
    }
}

/*
 * Shows log text in a form whose text box fills the window. write and writeline both go through
 * writeInternal, which uses Invoke to move calls from other threads onto the control's thread;
 * writeline first adds a time stamp and a newline. Closing the form makes later writes return
 * early and raises LogConsoleClosed with the form itself.
 */
using System;
using System.Windows.Forms;

namespace PRIRIRO
{
  public partial class Log : Form, CConsole
  {
    private RichTextBox richTextBox1;
    private System.ComponentModel.Container components;

    public delegate void LogConsoleClosedEventHandler(CConsole console);

    public Log()
    {
        // If setup throws, success stays false and the partly built form is disposed before the
        // exception leaves the constructor.
        bool success = false;
        try
        {
            InitializeComponent();
            Constructor();
            success = true;
        }
        finally
        {
            if (!success)
                base.Dispose(true);
        }
    }

    private void InitializeComponent()
    {
        this.richTextBox1 = new System.Windows.Forms.RichTextBox();
        this.SuspendLayout();
        // 
        // richTextBox1
        // 
        this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.richTextBox1.Location = new System.Drawing.Point(0, 0);
        this.richTextBox1.Name = "richTextBox1";
        this.richTextBox1.Size = new System.Drawing.Size(584, 362);
        this.richTextBox1.TabIndex = 1;
        this.richTextBox1.Text = "";
        // 
        // Log
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 362);
        this.Controls.Add(this.richTextBox1);
        this.Name = "Log";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Log";
        this.ResumeLayout(false);

    }

    public event LogConsoleClosedEventHandler LogConsoleClosed;

    protected void raise_LogConsoleClosed(CConsole value0)
    {
      LogConsoleClosedEventHandler handlers = LogConsoleClosed;
      if (handlers != null)
        handlers(value0);
    }

    public virtual void write(string str)
    {
        writeInternal(str);
    }

    public virtual void writeline(string str)
    {
        // hh is a 12-hour hour, so 14:05:09.123 is written as "[02:05:09:123]: " ahead of the
        // text.
        String tm = DateTime.Now.ToString("[hh:mm:ss:fff]: ");
        str = str.Insert(0, tm);
        writeInternal(str + "\n");
    }

    public virtual void clear()
    {
      this.richTextBox1.Clear();
    }

    public virtual void disconnect()
    {
      this.Text = "Console (disconnected)";
    }

    private void Constructor()
    {
        this.Text = "Console (connected)";
        this.FormClosing += new FormClosingEventHandler(onFormClosing);
        richTextBox1.Font = new System.Drawing.Font("Lucida Console", 10F, System.Drawing.FontStyle.Regular);
    }

    private void Destructor()
    {
    }

    /// <summary>
    /// volatile so writes on other threads see the flag as soon as onFormClosing sets it.
    /// </summary>
    volatile private bool m_closing = false;

    private void writeInternal(string str)
    {
        // Writers run on the worker thread; the text is appended on the window's own thread, and
        // nothing is written once the window is closing.
        if (m_closing)
            return;
        if (this.richTextBox1.InvokeRequired)
        {
            // Invoke waits until the append has run; the call re-enters writeInternal on the
            // control's thread, where m_closing is read again.
            this.richTextBox1.Invoke(new Action<string>(writeInternal), new object[] { str });
            return;
        }
        this.richTextBox1.AppendText(str);
    }

    private void onFormClosing(object sender, FormClosingEventArgs e)
    {
        m_closing = true;
        this.raise_LogConsoleClosed(this);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        try
        {
          Destructor();
          if (components != null)
            components.Dispose();
        }
        finally { base.Dispose(disposing); }
      else
        base.Dispose(disposing);
    }
  }
}

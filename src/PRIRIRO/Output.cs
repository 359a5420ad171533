/*
 * Lets the user pick which device channels belong to a group, with one numbered checkbox per entry
 * of the channel config's cfg array. The constructor derives the working group bits from m_group
 * and the available channels, lays out the checkboxes with their starting state, and builds a
 * Selection menu of bulk patterns plus a Help entry. The menu handlers only change checkboxes.
 * button_Click writes the result back into the same DB_DEV_Config entries and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PRIRIRO
{
  public class Output : Form
  {
    private MenuStrip menuStrip1;
    private Button button1;

    private HelpProvider helpProvider1;

    private System.ComponentModel.Container components;

    /// <summary>
    /// MASK_EVEN is 0xAAAAAAAA, which sets bits 1, 3, 5 and so on. Those are the checkboxes
    /// labelled 2, 4, 6, since a label is its index + 1. The Odd pattern 0x55555555 covers bits 0,
    /// 2, 4.
    /// </summary>
    static Output()
    {
      MASK_EVEN = -1431655766;
      MASK_ALL = -1;
    }

    public Output(CResource resource, CDevChannel.Config chanCfg, int group)
    {
      m_resource = resource;
      m_channelConfig = chanCfg;
      m_group = group;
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
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.button1 = new System.Windows.Forms.Button();
      this.helpProvider1 = new System.Windows.Forms.HelpProvider();
      this.SuspendLayout();
        // 
        // menuStrip1
        // 
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(203, 24);
      this.menuStrip1.TabIndex = 0;
      this.menuStrip1.Text = "menuStrip1";
        // 
        // button1
        // 
      this.button1.Location = new System.Drawing.Point(116, 221);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(75, 23);
      this.button1.TabIndex = 1;
      this.button1.Text = "button1";
      this.button1.UseVisualStyleBackColor = true;
        // 
        // helpProvider1
        // 
      this.helpProvider1.HelpNamespace = "help.chm";
        // 
        // Output
        // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(210, 252);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.menuStrip1);
      this.MainMenuStrip = this.menuStrip1;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Output";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private void Constructor()
    {
        Text = "Channel Selection";
        button1.Text = "OK";
        button1.Click += new EventHandler(button_Click);

        CDevChannel.Config cc = m_channelConfig;
        if (cc != null)
        {
            m_cfg = cc.cfg;

            // Union of the m_group bits held by available channels: with m_group 0b0110 and
            // available channels of group 0b0010 and 0b1000, the result is 0b0010.
            m_channelsGroup = 0;
            foreach (DB_DEV_Config cfg in m_cfg)
            {
                if (cfg.Available)
                {
                    int g = cfg.Group;
                    if ((m_group & g) != 0)
                        m_channelsGroup |= g;
                }
            }

            // If no available channel shares a bit with m_group, the full m_group is used.
            if (m_channelsGroup == 0)
                m_channelsGroup = m_group;

            if (CDevChannel.MODE.ALIGN == cc.mode)
                Text = "Alignment Channel Selection";

            // 32 slots, one per bit of the int masks that the menu handler tests with 1 << j.
            m_checkBox = new CheckBox[32];
            // Four checkboxes per row, 44 px apart starting at x = 20. A trailing partial row
            // (Length not a multiple of 4) is filled out with disabled checkboxes. Length 10, for
            // example, builds 12 and disables indexes 10 and 11.
            for (int i = 0; i < (m_cfg.Length + 3) / 4; ++i)
            {
                int j = i * 4;
                // The x test stops after the fourth column at 152; each row is 23 px below the
                // last from y = 30, and j carries on from i * 4.
                for (int x = 20, y = 30 + 23 * i; x < 196; x += 44, ++j)
                {
                    m_checkBox[j] = new CheckBox();
                    m_checkBox[j].AutoSize = true;
                    m_checkBox[j].Location = new System.Drawing.Point(x, y);
                    m_checkBox[j].Size = new System.Drawing.Size(38, 17);
                    m_checkBox[j].TabIndex = 1;
                    m_checkBox[j].Text = (j + 1).ToString();
                    // False only for the padding checkboxes of a trailing partial row.
                    m_checkBox[j].Enabled = j < m_cfg.Length;
                    if (m_checkBox[j].Enabled)
                    {
                        DB_DEV_Config cfg = m_cfg[j];
                        // A channel starts checked only when it is available and shares at least
                        // one bit with m_group.
                        m_checkBox[j].Checked = (cfg.Available && (cfg.Group & m_group) != 0);
                    }
                    
                    this.Controls.Add(m_checkBox[j]);
                }
            }

            build_menu(menuStrip1);

            // F1 on this form opens help.chm at config_edition.htm#channelizers, the enum member's
            // name plus the anchor.
            helpProvider1.SetHelpKeyword(this, Enum.GetName(typeof(TOPIC), TOPIC.config_edition) + ".htm#channelizers");
            helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);
            helpProvider1.SetShowHelp(this, true);
        }
    }

    private void Destructor()
    {
    }

    private void build_menu(MenuStrip menu)
    {
      menu.SuspendLayout();
      this.menu_toolStripMenuItem_selection = new ToolStripMenuItem();
      this.menu_toolStripMenuItem_help = new ToolStripMenuItem();
      menu.Items.AddRange(new ToolStripItem[] { this.menu_toolStripMenuItem_selection, this.menu_toolStripMenuItem_help});
      this.menu_toolStripMenuItem_selection.Text = "Selection";

      this.menu_toolStripMenuItem_check = new ToolStripMenuItem();
      this.menu_toolStripMenuItem_uncheck = new ToolStripMenuItem();
      this.menu_toolStripMenuItem_invert = new ToolStripMenuItem();
      this.menu_toolStripMenuItem_selection.DropDownItems.AddRange(new ToolStripItem[]
        {
          this.menu_toolStripMenuItem_check,
          this.menu_toolStripMenuItem_uncheck,
          this.menu_toolStripMenuItem_invert
        });
      this.menu_toolStripMenuItem_check.Text = "Check";
      this.menu_toolStripMenuItem_uncheck.Text = "Uncheck";
      this.menu_toolStripMenuItem_invert.Text = "Invert Selection";
      this.menu_toolStripMenuItem_invert.Click += new System.EventHandler(this.menu_toolStripMenuItem_invert_Click);

      // Ten items in two blocks of five (All, Odd, Even, First Half, Second Half), with indexes 0
      // to 4 under Check and 5 to 9 under Uncheck; the click handler relies on this order.
      this.menu_toolStripMenuItem = new ToolStripMenuItem[10];
      for (int i = 0; i < this.menu_toolStripMenuItem.Length; ++i)
      {
        ToolStripMenuItem p = null;
        // The parent is chosen at the start of each pass, and the ++i steps below fill the other
        // four slots, so the loop runs twice, with i = 0 and i = 5.
        if (i < 5)
          p = this.menu_toolStripMenuItem_check;
        else
          p = this.menu_toolStripMenuItem_uncheck;

        this.menu_toolStripMenuItem[i] = new ToolStripMenuItem();
        this.menu_toolStripMenuItem[i].Text = "All";
        this.menu_toolStripMenuItem[i].Click += new System.EventHandler(this.menu_toolStripMenuItem_Click);
        p.DropDownItems.Add(this.menu_toolStripMenuItem[i]);
        p.DropDownItems.Add(new ToolStripSeparator());

        this.menu_toolStripMenuItem[++i] = new ToolStripMenuItem();
        this.menu_toolStripMenuItem[i].Text = "Odd";
        this.menu_toolStripMenuItem[i].Click += new System.EventHandler(this.menu_toolStripMenuItem_Click);
        p.DropDownItems.Add(this.menu_toolStripMenuItem[i]);

        this.menu_toolStripMenuItem[++i] = new ToolStripMenuItem();
        this.menu_toolStripMenuItem[i].Text = "Even";
        this.menu_toolStripMenuItem[i].Click += new System.EventHandler(this.menu_toolStripMenuItem_Click);
        p.DropDownItems.Add(this.menu_toolStripMenuItem[i]);
        p.DropDownItems.Add(new ToolStripSeparator());

        this.menu_toolStripMenuItem[++i] = new ToolStripMenuItem();
        this.menu_toolStripMenuItem[i].Text = "First Half";
        this.menu_toolStripMenuItem[i].Click += new System.EventHandler(this.menu_toolStripMenuItem_Click);
        p.DropDownItems.Add(this.menu_toolStripMenuItem[i]);

        this.menu_toolStripMenuItem[++i] = new ToolStripMenuItem();
        this.menu_toolStripMenuItem[i].Text = "Second Half";
        this.menu_toolStripMenuItem[i].Click += new System.EventHandler(this.menu_toolStripMenuItem_Click);
        p.DropDownItems.Add(this.menu_toolStripMenuItem[i]);
      }

      this.menu_toolStripMenuItem_help_f1 = new ToolStripMenuItem();
      this.menu_toolStripMenuItem_help_f1.Text = m_resource.get(CResource.STRING.MENU_HELP_F1);
      this.menu_toolStripMenuItem_help_f1.Click += new System.EventHandler(this.menu_toolStripMenuItem_Click);
      this.menu_toolStripMenuItem_help_f1.Image = m_resource.get(CResource.ICON.HELP);
      String ttip = m_resource.get(CResource.STRING.TOOLTIP_MENU_HELP_F1);
      ToolStripMenuItem item = this.menu_toolStripMenuItem_help_f1;
      item.AutoToolTip = true;
      item.ToolTipText = ttip;

      this.menu_toolStripMenuItem_help.Text = m_resource.get(CResource.STRING.MENU_HELP);
      this.menu_toolStripMenuItem_help.DropDownItems.Add(this.menu_toolStripMenuItem_help_f1);

      menu.ResumeLayout(false);
      menu.PerformLayout();
      GC.KeepAlive(this);
    }

    private void menu_toolStripMenuItem_invert_Click(object sender, EventArgs e)
    {
      // Only indexes below m_cfg.Length are flipped, so the disabled padding checkboxes keep their
      // state.
      for (int i = 0; i < m_cfg.Length; ++i)
      {
        this.m_checkBox[i].Checked = !this.m_checkBox[i].Checked;
      }
    }

    private void menu_toolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (sender == menu_toolStripMenuItem_help_f1)
      {
        // Sending F1 lets helpProvider1 open the topic set up in Constructor.
        System.Windows.Forms.SendKeys.Send("{F1}");
        return;
      }

      int i = -1;
      int currMask = 0;
      // Sets bits 0 to Length/2 - 1. With 10 channels currMask is 0x1F, so First Half is
      // checkboxes 1 to 5 and its complement gives 6 to 10; with 7 channels the halves are 1 to 3
      // and 4 to 7.
      for (int j = 0; j < m_cfg.Length / 2; ++j)
        currMask |= 1 << j;

      for (int j = 0; j < this.menu_toolStripMenuItem.Length; ++j)
      {
        if (sender == this.menu_toolStripMenuItem[j])
        {
          i = j;
          break;
        }
      }

      if (i < 0)
        return;

      uint mask = 0;
      // i mod 5 picks the pattern from the item's place in its block; item 7, Even under Uncheck,
      // gives 2.
      switch (i - (i / 5) * 5)
      {
        case 0: mask = uint.MaxValue; break;
        case 1: mask = 0x55555555; break;
        case 2: mask = (uint)MASK_EVEN; break;
        case 3: mask = (uint)currMask; break;
        case 4: mask = (uint)~currMask; break;
        default: break;
      }

      // Only boxes whose bit is set change: they become checked for the Check block and unchecked
      // for Uncheck, so each pattern adds to or removes from the current selection.
      for (int j = 0; j < m_cfg.Length; ++j)
        if (((1 << j) & mask) != 0)
          this.m_checkBox[j].Checked = i < 5 ? true : false;
    }

    private void button_Click(object sender, EventArgs e)
    {
      int rId = m_channelsGroup;

      for (int i = 0; i < m_cfg.Length; ++i)
      {
        if (CDevChannel.MODE.ALIGN == m_channelConfig.mode)
        {
            // In align mode a checked channel gets the working group bits and becomes available.
            // An unchecked one only becomes unavailable, and its Group is left as is.
            if (m_checkBox[i].Checked)
            {
                m_cfg[i].Group = rId;
                m_cfg[i].Available = true;
            }
            else
                m_cfg[i].Available = false;
        }
        else
        {
            // Otherwise a checked channel's Group is replaced by rId. Unchecking clears just the
            // rId bits, and a channel with no bits left becomes unavailable; Group 0b0110 with rId
            // 0b0010 leaves 0b0100, still available.
            if (m_checkBox[i].Checked)
                m_cfg[i].Group = rId;
            else
                m_cfg[i].Group &= ~rId;
            m_cfg[i].Available = (m_cfg[i].Group == 0) ? false : true;
        }
      }
      Close();
    }

    private CResource m_resource;
    private CDevChannel.Config m_channelConfig;
    private int m_group;
    private int m_channelsGroup;
    /// <summary>
    /// Refers to the same array as the channel config's cfg, so button_Click changes that config in
    /// place.
    /// </summary>
    private DB_DEV_Config[] m_cfg;
    private CheckBox[] m_checkBox;
    private ToolStripMenuItem menu_toolStripMenuItem_selection;
    private ToolStripMenuItem menu_toolStripMenuItem_check;
    private ToolStripMenuItem menu_toolStripMenuItem_uncheck;
    private ToolStripMenuItem menu_toolStripMenuItem_invert;
    private ToolStripMenuItem menu_toolStripMenuItem_help;
    private ToolStripMenuItem menu_toolStripMenuItem_help_f1;
    private ToolStripMenuItem[] menu_toolStripMenuItem;
    private static int MASK_ALL;
    private static int MASK_EVEN;

    protected override void Dispose(bool disposing)
    {
      // base.Dispose runs in the finally block even if the cleanup before it throws.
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

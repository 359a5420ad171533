/*
 * Shows a device configuration's user bands as trapezoids on a frequency axis and lets the user
 * edit them with the mouse. setConfig loads the bands, gap and mode and fits the axis to them;
 * paint draws each band with a brush chosen by standard or polarization, plus a legend in dynamic
 * mode. A press on a band selects it and raises UserBandSelected; dragging then changes that
 * band's frequency or bandwidth in place and raises UserBandModified until release or leave. hit
 * and paint_ub build the same trapezoid, so hovering, pressing and drawing agree.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class CUbEditor : CPlot
{
  public delegate void UserBandModifiedEventHandler(DB_DEV_Config ub);

  public event CUbEditor.UserBandModifiedEventHandler UserBandModified;

  protected void raise_UserBandModified(DB_DEV_Config value0)
  {
    // Copying the delegate first means a handler removed between the null check and the call
    // cannot cause a null invocation.
    CUbEditor.UserBandModifiedEventHandler userBandModifiedEvent = this.UserBandModified;
    if (userBandModifiedEvent == null)
      return;
    userBandModifiedEvent(value0);
  }

  public delegate void UserBandSelectedEventHandler(DB_DEV_Config ub);

  public event CUbEditor.UserBandSelectedEventHandler UserBandSelected;

  protected void raise_UserBandSelected(DB_DEV_Config value0)
  {
    CUbEditor.UserBandSelectedEventHandler userBandSelectedEvent = this.UserBandSelected;
    if (userBandSelectedEvent == null)
      return;
    userBandSelectedEvent(value0);
  }

  private int iSelectedUb;
  private Panel m_panel;
  private ValueType m_pt;
  /// <summary>
  /// Press position, non-null only while a drag that began on a band is in progress; mouse up and
  /// mouse leave reset it.
  /// </summary>
  private ValueType m_down;
  private CUbEditor.POINTER m_pointer;
  /// <summary>
  /// The selected band's frequency and bandwidth, captured at the press. Drag deltas are applied to
  /// these values, not to the current ones, so repeated moves do not accumulate.
  /// </summary>
  private int m_freq;
  private int m_bw;
  private DB_DEV_Config[] m_config;
  /// <summary>
  /// Refers to the array entry itself, so edits through it change what paint reads from m_config.
  /// </summary>
  private DB_DEV_Config m_selected;
  /// <summary>
  /// When non-zero, paint_ub and hit pass bandwidth plus this gap to Trapezoid as a second width.
  /// </summary>
  private int m_gap;
  private CDevChannel.MODE m_mode;
  private string m_en50494;
  private string m_en50607;
  private string m_en50XXX;

  public CUbEditor(CResource resource, Panel panel)
    : base(resource, panel, new CPlot.ScaleInfo(900, 50, 100, 2200), new CPlot.ScaleInfo())
  {
    this.m_panel = panel;
    this.iSelectedUb = -1;
    this.m_pointer = CUbEditor.POINTER.OUTSIDE;
    // These strings label the legend entries in dynamic mode.
    this.m_en50494 = resource.get(CResource.STRING.STANDARD_50494);
    this.m_en50607 = resource.get(CResource.STRING.STANDARD_50607);
    this.m_en50XXX = resource.get(CResource.STRING.STANDARD_50XXX);
    this.Mouse = new CPlot.MouseHandler(new MouseEventHandler(this.editor_MouseMove), new MouseEventHandler(this.editor_MouseDown), new MouseEventHandler(this.editor_MouseUp), new EventHandler(this.editor_MouseLeave));
  }

  public void setConfig(CDevChannel.MODE mode, DB_DEV_Config[] config, int gap)
  {
    // The axis range comes from the first entry's output range padded by 50 on each side, so
    // 1000..2000 gives 950..2050. An empty array keeps the previous range, and config must not be
    // null.
    if (config.Length > 0)
    {
      CPlot.ScaleInfo scaleInfoX = this.ScaleInfoX;
      scaleInfoX.min = config[0].Range.OutFreqMin - 50;
      scaleInfoX.max = config[0].Range.OutFreqMax + 50;
      this.autoscaleX();
    }
    // The selection is reset because indices referred to the previous array.
    this.iSelectedUb = -1;
    this.m_mode = mode;
    this.m_gap = gap;
    this.m_config = config;
    this.Invalidate(false);
  }

  /// <summary>
  /// Index into m_config of the highlighted band, -1 for none; a press on a band also sets it.
  /// </summary>
  public int Channelizer
  {
    get
    {
      return this.iSelectedUb;
    }
    set
    {
      this.iSelectedUb = value;
    }
  }

  protected override int zoom(int index, int step)
  {
    int index1 = step + index;
    CPlot.ScaleInfo scaleInfoX = this.ScaleInfoX;
    // Clamps the zoom index to -5..0 and picks the grid step from 1, 5, 10, 25, 50 and 100; for
    // example, 0 plus 1 stays 0 with step 100.
    if (index1 <= -5)
    {
      scaleInfoX.step = 1;
      index1 = -5;
    }
    else if (index1 == -4)
      scaleInfoX.step = 5;
    else if (index1 == -3)
      scaleInfoX.step = 10;
    else if (index1 == -2)
      scaleInfoX.step = 25;
    else if (index1 == -1)
      scaleInfoX.step = 50;
    else if (index1 >= 0)
    {
      scaleInfoX.step = 100;
      index1 = 0;
    }
    this.Invalidate(false);
    return index1;
  }

  [System.Runtime.CompilerServices.IndexerName("UbBrush")]
  private Brush this[DB_DEV_Config cfg]
  {
    get
    {
      // The standard's colour wins, then the polarization colour, and purple when neither matches.
      Brush ubBrush = this[cfg._Standard];
      if (ubBrush != null)
        return ubBrush;
      Brush brush = this[cfg.Polarization];
      if (brush != null)
        return brush;
      return (Brush) new SolidBrush(Color.Purple);
    }
  }

  [System.Runtime.CompilerServices.IndexerName("UbBrush")]
  private Brush this[POLARIZATION polarization]
  {
    get
    {
      Brush brush = (Brush) null;
      switch (polarization)
      {
        case POLARIZATION.VERTICAL:
          brush = (Brush) new SolidBrush(Color.FromArgb(224, 247, 172, 0));
          break;
        case POLARIZATION.HORIZONTAL:
          brush = (Brush) new SolidBrush(Color.FromArgb(224, 60, 218, 236));
          break;
      }
      return brush;
    }
  }

  [System.Runtime.CompilerServices.IndexerName("UbBrush")]
  private Brush this[STANDARD standard]
  {
    get
    {
      // EN50494 and EN50607 reuse the vertical and horizontal colours, and all three match the
      // legend entries drawn in paint.
      Brush brush = (Brush) null;
      switch (standard)
      {
        case STANDARD.EN50494:
          brush = (Brush) new SolidBrush(Color.FromArgb(224, 247, 172, 0));
          break;
        case STANDARD.EN50607:
          brush = (Brush) new SolidBrush(Color.FromArgb(224, 60, 218, 236));
          break;
        case STANDARD.EN50XXX:
          brush = (Brush) new SolidBrush(Color.FromArgb(224, 85, 226, 69));
          break;
      }
      return brush;
    }
  }

  protected override void paint(Graphics g, RectangleF area)
  {
    g.Clear(Color.White);
    this.paint_grid(true, false);
    if (this.m_config != null)
    {
      for (int i = 0; i < this.m_config.Length; ++i)
      {
        DB_DEV_Config cfg = this.m_config[i];
        this.paint_ub(g, ref area, this[cfg], cfg, i == this.iSelectedUb ? Color.Red : Color.Black);
      }
    }
    // The legend appears only in dynamic mode.
    if (this.m_mode == CDevChannel.MODE.DYNAMIC)
    {
      this.paint_legend(new CPlot.Legend[] {
        new CPlot.Legend(CPlot.Legend.Shape.Rectangle, Color.FromArgb(224, 247, 172, 0), this.m_en50494),
        new CPlot.Legend(CPlot.Legend.Shape.Rectangle, Color.FromArgb(224, 60, 218, 236), this.m_en50607),
        new CPlot.Legend(CPlot.Legend.Shape.Rectangle, Color.FromArgb(224, 85, 226, 69), this.m_en50XXX) });
    }
    if (this.m_pt != null)
      this.paint_coordinates(base[((PointF) this.m_pt).X] + " MHz");
  }

  /// <summary>
  /// Same footprint as paint_ub draws, so a press hits what is shown.
  /// </summary>
  private CUbEditor.POINTER hit(DB_DEV_Config cfg, float X, float Y)
  {
    PointF[] trapezoid = this.m_gap != 0 ?
      this.Trapezoid((float) cfg.Frequency, cfg.Bandwidth, cfg.Bandwidth + this.m_gap, true) :
      this.Trapezoid((float) cfg.Frequency, cfg.Bandwidth, true);
    return this.Intersection(trapezoid, X, Y);
  }

  private void editor_MouseDown(object sender, MouseEventArgs e)
  {
    if (this.m_config == null)
      return;
    // A press on a band selects it; dragging then moves its frequency (top) or its bandwidth
    // (flanks) from the values it had at the press.
    for (int i = 0; i < this.m_config.Length; ++i)
    {
      // Bands are tested in array order and the first hit wins, so where bands overlap the lower
      // index is picked. A press on empty space keeps the current selection.
      CUbEditor.POINTER pointer = this.hit(this.m_config[i], (float) e.X, (float) e.Y);
      if (pointer != CUbEditor.POINTER.OUTSIDE)
      {
        this.iSelectedUb = i;
        this.m_selected = this.m_config[i];
        this.m_pointer = pointer;
        this.m_down = (ValueType) new PointF((float) e.X, (float) e.Y);
        this.m_freq = (int) this.m_selected.Frequency;
        this.m_bw = this.m_selected.Bandwidth;
        this.raise_UserBandSelected(this.m_selected);
        this.Invalidate(false);
        return;
      }
    }
  }

  private void editor_MouseMove(object sender, MouseEventArgs e)
  {
    this.m_pt = (ValueType) new PointF((float) e.X, (float) e.Y);
    if (this.m_down != null && this.m_selected != null)
    {
      // The distance is measured in axis units from the press point, through the base indexer, not
      // from the previous move.
      int delta = base[(float) e.X] - base[((PointF) this.m_down).X];
      switch (this.m_pointer)
      {
        case CUbEditor.POINTER.CENTER:
          this.m_selected.Frequency = (decimal) (this.m_freq + delta);
          break;
        case CUbEditor.POINTER.LEFT:
          // The band stays centred on its frequency, so a flank drag changes the width by twice
          // the distance. Dragging the left flank 5 units left gives delta -5 and a bandwidth of
          // m_bw + 10.
          this.m_selected.Bandwidth = this.m_bw - 2 * delta;
          break;
        case CUbEditor.POINTER.RIGHT:
          this.m_selected.Bandwidth = this.m_bw + 2 * delta;
          break;
      }
      // Raised on every move during a drag, not only on release.
      this.raise_UserBandModified(this.m_selected);
    }
    else if (this.m_config != null)
    {
      CUbEditor.POINTER pointer = CUbEditor.POINTER.OUTSIDE;
      // The loop stops at the first band hit; the cursor becomes Hand over a band's top part and
      // SizeWE over a flank.
      for (int i = 0; i < this.m_config.Length && pointer == CUbEditor.POINTER.OUTSIDE; ++i)
        pointer = this.hit(this.m_config[i], (float) e.X, (float) e.Y);
      this.Cursor = pointer == CUbEditor.POINTER.CENTER ? Cursors.Hand :
        (pointer == CUbEditor.POINTER.OUTSIDE ? Cursors.Default : Cursors.SizeWE);
    }
    this.Invalidate(false);
  }

  private void editor_MouseUp(object sender, MouseEventArgs e)
  {
    // Ends the drag; the selection and m_selected remain.
    this.m_down = (ValueType) null;
    this.Invalidate(false);
  }

  private void editor_MouseLeave(object sender, EventArgs e)
  {
    this.m_pt = (ValueType) null;
    // Leaving also ends any drag in progress.
    this.m_down = (ValueType) null;
    this.Invalidate(false);
  }

  private CUbEditor.POINTER Intersection(PointF[] trapezoid, float X, float Y)
  {
    // Tests the trapezoid's bounding box, with the top (point 1) above the base (point 0), as for
    // bands drawn above the axis. Inside it, X up to the top-left corner is LEFT and X from the
    // top-right corner on is RIGHT. With X bounds 100, 110, 150 and 160, a press at 105 is LEFT,
    // 130 is CENTER and 155 is RIGHT; corners outside the slanted flanks still count.
    if ((double) Y >= (double) trapezoid[1].Y && (double) Y <= (double) trapezoid[0].Y)
    {
      if ((double) X >= (double) trapezoid[0].X && (double) X <= (double) trapezoid[3].X)
      {
        if ((double) X <= (double) trapezoid[1].X)
          return CUbEditor.POINTER.LEFT;
        if ((double) X >= (double) trapezoid[2].X)
          return CUbEditor.POINTER.RIGHT;
        return CUbEditor.POINTER.CENTER;
      }
      return CUbEditor.POINTER.OUTSIDE;
    }
    return CUbEditor.POINTER.OUTSIDE;
  }

  private void paint_ub(Graphics g, ref RectangleF area, Brush brush, DB_DEV_Config cfg, Color color)
  {
    int num;
    float outFreq;
    PointF[] trapezoid;
    if (this.m_gap != 0)
    {
      num = cfg.Bandwidth + this.m_gap;
      int bandwidth = cfg.Bandwidth;
      outFreq = (float) cfg.Frequency;
      trapezoid = this.Trapezoid(outFreq, bandwidth, num, true);
    }
    else
    {
      num = cfg.Bandwidth;
      outFreq = (float) cfg.Frequency;
      trapezoid = this.Trapezoid(outFreq, num, true);
    }
    this.m_pen.Color = Color.Black;
    this.m_pen.Width = 1f;
    g.FillPolygon(brush, trapezoid);
    g.DrawLines(this.m_pen, trapezoid);
    this.m_pen.Color = Color.LightGray;
    this.m_pen.Width = 3f;
    float num1 = (float) (((double) trapezoid[1].X + (double) trapezoid[2].X) * 0.5);
    g.DrawLine(this.m_pen, num1, trapezoid[1].Y - 4f, num1, trapezoid[0].Y);
    // Centre alignment with far line alignment places each string's bottom centre at the given
    // point, so the labels stack upward from 4 px above the top edge.
    this.m_format.Alignment = StringAlignment.Center;
    this.m_format.LineAlignment = StringAlignment.Far;
    if (this.m_mode == CDevChannel.MODE.DYNAMIC)
    {
      // Dynamic mode stacks three lines: the channelizer two font heights up, EN50494 one up and
      // EN50607 lowest, each in its standard's colour. Otherwise the channelizer sits above the
      // transponder.
      g.DrawString(cfg.Channelizer, (Font) this.m_bold, (Brush) new SolidBrush(color), num1, (float) ((double) trapezoid[1].Y - 4.0 - (double) (this.m_font.Height << 1)), this.m_format);
      g.DrawString(cfg.EN50494, this.m_font, this[STANDARD.EN50494], num1, (float) ((double) trapezoid[1].Y - 4.0 - (double) this.m_font.Height), this.m_format);
      g.DrawString(cfg.EN50607, this.m_font, this[STANDARD.EN50607], num1, (float) ((double) trapezoid[1].Y - 4.0 - 0.0), this.m_format);
    }
    else
    {
      g.DrawString(cfg.Channelizer, (Font) this.m_bold, (Brush) new SolidBrush(color), num1, (float) ((double) trapezoid[1].Y - 4.0 - (double) this.m_font.Height), this.m_format);
      g.DrawString(cfg.Transponder.ToString(), this.m_font, (Brush) new SolidBrush(Color.Black), num1, (float) ((double) trapezoid[1].Y - 4.0 - 0.0), this.m_format);
    }
  }

  /// <summary>
  /// The part of a band trapezoid a point falls on, as returned by Intersection; OUTSIDE is a miss.
  /// </summary>
  private enum POINTER
  {
    CENTER,
    LEFT,
    RIGHT,
    OUTSIDE,
  }
}

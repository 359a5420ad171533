/*
 * Draws a frequency axis with a satellite's reference transponders as trapezoids, then overlays
 * the user bands of the device configuration that belong to the current position. Database
 * supplies the transponder list, Position sets the position filter, setConfig supplies the bands
 * and Channelizer picks the highlighted band; setters that change the picture call Invalidate so
 * paint redraws. paint draws transponders first, bands over them, and the frequency under the
 * pointer last, which the mouse handlers keep up to date.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

class CTpEditor : CPlot
{
  /// <summary>
  /// Index into the m_cfg array of the highlighted band, not into m_tp; -1 highlights none.
  /// </summary>
  private int iSelectedTp;
  private DB_Ref_Transponder[] m_tp;
  private DB_DEV_Config[] m_cfg;
  private POSITION m_position;
  /// <summary>
  /// Last pointer position as a boxed PointF, so null can mean the pointer is outside and no
  /// frequency readout is drawn.
  /// </summary>
  private ValueType m_pt;

  public CTpEditor(CResource resource, Panel panel)
    : base(resource, panel, new CPlot.ScaleInfo(10700, 50, 100, 12900), new CPlot.ScaleInfo())
  {
    this.iSelectedTp = -1;
    this.m_position = POSITION.A;
    // Vertical transponders are drawn above the axis and horizontal ones below it.
    this.Layout = CPlot.GRID.CENTER;
    this.Mouse = new CPlot.MouseHandler(new MouseEventHandler(this.editor_MouseMove), new MouseEventHandler(this.editor_MouseDown), new MouseEventHandler(this.editor_MouseUp), new EventHandler(this.editor_MouseLeave));
  }

  public int Channelizer
  {
    get
    {
      return iSelectedTp;
    }
    set
    {
      this.iSelectedTp = value;
    }
  }

  public DB_Ref_Entry Database
  {
    set
    {
      // A null entry, or one without transponders, leaves the previous list and the drawing
      // unchanged.
      if (value != null)
      {
        DB_Ref_Transponder[] transponders = value.Transponders;
        if (transponders != null)
        {
          this.m_tp = transponders;
          this.Invalidate(false);
        }
      }
    }
  }

  public POSITION Position
  {
    set
    {
      // Repaints only on a real change; the position filters which bands paint shows.
      if (this.m_position == value)
        return;
      this.m_position = value;
      this.Invalidate(false);
    }
  }

  public void setConfig(CDevChannel.MODE mode, DB_DEV_Config[] config, int gap)
  {
    this.m_cfg = config;
  }

  protected override int zoom(int index, int step)
  {
    int index1 = step + index;
    CPlot.ScaleInfo scaleInfoX = this.ScaleInfoX;
    // The zoom index is clamped to -5..0 and maps to grid steps 1, 5, 10, 25, 50 and 100; for
    // example, index -1 with step -2 gives -3 and a step of 10. The clamped index is returned so
    // the caller stays in range.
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

  private void paint_tp(Graphics g, ref RectangleF area, PointF[] trapezoid, Brush brush)
  {
    // Colour and width are set before each use because m_pen is shared with paint_ub.
    this.m_pen.Color = Color.Black;
    this.m_pen.Width = 1f;
    g.FillPolygon(brush, trapezoid);
    g.DrawLines(this.m_pen, trapezoid);
    this.m_pen.Color = Color.LightGray;
    this.m_pen.Width = 3f;
    // The centre marker runs from the middle of the top edge to the base. It starts 4 px beyond
    // the top: upward when the trapezoid lies above the axis (base Y greater than top Y), downward
    // when it lies below.
    float num1 = (float) (((double) trapezoid[1].X + (double) trapezoid[2].X) * 0.5);
    float Y = trapezoid[0].Y;
    g.DrawLine(this.m_pen, num1, (float) ((double) trapezoid[1].Y + (double) ((double) trapezoid[0].Y > (double) trapezoid[1].Y ? -4 : 4)), num1, Y);
  }

  private void paint_ub(Graphics g, ref RectangleF area, Color color, DB_DEV_Config cfg, bool fill)
  {
    bool vertical = cfg.Polarization == POLARIZATION.VERTICAL;
    decimal transponder = cfg.Transponder;
    PointF[] trapezoid = this.Trapezoid((float) transponder, cfg.Bandwidth, vertical);
    this.m_pen.Color = color;
    this.m_pen.Width = 2f;
    RectangleF rect = new RectangleF();
    float x1 = trapezoid[0].X;
    float x2 = trapezoid[3].X;
    float y;
    float num;
    // The bracket line sits 10 px beyond the trapezoid top, above it for vertical bands and below
    // for horizontal ones. The label goes 2 px above the bracket or 14 px below it, and rect spans
    // from the bracket to the base.
    if (vertical)
    {
      y = trapezoid[1].Y - 10f;
      num = y - 2f;
      RectangleF rectangleF = new RectangleF(x1, y, (float) ((double) x2 - (double) x1), (float) ((double) trapezoid[0].Y - (double) y));
      rect = rectangleF;
    }
    else
    {
      y = trapezoid[1].Y + 10f;
      num = (float) ((double) y + 14.0);
      RectangleF rectangleF = new RectangleF(x1, trapezoid[0].Y, (float) ((double) x2 - (double) x1), (float) ((double) y - (double) trapezoid[0].Y));
      rect = rectangleF;
    }
    if (fill)
      g.FillRectangle((Brush) new SolidBrush(Color.FromArgb(color.ToArgb() & int.MaxValue)), rect);
    double num2 = (double) y + 0.0;
    g.DrawLine(this.m_pen, x1, (float) num2, x2, (float) num2);
    this.m_pen.Width = 1f;
    // Because m_pen is shared, the dash style is set back to solid right after these two lines so
    // later strokes are not dashed.
    this.m_pen.DashStyle = DashStyle.Dash;
    g.DrawLine(this.m_pen, x1, y, x1, trapezoid[0].Y);
    g.DrawLine(this.m_pen, x2, y, x2, trapezoid[0].Y);
    this.m_pen.DashStyle = DashStyle.Solid;
    g.DrawString(cfg.Channelizer, (Font) this.m_bold, (Brush) new SolidBrush(color), (float) (((double) x2 + (double) x1) * 0.5), num, this.m_format);
  }

  protected override void paint(Graphics g, RectangleF area)
  {
    g.Clear(Color.White);
    this.paint_grid(true, false);
    if (this.m_tp != null)
    {
      for (int i = 0; i < this.m_tp.Length; ++i)
      {
        DB_Ref_Transponder tp = this.m_tp[i];
        bool vertical = tp.Polarization == POLARIZATION.VERTICAL;
        Brush brush = (Brush) new SolidBrush(vertical ? Color.FromArgb(224, 247, 172, 0) : Color.FromArgb(224, 60, 218, 236));
        this.paint_tp(g, ref area, this.Trapezoid((float) tp.Frequency, tp.Top, tp.Bottom, vertical), brush);
      }
    }
    // The user bands on the selected satellite, the selected one filled.
    if (this.m_cfg != null)
    {
      for (int i = 0; i < this.m_cfg.Length; ++i)
      {
        // Only bands whose Position matches m_position are drawn, but i stays the index in the
        // whole array so it can be compared with iSelectedTp.
        if (this.m_cfg[i].Position == this.m_position)
          this.paint_ub(g, ref area, i == this.iSelectedTp ? Color.Red : Color.Black, this.m_cfg[i], i == this.iSelectedTp);
      }
    }
    // Drawn last so the readout lies over everything; the base indexer turns the pointer X into
    // the axis value shown in MHz.
    if (this.m_pt != null)
      this.paint_coordinates(base[((PointF) this.m_pt).X] + " MHz");
  }

  private void editor_MouseMove(object sender, MouseEventArgs e)
  {
    // Repaints on every move so the readout follows the pointer.
    this.m_pt = (ValueType) new PointF((float) e.X, (float) e.Y);
    this.Invalidate(false);
  }

  private void editor_MouseDown(object sender, MouseEventArgs e)
  {
  }

  private void editor_MouseUp(object sender, MouseEventArgs e)
  {
  }

  private void editor_MouseLeave(object sender, EventArgs e)
  {
    // Clearing the point hides the readout after the pointer has left.
    this.m_pt = (ValueType) null;
    this.Invalidate(false);
  }
}

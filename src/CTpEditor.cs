using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

class CTpEditor : CPlot
{
  private int iSelectedTp;
  private DB_Ref_Transponder[] m_tp;
  private DB_DEV_Config[] m_cfg;
  private POSITION m_position;
  private ValueType m_pt;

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

  /// <summary>
  /// Repaints only on an actual change.
  /// </summary>
  public POSITION Position
  {
    set
    {
      if (this.m_position == value)
        return;
      this.m_position = value;
      this.Invalidate(false);
    }
  }

  /// <summary>
  /// Only the config array is kept; mode and gap are not used by this editor.
  /// </summary>
  public void setConfig(CDevChannel.MODE mode, DB_DEV_Config[] config, int gap)
  {
    this.m_cfg = config;
  }

  /// <summary>
  /// Same zoom ladder as the user band editor: index clamped to -5..0, step from 1 to 100.
  /// </summary>
  protected override int zoom(int index, int step)
  {
    int index1 = step + index;
    CPlot.ScaleInfo scaleInfoX = this.ScaleInfoX;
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
    this.m_pen.Color = Color.Black;
    this.m_pen.Width = 1f;
    g.FillPolygon(brush, trapezoid);
    g.DrawLines(this.m_pen, trapezoid);
    this.m_pen.Color = Color.LightGray;
    this.m_pen.Width = 3f;
    float num1 = (float) (((double) trapezoid[1].X + (double) trapezoid[2].X) * 0.5);
    float Y = trapezoid[0].Y;
    // The marker's overhang follows the trapezoid's orientation: 4 toward the top edge whether it
    // points up or down.
    g.DrawLine(this.m_pen, num1, (float) ((double) trapezoid[1].Y + (double) ((double) trapezoid[0].Y > (double) trapezoid[1].Y ? -4 : 4)), num1, Y);
  }

  private void paint_ub(Graphics g, ref RectangleF area, Color color, DB_DEV_Config cfg, bool fill)
  {
    // Vertical bands are marked above the transponder and the others below, so both polarisations
    // can be shown on one axis.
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
    if (vertical)
    {
      y = trapezoid[1].Y - 10f;
      // The label sits 2 above the marker line when above, and 14 below it when below, to clear
      // the text height.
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
    this.m_pen.DashStyle = DashStyle.Dash;
    g.DrawLine(this.m_pen, x1, y, x1, trapezoid[0].Y);
    g.DrawLine(this.m_pen, x2, y, x2, trapezoid[0].Y);
    // The pen is shared, so the dash style is restored before other drawing uses it.
    this.m_pen.DashStyle = DashStyle.Solid;
    g.DrawString(cfg.Channelizer, (Font) this.m_bold, (Brush) new SolidBrush(color), (float) (((double) x2 + (double) x1) * 0.5), num, this.m_format);
  }

  private void editor_MouseDown(object sender, MouseEventArgs e)
  {
  }

  private void editor_MouseUp(object sender, MouseEventArgs e)
  {
  }

  private void editor_MouseLeave(object sender, EventArgs e)
  {
    this.m_pt = (ValueType) null;
    this.Invalidate(false);
  }
}

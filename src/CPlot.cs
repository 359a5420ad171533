/*
 * Draws a scrollable, zoomable chart inside a host panel. The constructor fills the panel with
 * zoom buttons, a horizontal scroll bar and a double-buffered view, and wires their events to this
 * class. Each repaint goes through onPaint, which does four things: it reallocates the off-screen
 * buffer and plot rectangle when the view size changed, derives the horizontal scroll shift, calls
 * the virtual paint and copies the buffer to the screen. The two scale records map data values to
 * pixels, and the protected helpers draw grid, legend, markers and text into that shared buffer
 * with one shared pen and string format.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

public class CPlot : IDisposable
{
	/// <summary>
	/// Shares its name with the Windows Forms delegate, so the constructor must qualify that one
	/// fully when hooking the view's Paint event.
	/// </summary>
	public delegate void PaintEventHandler(Graphics g, RectangleF area);
	public delegate int ZoomEventHandler(int index, int step);
	
	protected event PaintEventHandler Paint;
	private GRID m_layout;
	
	/// <summary>
	/// paint_grid and paint_legend change this pen's width and color and leave them changed, so
	/// paint_pixel and later drawing use whatever setting was left.
	/// </summary>
	protected Pen m_pen;
	
	protected Font m_font;
	protected Font m_bold;
	
	/// <summary>
	/// Each text helper sets both alignments before drawing, because the previous helper left its
	/// own.
	/// </summary>
	protected StringFormat m_format;
	
	private Panel m_view;
	private Button m_zoomIn;
	private Button m_zoomOut;
	private HScrollBar m_hScrollBar;
	
	private BufferedGraphicsContext m_bufGfxMgr;
	/// <summary>
	/// Null until the first paint allocates it, so the drawing helpers only work during or after a
	/// paint.
	/// </summary>
	private BufferedGraphics m_bufGfx;

	/// <summary>
	/// Size the buffer was allocated for; -1 matches no real size, so the next paint reallocates
	/// the buffer and recomputes m_rect.
	/// </summary>
	private int m_width;
	private int m_height;
	/// <summary>
	/// Empty until the first paint, then refreshed only when the view size changes.
	/// </summary>
	private RectangleF m_rect = new RectangleF();

	private int m_scale = 0;
	private float m_scrollX;
	/// <summary>
	/// Pixel shift added to x positions, set in onPaint and zero when the data fits the plot area.
	/// </summary>
	private float m_translateX;
	
	/// <summary>
	/// Copies the event to a local before the null test, so the delegate invoked is the one tested.
	/// </summary>
	protected void raise_Paint(Graphics g, RectangleF area)
	{
		PaintEventHandler handler = Paint;
		
		if (handler != null)
		{
			handler(g, area);
		}
	}
	
	protected GRID Layout
	{
		get
		{
			return m_layout;
		}
		set
		{
			m_layout = value;
		}
	}
	
	/// <summary>
	/// With CENTER the axis sits midway: top 10 and bottom 110 give y = 60.
	/// </summary>
	protected PointF GridOrigin
	{
		get
		{
			float x = m_rect.Left;
			float y = m_rect.Bottom;
			
			if (Layout == GRID.CENTER)
			{
				double height = m_rect.Bottom - m_rect.Top;
				
				y = (float)(m_rect.Top + height * .5);
			}
			
			return new PointF(x, y);
		}
	}
	
	/// <summary>
	/// With min 0, graduation 20, step 5 and left 40, value 10 maps to 10*20/5+40 = 80; the scroll
	/// shift is not included, so callers add TranslateX.
	/// </summary>
	protected float get_PixelX(float value)
	{
		return (float)((value - (float)m_scaleInfo_x.min) * (float)m_scaleInfo_x.graduation / (float)m_scaleInfo_x.step + m_rect.Left);
	}

	/// <summary>
	/// Y grows upward from the bottom edge: min 0, graduation 30, step 10, bottom 300 map value 20
	/// to 300-60 = 240.
	/// </summary>
	protected float get_PixelY(float value)
	{
		return (float)(m_rect.Bottom - (value - (float)m_scaleInfo_y.min) * (float)m_scaleInfo_y.graduation / (float)m_scaleInfo_y.step);
	}

	/// <summary>
	/// Reverses get_PixelX, including the scroll shift, in integer arithmetic: with left 50, shift
	/// 0, step 10, graduation 20 and min 0, pixel 150 gives 100*10/20 = 50, with fractions
	/// truncated.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("CoordinateX")]
	protected int this[float index]
	{
		get
		{
			return (int)(index - m_rect.Left - m_translateX) * m_scaleInfo_x.step / m_scaleInfo_x.graduation + m_scaleInfo_x.min; 
		}
	}
	
	protected float TranslateX
	{
		get
		{
			return m_translateX;
		}
	}

	protected ScaleInfo ScaleInfoX
	{
		get
		{
			return m_scaleInfo_x;
		}
	}
	
	protected ScaleInfo ScaleInfoY
	{
		get
		{
			return m_scaleInfo_y;
		}
	}
	
	protected RectangleF Rectangle
	{
		get
		{
			return m_rect;
		}
	}
	
	/// <summary>
	/// Each set adds the non-null handlers to the view's events and removes none, so setting it
	/// twice subscribes twice.
	/// </summary>
	protected MouseHandler Mouse
	{
		set
		{
			if (value.Move != null)
			{
				m_view.MouseMove += value.Move;
			}
			
			if (value.Down != null)
			{
				m_view.MouseDown += value.Down;
			}
			
			if (value.Up != null)
			{
				m_view.MouseUp += value.Up;
			}
			
			if (value.Leave != null)
			{
				m_view.MouseLeave += value.Leave;
			}
		}
	}
	
	/// <summary>
	/// Sets the cursor of the drawing view only, not of the buttons or scroll bar.
	/// </summary>
	protected Cursor Cursor
	{
		set
		{
			m_view.Cursor = value;
		}
	}
	
	private ScaleInfo m_scaleInfo_x;
	private ScaleInfo m_scaleInfo_y;
    
    /// <summary>
    /// graduation is the pixel length of one step and step is the data distance between ticks. The
    /// constructor takes its values in the order min, graduation, step, max.
    /// </summary>
    public class ScaleInfo
    {
    	public int min;
    	public int max;
    	public int graduation;
    	public int step;

        public ScaleInfo(int min, int graduation, int step, int max)
        {
        	this.min = min;
        	this.max = max;
        	this.graduation = graduation;
        	this.step = step;
        }
        
        /// <summary>
        /// A zero graduation makes paint_grid skip that axis's ticks and labels.
        /// </summary>
        public ScaleInfo()
        {
        	min = 0;
        	max = 1;
        	graduation = 0;
        	step = 1;
        }
    }
    
    protected class MouseHandler
    {
    	public System.Windows.Forms.MouseEventHandler Move;
    	public System.Windows.Forms.MouseEventHandler Down;
    	public System.Windows.Forms.MouseEventHandler Up;
    	public System.EventHandler Leave;

        public MouseHandler(System.Windows.Forms.MouseEventHandler move, System.Windows.Forms.MouseEventHandler down, System.Windows.Forms.MouseEventHandler up, System.EventHandler leave)
        {
            Move = move;
            Down = down;
            Up = up;
            Leave = leave;
        }
    }

	protected enum GRID
	{
		BOTTOM,
		CENTER
	}
	
	protected class Legend
	{
		public enum Shape
		{
			Line,
			Rectangle,
			Symbol
		}
		
		public Shape shape;
		public Color color;
		public string name;

        public Legend(Shape shape, Color color, string name)
        {
            this.shape = shape;
            this.color = color;
            this.name = name;
        }
    }

	/// <summary>
	/// The two ScaleInfo objects are kept by reference, so the autoscale methods change the
	/// caller's objects.
	/// </summary>
	public CPlot(CResource resource, Panel panel, ScaleInfo x, ScaleInfo y)
	{
		m_scaleInfo_x = x;
		m_scaleInfo_y = y;
		
		m_bufGfxMgr = BufferedGraphicsManager.Current;
		
		m_zoomIn = new Button();
		m_zoomOut = new Button();
		m_hScrollBar = new HScrollBar();
		m_view = new CDoubleBufferedPanel();
		
		// The bottom 25 pixels hold the 23-pixel buttons and scroll bar, and the view takes the
		// rest; the anchors keep that strip at the bottom as the panel resizes.
		int top = panel.Height - 25;

		m_zoomIn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		m_zoomIn.Location = new Point(5, top);
		m_zoomIn.Size = new Size(25, 23);
		m_zoomIn.UseVisualStyleBackColor = true;
		m_zoomIn.Image = resource.get(CResource.ICON.ZOOM_IN);
		m_zoomIn.Text = null;
		m_zoomIn.Click += new EventHandler(this.button_zoom_in_Click);
		
		m_zoomOut.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		m_zoomOut.Location = new Point(35, top);
		m_zoomOut.Size = new Size(25, 23);
		m_zoomOut.UseVisualStyleBackColor = true;
		m_zoomOut.Image = resource.get(CResource.ICON.ZOOM_OUT);
		m_zoomOut.Text = null;
		m_zoomOut.Click += new EventHandler(this.button_zoom_out_Click);
		
		m_hScrollBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		m_hScrollBar.Location = new Point(65, top);
		m_hScrollBar.Size = new Size(panel.Width - 65, 23);
		m_hScrollBar.Scroll += new ScrollEventHandler(this.hScrollBar_Scroll);
		
		m_view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		m_view.Location = new Point(0, 0);
		m_view.Size = new Size(panel.Width, top);

		panel.Controls.Add(m_zoomIn);
		panel.Controls.Add(m_zoomOut);
		panel.Controls.Add(m_hScrollBar);
		panel.Controls.Add(m_view);
		
		m_width = -1;
		m_height = -1;
		
		m_pen = new Pen(Color.Black);
		m_font = new Font("arial", 8, FontStyle.Regular);
		m_bold = new Font("arial", 8, FontStyle.Bold);

		m_format = new StringFormat();
		m_view.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaint);
	}
	
	/// <summary>
	/// The field keeps pointing at the disposed buffer, so the cached size must be reset or a paint
	/// must reallocate before it is drawn on again.
	/// </summary>
	private void clearBuffer()
	{
		BufferedGraphics bufGfx = m_bufGfx;
		
		if (bufGfx != null)
		{
			bufGfx.Dispose();
		}
	}

	public void Invalidate()
	{
		Invalidate(false);
	}
	
	/// <summary>
	/// Passing true resets the cached size, so the repaint recomputes m_rect and reallocates the
	/// buffer even at an unchanged size.
	/// </summary>
	public void Invalidate(bool force)
	{
		if (force)
		{
			m_width = -1;
			m_height = -1;
		}
		
		m_view.Invalidate();
	}

	/// <summary>
	/// First sets min rounded toward zero to a multiple of graduationX, e.g. 23 with 10 gives 20,
	/// and keeps the given graduation and step as the fallback. Before the first paint m_rect is
	/// empty, every candidate is zero and that fallback stays.
	/// </summary>
	protected void autoscaleX(int graduationX, int stepX, int min, int max)
	{
		m_scaleInfo_x.min = min / graduationX * graduationX;
		
		m_scaleInfo_x.graduation = graduationX;
		m_scaleInfo_x.step = stepX;
		
		// Widens an empty range to one unit so the divisor below is never zero.
		if (max == min)
		{
			max = min + 1;
		}

		// Takes the smallest step whose graduation reaches graduationX: width 400, range 0–20 and
		// stepX 5 give 400/100*5 = 20 at step 1.
		for (int step = 1; step <= stepX; step++)
		{
			int graduation = (int)m_rect.Width * step / ((max - min) * stepX) * stepX;
			
			if (graduation >= graduationX && graduation != 0)
			{
				m_scaleInfo_x.min = min;
				m_scaleInfo_x.graduation = graduation;
				m_scaleInfo_x.step = step;
				
				return;
			}
		}
	}
	
	/// <summary>
	/// Resets the zoom level through zoom(0, 0), then makes graduation at least large enough for
	/// the range to fill the plot width.
	/// </summary>
	public void autoscaleX()
	{
		m_scale = zoom(0, 0);
	
		// This is the same object as the field, so the change below takes effect in place.
		ScaleInfo scaleInfo = m_scaleInfo_x;
		
		int rectWidth = Module1.plotArea(m_view).Width;
		
		int max = scaleInfo.max;
		int min = scaleInfo.min;
		
		if (max > min)
		{
			// Width 600, step 10 and range 0–300 give 600*10/300 = 20 pixels per step.
			int graduation = rectWidth * scaleInfo.step / (max - min);
			
			if (scaleInfo.graduation < graduation)
			{
				scaleInfo.graduation = (int)graduation;
			}
		}
		
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Same procedure as autoscaleX on the vertical axis, sized from m_rect.Height.
	/// </summary>
	protected void autoscaleY(int graduationY, int stepY, int min, int max)
	{
		m_scaleInfo_y.min = min / graduationY * graduationY;
		
		m_scaleInfo_y.graduation = graduationY;
		m_scaleInfo_y.step = stepY;
		
		if (max == min)
		{
			max = min + 1;
		}

		for (int step = 1; step <= stepY; step++)
		{
			int graduation = (int)m_rect.Height * step / ((max - min) * stepY) * stepY;
			
			if (graduation >= graduationY && graduation != 0)
			{
				m_scaleInfo_y.min = min;
				m_scaleInfo_y.graduation = graduation;
				m_scaleInfo_y.step = step;
				
				return;
			}
		}
	}

	/// <summary>
	/// Draws a 7-pixel plus sign centered on the point.
	/// </summary>
	protected void paint_pixel(float x, float y)
	{
		m_bufGfx.Graphics.DrawLine(m_pen, x - 3, y, x + 3, y);
		m_bufGfx.Graphics.DrawLine(m_pen, x, y - 3, x, y + 3);
	}

	protected void paint_coordinates(string coordinates)
	{
		m_format.Alignment = StringAlignment.Near;
		m_format.LineAlignment = StringAlignment.Near;
		
		m_bufGfx.Graphics.DrawString(coordinates, m_font, Brushes.Black, 0, 0, m_format);
	}

	protected void paint_grid(bool axisX, bool axisY)
	{
		PointF origin = GridOrigin;
		
		//origin lines

		m_pen.Color = Color.Black;
		m_pen.Width = 3.0f;

		m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left, origin.Y, m_rect.Right, origin.Y);
		m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left, m_rect.Top, m_rect.Left, m_rect.Bottom);
		
		m_pen.Width = 1.0f;
	
		// grid lines x
	
		if (m_scaleInfo_x.graduation != 0)
		{
			m_format.Alignment = StringAlignment.Center;
			m_format.LineAlignment = StringAlignment.Near;
	
			// Running to below max plus step still draws the max tick when max is a multiple of
			// the step.
			for (int value = m_scaleInfo_x.min; value < (m_scaleInfo_x.max + m_scaleInfo_x.step); value += m_scaleInfo_x.step)
			{
				float x = (float)(m_translateX + get_PixelX(value));
				
				// Ticks shifted left of the plot area by scrolling are skipped.
				if (x >= m_rect.Left)
				{
					//x grid coor
	
					m_bufGfx.Graphics.DrawLine(m_pen, x, origin.Y, x, origin.Y + 4);
					
					m_bufGfx.Graphics.DrawString(value.ToString(), m_font, Brushes.Gray, x, origin.Y + 4, m_format);
					
					//grid
				
					if (axisX)
					{
						m_bufGfx.Graphics.DrawLine(m_pen, x, m_rect.Bottom, x, m_rect.Top);
					}
				}
			}
		}

		// grid lines y
		
		if (m_scaleInfo_y.graduation != 0)
		{
			m_format.Alignment = StringAlignment.Far;
			m_format.LineAlignment = StringAlignment.Center;

			// Walks up one graduation at a time from the bottom edge, turning each position back
			// into a value.
			for (float y = m_rect.Bottom; y >= m_rect.Top; y -= m_scaleInfo_y.graduation)
			{
				//y grid coor
				
				m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left - 4, y, m_rect.Left, y);
				
				float value = (float)(m_scaleInfo_y.step * (m_rect.Bottom - y) / m_scaleInfo_y.graduation + m_scaleInfo_y.min);
				
				string text = value.ToString();
				
				// A value whose text contains a decimal point gets only its short tick, with no
				// label and no grid line.
				if (text.IndexOf('.') < 0)
				{
					m_bufGfx.Graphics.DrawString(text, m_font, Brushes.Gray, m_rect.Left - 4, y, m_format);
					
					//grid
	
					if (axisY)
					{
						m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left, y, m_rect.Right, y);
					}
				}
			}
		}
	}
	
	protected void paint_legend(Legend[] legend)
	{
		// The legend sits 22 pixels below the plot area, in the margin left by Module1.plotArea.
		PointF point = new PointF(m_rect.X, m_rect.Bottom + 22);
		
		m_format.Alignment = StringAlignment.Near;
		m_format.LineAlignment = StringAlignment.Center;

		// Each entry is a 20x10 swatch centered on the row, then its name, then a 20-pixel gap
		// before the next entry.
		for (int i = 0; i < legend.Length; i++)
		{
			Legend leg = legend[i];
			
			RectangleF rect = new RectangleF(point.X, point.Y - 5, 20, 10);
			
			switch (leg.shape)
			{
				case Legend.Shape.Line:
				{
					m_pen.Width = 3.0f;
					m_pen.Color = leg.color;
					
					m_bufGfx.Graphics.DrawLine(m_pen, rect.Left, rect.Top + (rect.Height * .5f), rect.Right, rect.Top + (rect.Height * .5f));
					
					break;
				}
				
				case Legend.Shape.Rectangle:
				{
					m_pen.Width = 1.0f;
					m_pen.Color = Color.Black;

					m_bufGfx.Graphics.FillRectangle(new SolidBrush(leg.color), rect);
					m_bufGfx.Graphics.DrawRectangle(m_pen, rect.X, rect.Y, rect.Width, rect.Height);
					
					break;
				}
				
				case Legend.Shape.Symbol:
				{
					m_bufGfx.Graphics.DrawString("XX", m_font, new SolidBrush(leg.color), point, m_format);
					
					break;
				}
			}
			
			point.X += rect.Width;
			
			m_bufGfx.Graphics.DrawString(leg.name, m_font, Brushes.Black, point, m_format);
			
			SizeF size = m_bufGfx.Graphics.MeasureString(leg.name, m_font, point, m_format);
			
			point.X += (float)(size.Width + 20);
		}
	}
	
	/// <summary>
	/// Hook for subclasses: takes the current level and -1 or +1 and returns the new level. The
	/// base returns the level unchanged.
	/// </summary>
	protected virtual int zoom(int index, int step)
	{
		return index;
	}
	
	/// <summary>
	/// Hook for subclasses, given the buffer's graphics and the plot area; the base draws nothing.
	/// </summary>
	protected virtual void paint(Graphics g, RectangleF area)
	{
	}

	/// <summary>
	/// The new value is divided by a fixed divisor into the factor that onPaint multiplies with the
	/// overflow.
	/// </summary>
	private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
	{
		if (e.OldValue != e.NewValue)
		{
			m_scrollX = e.NewValue / 91f;
			
			m_view.Invalidate();
		}
	}

	/// <summary>
	/// Zoom in passes -1 and zoom out passes +1; the result becomes the stored level.
	/// </summary>
	private void button_zoom_in_Click(object sender, EventArgs e)
	{
		m_scale = zoom(m_scale, -1);
	}

	private void button_zoom_out_Click(object sender, EventArgs e)
	{
		m_scale = zoom(m_scale, 1);
	}
	
	/// <summary>
	/// A band of one width: top and base are equal.
	/// </summary>
	protected PointF[] Trapezoid(float center, int width, bool up)
	{
		return Trapezoid(center, width, width, up);
	}

	/// <summary>
	/// Returns the corners base-left, top-left, top-right, base-right, with widths in data units:
	/// center 10 and bottom 4 put the base between values 8 and 12.
	/// </summary>
	protected PointF[] Trapezoid(float center, int top, int bottom, bool up)
	{
		PointF origin = GridOrigin;
		
		// The top edge lies halfway between the origin and the top (up) or the bottom of the area.
		float y = (up == true ? (float)(m_rect.Top + (origin.Y - m_rect.Top) * .5) : (float)((origin.Y + m_rect.Bottom) * .5));
		
		PointF[] points = new PointF[4];
		
		// Both edges include the scroll shift, so the shape follows scrolling like the grid.
		points[0] = new PointF((float)(get_PixelX((float)(center - bottom * .5)) + m_translateX), origin.Y);
		points[1] = new PointF((float)(get_PixelX((float)(center - top * .5)) + m_translateX), y);
		points[2] = new PointF((float)(get_PixelX((float)(center + top * .5)) + m_translateX), y);
		points[3] = new PointF((float)(get_PixelX((float)(center + bottom * .5)) + m_translateX), origin.Y);
		
		return points;
	}
	
	private void onPaint(object sender, PaintEventArgs e)
	{
		// Reallocation happens only on a size change or after a forced Invalidate, so ordinary
		// repaints reuse the buffer.
		if (m_width != m_view.Size.Width || m_height != m_view.Size.Height)
		{
			m_width = m_view.Size.Width;
			m_height = m_view.Size.Height;

			m_rect = Module1.plotArea(m_view);
			
			clearBuffer();
			
			m_bufGfx = m_bufGfxMgr.Allocate(m_view.CreateGraphics(), new Rectangle(0, 0, m_width, m_height));
			m_bufGfx.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		}
		
		// Untranslated pixel position of the last value, used to decide whether the data
		// overflows.
		float rightX = get_PixelX(m_scaleInfo_x.max);
		
		if (rightX > m_rect.Right)
		{
			m_hScrollBar.Enabled = true;
			
			// Plot width 500 and rightX 800 give a shift of -300 times the scroll factor, moving
			// content left.
			m_translateX = ((int)(m_rect.Width - rightX)) * m_scrollX;
		}
		else
		{
			m_hScrollBar.Enabled = false;
			
			m_translateX = 0;
		}

		paint(m_bufGfx.Graphics, m_rect);
		
		m_bufGfx.Render(e.Graphics);
		
		GC.KeepAlive(this);
	}
	
	#region IDisposable
	
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Only the buffer is released here; the pen, fonts, string format and controls are
			// not. The cached size is reset, so a later paint allocates a new buffer.
			clearBuffer();
			m_width = -1;
			m_height = -1;
		}
	}

	/// <summary>
	/// Runs the disposing path, then suppresses finalization of this object.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}

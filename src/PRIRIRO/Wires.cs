using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace PRIRIRO
{
	public partial class Wires : System.Windows.Forms.UserControl
	{
		protected Point startPos1;
		protected Point startPos2;
		protected Point btnPos1;
		protected Point btnPos2;
		protected int endVPos1;
		protected int endVPos2;
		protected bool leftSide1;
		protected bool leftSide2;
		protected bool singleMode;
		protected bool sharedMode;
		protected Point[] line1;
		protected Point[] line2;

		protected int tableXPos;
		protected int pictureHeight;

		protected Pen myPen = null;

		/// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public Wires()
		{
			InitializeComponent();
			
			this.SetStyle(ControlStyles.Opaque, true);
			TabStop = false;
			this.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
			tableXPos = 500;
		}
		
		public void setPictureHeight(int h)
		{
			pictureHeight=h;
		}

		#region Setting Points

		// outIdx must be 0 or 1, to indicate which output is associated with
		// these pos. Set leftSide to false when the table is on the left side
		// of PictureBox1.
		public void SetStartPoint(Point p, int outIdx, bool leftSide)
		{
            if(leftSide)
			{
				p += new Size(0, 12);
				p -= new Size(24, 0);
			}
			else
				p += new Size(24, 12);

			Point wirePos = this.Location;
			Size wireSize = this.Size;

			// Only leftward growth is handled: the control widens and shifts left, while a point
			// to the right of Location leaves the bounds unchanged.
			if (p.X != wirePos.X)
			{
				int deltaX = wirePos.X - p.X;

				if (deltaX > 0) // if the new coordinate is outside the wire boundries...
				{
					wireSize.Width += deltaX; //... extend the boundry to the right (their orig coord is still lower)
					wirePos.X = p.X; //...and set the new coordinate
				}
			}

			//If there is a new coordinate, this.size or this.location changes, otherwise they do not
			this.Location = wirePos;
			this.Size = wireSize;

			// Adjust the coordinate relative to the UC
			p.X -= this.Location.X;
			p.Y -= this.Location.Y;

			// outIdx 2 fills the first output slot like 0 and also turns on single mode.
			if (outIdx == 0 || outIdx == 2)
			{
				startPos1 = p;
				leftSide1 = leftSide;
			}

			if (outIdx == 1)
			{
				startPos2 = p;
				leftSide2 = leftSide;
			}
			else if (outIdx == 2)
			{
				singleMode = true;
			}
			
			// Calculate the button coordinates associated with this point.
			if (leftSide)
			{
				if (outIdx == 0 || outIdx == 2)
				{
					// We are going to simulate the mouse click on the button even if
					// the button doesn't actually exist, so we need the coordinates
					// of the button.
					Size sz = new Size(0, 64);
					// On the left side the start points are replaced: output 0 starts 64 above p,
					// output 1 starts 48 below it, and both button positions sit 24 to the right.
					Point p1 = p - sz;
					startPos1=p1;

					sz = new Size(24, 0);
					Point p2 = p + sz;
					btnPos1 = p2;
				}
				if (outIdx == 1)
				{
					Size sz = new Size(0, 48);
					Point p1 = p + sz;
					startPos2 = p1;

					sz = new Size(24, 0);
					Point p2 = p + sz;
					btnPos2 = p2;
				}
			}
		}

		public void SetStartPoint(Point p, int outIdx)
		{
			SetStartPoint(p, outIdx, false);
		}

		// Call SetStartPoint() first and then SetEndPoints(). If you have to call
		// SetEndPoints() only, to refresh the wire diagram, be sure to specify
		// forceUpdate as true.
		public void SetEndPoints(ControlPos ctr1, ControlPos ctr2, bool forceUpdate)
		{
			int v1, v2;
			bool update = false;

			// outIdx 1 should be the shared one.
			if (sharedMode && !singleMode)
			{
				v1 = ctr1.Location.Y + ctr1.Size.Height/5;
				v2 = ctr1.Location.Y + (ctr1.Size.Height*4)/5;
			}
			else
			{
				v1 = ctr1.Location.Y + ctr1.Size.Height/2;
				if (!singleMode)
				{
					// Avoid overwriting the 2nd output line.
					int pos = startPos2.Y - 20;
					v1 = v1 > pos ? pos : v1;
				}
				v2 = ctr2.Location.Y + ctr2.Size.Height/2;
			}

			if (v1 != endVPos1)
			{
				endVPos1 = v1;
				update = true;
			}
			if (v2 != endVPos2)
			{
				endVPos2 = v2;
				// In single mode a change to the second end point alone does not trigger a redraw.
				update = update || !singleMode;
			}

			// Refresh the diagram only when this control is visible and either of
			// the points has been changed.
			if ((update && Visible) || forceUpdate)
				Update();
		}

		public void SetSharedMode(bool set)
		{
			sharedMode = set;
		}
		
		public void Clear()
		{
			line1 = null;
			line2 = null;
			singleMode = false;
			sharedMode = false;

			// The control is moved to 100 pixels left of tableXPos with a width of 100 and hidden.
			Point p = Location;
			Size sz = Size;
			sz.Width = 100;
			p.X = tableXPos - 100;
			Visible = false;
			Size = sz;
			Location = p;
		}

		// Builds the wire of one output in this control's coordinates: from the start point to a
		// vertical run halfway to the table, then across to the table at endVPos. A left-side
		// output first leaves its button leftwards and turns to the start point.
		protected void UpdateLine(int outIdx)
		{
			Point start = (outIdx == 0) ? startPos1 : startPos2;
			Point btn = (outIdx == 0) ? btnPos1 : btnPos2;
			bool leftSide = (outIdx == 0) ? leftSide1 : leftSide2;
			// endVPos and tableXPos are in the parent's coordinates.
			int endY = ((outIdx == 0) ? endVPos1 : endVPos2) - this.Location.Y;
			int endX = tableXPos - this.Location.X;
			int midX;
			Point[] line;

			if (leftSide)
			{
				midX = (btn.X + endX) / 2;
				line = new Point[] { btn, new Point(start.X, btn.Y), start,
					new Point(midX, start.Y), new Point(midX, endY), new Point(endX, endY) };
			}
			else
			{
				midX = (start.X + endX) / 2;
				line = new Point[] { start, new Point(midX, start.Y),
					new Point(midX, endY), new Point(endX, endY) };
			}

			if (outIdx == 0)
				line1 = line;
			else
				line2 = line;
		}

		public new void Update()
		{
			UpdateLine(0);
			if (!singleMode)
				UpdateLine(1);

			Visible = true;

			// Invalidating the parent over this control's bounds repaints what lies beneath,
			// because the control is opaque and draws no background of its own. (Its Region is
			// null, which Mono's Invalidate(Region) does not accept.)
			if (Parent != null)
			{
				Parent.Invalidate(Bounds);
				Invalidate();
			}
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		protected override void OnPaint(PaintEventArgs e)
		{

			//Instead of instantiating it at InitializeComponent()
			//we make it when we actually use it. 
			if (myPen == null)
			{
				// The alpha value of 160 makes the 7-pixel lines translucent over the diagram.
				Color transColor = Color.FromArgb(160, 10, 130, 220);
				myPen = new Pen(transColor, 7);
			}

			if (line1 != null)
				e.Graphics.DrawLines(myPen, line1);
			if (line2 != null)
				e.Graphics.DrawLines(myPen, line2);
		}

		protected override CreateParams CreateParams
		{
			get 
			{ 
				CreateParams cp = base.CreateParams;
				// This extended style bit is WS_EX_TRANSPARENT, which lets windows beneath paint
				// first so that only the lines cover them.
				cp.ExStyle |= 0x20;
				return cp; 
			} 
		}
        #endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Wires
			// 
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.Location = new System.Drawing.Point(250, 70);
			this.Name = "Wires";
			this.Size = new System.Drawing.Size(250, 500);
			this.ResumeLayout(false);			
		}

	}
}

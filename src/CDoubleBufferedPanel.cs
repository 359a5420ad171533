/*
 * A Panel that paints through an off-screen buffer during WM_PAINT only.
 */
using System.Windows.Forms;

public class CDoubleBufferedPanel : Panel
{
	public CDoubleBufferedPanel()
	{
		bool flag = false;
		try
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.UpdateStyles();
			flag = true;
		}
		finally
		{
			// If setting a style throws, flag stays false and the half-built control is disposed
			// before the exception leaves the constructor.
			if (!flag)
			{
				base.Dispose(true);
			}
		}
	}
}

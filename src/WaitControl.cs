using System.Windows.Forms;

/// <summary>
/// Control the main window keeps among its children; it has no behaviour of its own.
/// </summary>
public class WaitControl : Control
{
}

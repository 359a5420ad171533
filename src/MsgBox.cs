using System.Windows.Forms;

/// <summary>
/// Yes/no question box; the box itself is Module1's.
/// </summary>
public class MsgBox
{
    public static bool askYesNo(IWin32Window owner, string text)
    {
        return Module1.askYesNo(owner, text);
    }
}

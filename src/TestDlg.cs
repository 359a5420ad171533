/*
 * Static wrappers that pass script error and message boxes and yes/no or OK/cancel questions to
 * Module1, returning the answer to a question as a bool.
 */
using System.Windows.Forms;

/// <summary>
/// Script pop ups; the boxes themselves are Module1's.
/// </summary>
public class TestDlg
{
    public static void showError(string text)
    {
        Module1.showError(text);
    }

    public static void showMessage(string text)
    {
        Module1.showMessage(text);
    }

    public static bool showQuestion(IWin32Window owner, string text)
    {
        return Module1.askYesNo(owner, text);
    }

    public static bool showConfirm(IWin32Window owner, string text)
    {
        return Module1.askOkCancel(owner, text);
    }
}

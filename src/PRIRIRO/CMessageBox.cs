using System.Windows.Forms;

namespace PRIRIRO
{
    /// <summary>
    /// Yes/no question owned by a control; the box itself is Module1's.
    /// </summary>
    public class CMessageBox
    {
        public static bool show(Control owner, string text)
        {
            return Module1.askYesNo(owner, text);
        }
    }
}

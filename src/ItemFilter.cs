/*
 * Boolean switches per message kind, such as system, user, DiSEqC and unknown, plus shrinkMemory.
 */
using System.Windows.Forms;

public struct ItemFilter
{
	public bool systemMsg;
	public bool userMsg;
	public bool en50494;
	public bool en50607;
	public bool skyMsg;
	public bool dlnb;
	public bool DiSEqC;
	public bool soldeLin;
	public bool unknownMsg;
	public bool shrinkMemory;
}

/// <summary>
/// Pairs a location with a size, both System.Drawing values.
/// </summary>
public struct ControlPos
{
	public System.Drawing.Point Location;
	public System.Drawing.Size Size;
}

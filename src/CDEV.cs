/// <summary>
/// Holds paired 16-bit low and hi values, grouped as loA and loB.
/// </summary>
internal struct LOF
{
	public ushort low;
	public ushort hi;
}

internal struct LOFs
{
	public LOF loA;
	public LOF loB;
}

// delegate
internal delegate void ProgrammerDetectionEventHandler(ProgrammerInfo pi);

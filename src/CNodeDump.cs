using System;

/// <summary>
/// Dump node: parse accepts any parameters and returns this shared instance rather than a copy.
/// </summary>
public class CNodeDump : CNode
{
	public CNodeDump(Global global) : base(global, null)
	{
	}

	public override CNode parse(String[] param)
	{
		return this;
	}

	public override void run()
	{
		dump();
	}
}

using System;

/// <summary>
/// Dump node: parse accepts any parameters and returns a new node, so every "dump" line links its own.
/// </summary>
public class CNodeDump : CNode
{
	public CNodeDump(Global global) : base(global, null)
	{
	}

	public override CNode parse(String[] param)
	{
		return new CNodeDump(this.m_global);
	}

	public override void run()
	{
		dump();
	}
}

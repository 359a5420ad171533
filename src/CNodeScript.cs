/*
 * A script-call node: parse keeps a node only if the file under the global path opens, and run
 * executes it with its own variable dictionary, copying $return back before restoring the caller's
 * dictionary.
 */
using System;
using System.IO;

public class CNodeScript : CNode
{
	private String m_filename;

	public CNodeScript(Global global) : base(global, null)
	{
		this.m_filename = null;
	}

	private CNodeScript(Global global, String filename, String[] param) : base(global, param)
	{
		this.m_filename = filename;
	}

	public override CNode parse(String[] param)
	{
		if (param.Length < 2)
		{
			return null;
		}
		this.m_filename = m_global.Path + param[1];
		try
		{
			// Opening and closing only tests that the file is readable; any failure is printed and
			// yields null.
			StreamReader streamReader = new StreamReader(this.m_filename);
			streamReader.Close();
			return new CNodeScript(this.m_global, this.m_filename, param);
		}
		catch (Exception ex)
		{
			Console.WriteLine("Exception: ({0})", ex);
		}
		return null;
	}

	public override void run()
	{
		var dict = m_global.Dict;
		m_global.Dict = new System.Collections.Generic.Dictionary<string,int>();
		m_global.Dict["$errno"] = 0;
		// The first two params come before the arguments, so four params give $argc 2, with $argv0
		// and $argv1 evaluated against the caller's dictionary.
		m_global.Dict["$argc"] = m_params.Length - 2;

		for (int i = 2; i < m_params.Length; i++)
		{
			m_global.Dict["$argv" + (i - 2).ToString()] = this[i].value(dict);
		}

		m_global.File = this.m_filename;

		new CScript(m_global, m_filename);

		if (m_global.Dict.ContainsKey("$return"))
			dict["$return"] = m_global.Dict["$return"];

		m_global.Dict = dict;
	}
}

/*
 * Implements a small line-based script language and its runtime state, along with menu items that
 * carry an ID and a value that prints as a number or OFF. CScript reads a script file, splits each
 * line into words and builds a singly linked list of CNode objects. The first word is matched
 * against a table of prototype nodes whose parse returns a configured copy or null. Block keywords
 * build sequence nodes whose bodies are parsed recursively up to an "end" line. Running walks the
 * list, repeats a sequence body while its condition holds, and stops once Global.Exit is set;
 * Global holds the variable table, log writer and flags that every node shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PRIRIRO
{
	internal class InputValue
	{
		public int m_value;

		public InputValue(int v)
		{
			this.m_value = v;
		}

		/// <summary>
		/// Values below 15, negatives included, print as digits, and 15 or more print "OFF", e.g. 7
		/// gives "7" and 15 gives "OFF".
		/// </summary>
		public override string ToString()
		{
			if (this.m_value < 15)
			{
				return this.m_value.ToString();
			}
			return "OFF";
		}
	}
}

internal class TaskMenuItem : ToolStripMenuItem
{
	public CMenu.TASK taskID;

	/// <summary>
	/// Keeps the CMenu.TASK ID alongside the text and click handler; if construction fails after
	/// the base item exists, the finally block disposes it.
	/// </summary>
	public TaskMenuItem(CMenu.TASK id, string name, EventHandler evHandler) : base(name, null, evHandler)
	{
		bool flag = false;
		try
		{
			this.taskID = id;
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				base.Dispose(true);
			}
		}
	}
}

internal class SetupMenuItem : ToolStripMenuItem
{
	public CMenu.SETUP setupID;

	public SetupMenuItem(CMenu.SETUP id, string str, EventHandler evHandler) : base(str, null, evHandler)
	{
		bool flag = false;
		try
		{
			this.setupID = id;
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				base.Dispose(true);
			}
		}
	}

	/// <summary>
	/// Text-less variant: the ID is stored in both setupID and Tag, whereas the other constructor
	/// leaves Tag unset.
	/// </summary>
	public SetupMenuItem(CMenu.SETUP id, EventHandler evHandler) : base(null, null, evHandler)
	{
		bool flag = false;
		try
		{
			this.setupID = id;
			base.Tag = id;
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				base.Dispose(true);
			}
		}
	}
}

public class CScript
{
	/// <summary>
	/// Pairs a command keyword with a prototype node; parse on the prototype produces the node that
	/// is actually linked into the list.
	/// </summary>
	private class Argument
	{
		public string name;

		public CNode node;

		// CScript
		public Argument(string name, CNode node)
		{
			this.name = name;
			this.node = node;
		}
	}

	private StreamReader m_sr;

	private Global m_global;

	/// <summary>
	/// Count of lines read, shared by the recursive parse calls, so error messages give the
	/// position in the whole file.
	/// </summary>
	private int m_line;

	// CScript
	public CScript(Global global, string filename)
	{
		// A null global returns before anything is read; a file that cannot be opened sets Exit,
		// so the script is reported as aborted.
		this.m_global = global;
		if (global == null) {
			return;
		}
		try
		{
			this.m_sr = new StreamReader(filename);
			global.File = filename;
		}
		catch (Exception e)
		{
			Console.WriteLine("Exception: ({0})", e);
			global.Exit = true;
			return;
		}
		// Keyword table that parse searches in order, built afresh for each file; msleep and sleep
		// share CNodeSleep and differ only in the number passed, 1 or 1000.
		CScript.Argument[] array = new CScript.Argument[15];
		array[0] = new CScript.Argument("diseqc", new CNodeDiseqc(this.m_global));
		array[1] = new CScript.Argument("msleep", new CNodeSleep(this.m_global, 1));
		array[2] = new CScript.Argument("sleep", new CNodeSleep(this.m_global, 1000));
		array[3] = new CScript.Argument("pic", new CNodePic(this.m_global));
		array[4] = new CScript.Argument("log", new CNodeLog(this.m_global));
		array[5] = new CScript.Argument("frame", new CNodeFrame(this.m_global));
		array[6] = new CScript.Argument("random", new CNodeRandom(this.m_global));
		array[7] = new CScript.Argument("test", new CNodeTest(this.m_global));
		array[8] = new CScript.Argument("while", new CNodeWhile(this.m_global));
		array[9] = new CScript.Argument("popup", new CNodePopup(this.m_global));
		array[10] = new CScript.Argument("db", new CNodeDB(this.m_global));
		array[11] = new CScript.Argument("exit", new CNodeExit(this.m_global));
		array[12] = new CScript.Argument("echo", new CNodeEcho(this.m_global));
		array[13] = new CScript.Argument("script", new CNodeScript(this.m_global));
		array[14] = new CScript.Argument("dump", new CNodeDump(this.m_global));
		// Parsing starts from this empty head, so run begins at me.Next, the first real statement.
		CNode me = new CNodeEmpty(this.m_global);
		// The reader is closed whether parsing succeeded or not; the script runs only when every
		// line parsed, otherwise it ends as aborted.
		bool flag = this.parse(array, me);
		this.m_sr.Close();
		if (flag)
		{
			this.run(me.Next);
		}
		else
		{
			this.m_global.Exit = true;
		}
	}

	// CScript
	public CScript(string filename, CPic pic, CVersion version)
	{
		this.m_sr = null;
		this.m_line = 0;
		this.m_global = new Global(pic, version);

		// Keeps the directory part with its trailing backslash, so "scripts\a.txt" gives Path
		// "scripts\". With no backslash, LastIndexOf is -1, the test becomes 0 > 0 and Path stays
		// empty.
		if (filename.LastIndexOf('\\') + 1 > 0)
		{
			string path = filename.Substring(0, filename.LastIndexOf('\\') + 1);
			this.m_global.Path = path;
		}

		// The nested instance does the parsing and running; this one only supplies the Global,
		// then reports the outcome from Exit and closes any log file a file line left open.
		new CScript(this.m_global, filename);
		if (this.m_global.Exit) {
			TestDlg.showError("Script aborted");
		} else {
			TestDlg.showMessage("Script completed");
		}
		StreamWriter streamWriter = this.m_global.StreamWriter;
		if (streamWriter != null) {
			streamWriter.Close();
		}
		GC.KeepAlive(this);
	}

	// CScript
	private bool parse(CScript.Argument[] args, CNode node)
	{
		// Consumes lines from the shared reader until end of file or an "end" line. A nested call
		// for a block body reads the block's lines and returns at its "end", and the outer call
		// resumes with the line after it. An "end" at top level also stops parsing, so later lines
		// are ignored, and any invalid line shows an error and returns false through every level.
		string text = this.m_sr.ReadLine();
		while (text != null)
		{
			string[] array = CStringConverter.splitSpace(text);
			// Moves to the most recently appended node so each new line links after the previous
			// one; a line that adds no node, such as "end", leaves the position unchanged.
			if (node.Next != null)
			{
				node = node.Next;
			}
			this.m_line++;
			// Lines that split into no words add nothing but are still counted in m_line.
			if (array.Length != 0)
			{
				if (array[0] == "repeat")
				{
					node.Next = new CNodeRepeat(this.m_global).parse(array);
				}
				else if (array[0] == "if")
				{
					node.Next = new CNodeIf(this.m_global).parse(array);
				}
				else if (array[0] == "while")
				{
					node.Next = new CNodeWhile(this.m_global).parse(array);
				}
				// A block keyword must yield a CNodeSequence, whose body is parsed recursively
				// into Sequence before this loop continues; if the block's parse returned null,
				// node.Next is still null and the words fall through to the checks below.
				if (node.Next != null)
				{
					CNodeSequence cNodeSequence = node.Next as CNodeSequence;
					if (cNodeSequence == null || !this.parse(args, cNodeSequence.Sequence))
					{
						TestDlg.showError("Invalid request at line " + this.m_line);
						return false;
					}
				}
				else
				{
					if (array[0] == "end")
					{
						return true;
					}

					if (array[0] == "file")
					{
						// The log file is switched when the script reaches the line, not while
						// it is parsed.
						node.Next = new CNodeFile(this.m_global).parse(array);
						if (node.Next == null)
						{
							TestDlg.showError("Invalid request at line " + this.m_line);
							return false;
						}
					}
					else
					{
						// Lines whose first word starts with '$' are variable statements handled
						// by CNodeVar.
						if (Param.isVariable(array, 0))
						{
							CNodeVar cNodeVar = new CNodeVar(this.m_global);
							node.Next = cNodeVar.parse(array);
							if (node.Next == null)
							{
								TestDlg.showError("Invalid request at line " + this.m_line);
								return false;
							}
						}
						else
						{
							int num;
							// A keyword match whose parse fails does not stop the search: later
							// entries are still tried, and the line is rejected only when none
							// gives a node.
							for (int i = 0; i < args.Length; i = num)
							{
								if (array[0] == args[i].name)
								{
									node.Next = args[i].node.parse(array);
									if (node.Next != null)
									{
										break;
									}
								}
								num = i + 1;
							}
							if (node.Next == null)
							{
								TestDlg.showError("File " + m_global.File + "\nInvalid request at line " + this.m_line);
								return false;
							}
						}
					}
				}
			}
			text = this.m_sr.ReadLine();
		}
		GC.KeepAlive(this);
		return true;
	}

	// CScript
	private void run(CNode node)
	{
		// Walks one list level. For a sequence node, its own run executes first, and then, while
		// Condition is true, the body runs recursively, with Condition checked again after each
		// pass. Exit is checked before every node and every body pass, so setting it from any node
		// stops all levels.
		if (node == null) {
			return;
		}
		while (!this.m_global.Exit)
		{
			node.run();
			CNodeSequence cNodeSequence = node as CNodeSequence;
			if (cNodeSequence != null && cNodeSequence.Condition)
			{
				while(!this.m_global.Exit) {
					this.run(cNodeSequence.Sequence);
					if (!cNodeSequence.Condition) break;
				}
			}
			node = node.Next;
			if (node == null)
			{
				break;
			}
		}
	}
}

public class Param
{
	/// <summary>
	/// ASSIGN is recognised as a word, but checkOperation rejects it inside expressions, and
	/// evaluate has no case for it, so it leaves the value unchanged.
	/// </summary>
	public enum OP
	{
		NONE,
		ASSIGN,
		ADD,
		SUB,
		MUL,
		DIV,
		SHIFTR,
		SHIFTL,
		BIT_AND,
		BIT_OR,
		EQUAL,
		NOT_EQ,
		HIGHER,
		HI_EQ,
		LOWER,
		LO_EQ,
		AND,
		OR
	}

	public enum TYPE
	{
		/// <summary>
		/// NONE marks a word that is neither a number, a boolean, a variable nor an operator; its
		/// text is still kept in var.
		/// </summary>
		NONE,
		CSTE,
		VAR,
		OP
	}

	public Param.TYPE type;

	public int cste;

	/// <summary>
	/// For every Param that get builds from an existing word, this holds that word; for VAR it is
	/// also the dictionary key, '$' included.
	/// </summary>
	public string var;

	public Param.OP op;

	// Param
	public static bool isVariable(string[] param, int index)
	{
		// An index past the end gives false rather than throwing.
		if (param.Length < index + 1)
		{
			return false;
		}
		bool flag = param[index][0] == '$';
		return flag;
	}

	// Param
	public static Param get(string[] param, int index)
	{
		// Words are tried in order: variable, decimal integer, 0x hex, on/true/yes, off/false/no,
		// then operators. Examples: "42" gives CSTE 42, "-5" gives CSTE -5 because
		// NumberStyles.Integer accepts a sign, "-" gives SUB, "0x1F" gives CSTE 31, "0xZZ" and
		// "0x" give NONE, and "yes" gives CSTE 1. An index past the end gives a NONE Param with
		// null text.
		if (param.Length < index + 1)
		{
			return new Param(null);
		}
		string text = param[index];

		if (text[0] == '$')
		{
			return new Param(text, text);
		}

		int cste = 0;
		if (int.TryParse(text, System.Globalization.NumberStyles.Integer, null, out cste)) return new Param(text, cste);

		if (text.Length > 2 && text[0] == '0' && text[1] == 'x')
		{
			if (int.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out cste)) return new Param(text, cste);
			return new Param(text);
		}

		if (text == "on" || text == "true" || text == "yes")
		{
			return new Param(text, true);
		}

		// The three false words skip this block and become the constant 0 at the end.
		if (!(text == "off") && !(text == "false") && !(text == "no"))
		{
			if (text == "=") return new Param(text, Param.OP.ASSIGN);
			if (text == "+") return new Param(text, Param.OP.ADD);
			if (text == "-") return new Param(text, Param.OP.SUB);
			if (text == "*") return new Param(text, Param.OP.MUL);
			if (text == "/") return new Param(text, Param.OP.DIV);
			if (text == ">>") return new Param(text, Param.OP.SHIFTR);
			if (text == "<<") return new Param(text, Param.OP.SHIFTL);
			if (text == "&") return new Param(text, Param.OP.BIT_AND);
			if (text == "|") return new Param(text, Param.OP.BIT_OR);
			if (text == "==") return new Param(text, Param.OP.EQUAL);
			if (text == "!=") return new Param(text, Param.OP.NOT_EQ);
			if (text == ">") return new Param(text, Param.OP.HIGHER);
			if (text == ">=") return new Param(text, Param.OP.HI_EQ);
			if (text == "<=") return new Param(text, Param.OP.LO_EQ);
			if (text == "<") return new Param(text, Param.OP.LOWER);
			if (text == "&&") return new Param(text, Param.OP.AND);
			if (text == "||") return new Param(text, Param.OP.OR);
			return new Param(text);
		}

		return new Param(text, false);
	}

	// Param
	public Param(string _str, Param.OP _op)
	{
		this.type = Param.TYPE.OP;
		this.cste = 0;
		this.var = _str;
		this.op = _op;
	}

	// Param
	public Param(string _str, bool _boolean)
	{
		// Booleans are stored as constants 1 and 0, so evaluate can combine them with integers.
		this.type = Param.TYPE.CSTE;
		int num;
		if (!_boolean)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		int num2 = num;
		this.cste = num2;
		this.var = _str;
		this.op = Param.OP.NONE;
	}

	// Param
	public Param(string _str, int _cste)
	{
		this.type = Param.TYPE.CSTE;
		this.cste = _cste;
		this.var = _str;
		this.op = Param.OP.NONE;
	}

	// Param
	public Param(string _str, string _var)
	{
		this.type = Param.TYPE.VAR;
		this.cste = 0;
		this.var = _var;
		this.op = Param.OP.NONE;
	}

	// Param
	public Param(string _str)
	{
		this.type = Param.TYPE.NONE;
		this.cste = 0;
		this.var = _str;
		this.op = Param.OP.NONE;
	}

	// Param
	public string value()
	{
		return this.var;
	}

	// Param
	public int value(Dictionary<string, int> variable)
	{
		// Constants return cste. Any other type looks its text up in the variable table, so an
		// unset variable, or an operator word, prints a not-found message and counts as 0. A Param
		// with null text also gives 0.
		if (this.type == Param.TYPE.CSTE) {
			return this.cste;
		}
		if (this.var != null) {
			try
			{
				return variable[this.var];
			}
			catch (System.Collections.Generic.KeyNotFoundException)
			{
				string text = "\" is not found.";
				Console.WriteLine("Key = \"" + this.var + text);
			}
		}
		return 0;
	}
}

public class Global
{
	public CPic Pic;

	public CVersion Version;

	/// <summary>
	/// Script variables, keyed with their leading '$'.
	/// </summary>
	public Dictionary<string, int> Dict;

	public Random Rand;

	public string Path;

	public string File;

	/// <summary>
	/// Log file opened by a file line; output writes to it only while Print is true.
	/// </summary>
	public StreamWriter StreamWriter;

	public bool Print;

	public bool Timestamp;

	public CVersion.Probe Probe;

	public DB_DEV_Config[] EN50494;

	public DB_DEV_Config[] EN50607;

	/// <summary>
	/// Set to stop parsing or running; CScript.run checks it before each node and each body pass.
	/// </summary>
	public bool Exit;

	// Global
	public Global(CPic pic, CVersion version)
	{
		this.Pic = pic;
		this.Version = version;
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		this.Dict = dictionary;
		dictionary["$random"] = 0;
		this.Dict["$test"] = 0;
		this.Dict["$pic"] = 0;
		this.Dict["$errno"] = 0;
		this.Dict["$return"] = 0;
		this.Rand = new Random();
		this.Path = "";
		this.File = "";
		this.StreamWriter = null;
		this.Print = false;
		this.Timestamp = false;
		this.Probe = null;
		// Fixed slot counts of 8 and 32; getgroup's mask has one bit per slot, and 32 slots fill a
		// uint exactly.
		this.EN50494 = new DB_DEV_Config[8];
		this.EN50607 = new DB_DEV_Config[32];
		this.Exit = false;
	}

	// Global
	public static uint getgroup(DB_DEV_Config[] cfg, int nr)
	{
		// nr 0 gives the mask of the filled slots (bit i for slot i), nr > 0 gives 1 when slot
		// nr - 1 is filled, else 0.
		if (nr > 0)
		{
			return (cfg[nr - 1] != null) ? 1u : 0u;
		}
		// Example: with slots 0 and 2 filled, the mask is 1 | 4 = 5.
		uint mask = 0;
		for (int i = 0; i < cfg.Length; i++)
		{
			if (cfg[i] != null)
			{
				mask |= 1u << i;
			}
		}
		return mask;
	}
}

/// <summary>
/// Base of every script statement: one node in a singly linked list, holding its words converted to
/// Params. A prototype is built with null words and only its parse is used, returning a new node
/// that holds the words, or null to reject the line.
/// </summary>
public abstract class CNode
{
	private CNode next;

	protected Param[] m_params;

	protected Global m_global;

	public CNode Next
	{
		get
		{
			return this.next;
		}
		set
		{
			this.next = value;
		}
	}

	[System.Runtime.CompilerServices.IndexerName("Params")]
	protected Param this[int index]
	{
		get
		{
			Param[] params_ = this.m_params;
			Param result;
			if (params_ == null)
			{
				result = new Param(null);
				return result;
			}
			if (index >= params_.Length)
			{
				result = new Param(null);
				return result;
			}
			result = params_[index];
			return result;
		}
	}

	protected Dictionary<string, int> Dict
	{
		get
		{
			return this.m_global.Dict;
		}
		set
		{
			this.m_global.Dict = value;
		}
	}

	protected CNode(Global global, string[] param)
	{
		this.m_global = global;
		this.next = null;
		// Each word, the first one included, becomes a Param at the same index.
		if (param != null)
		{
			this.m_params = new Param[param.Length];
			for (int i = 0; i < param.Length; i++)
			{
				Param param2 = Param.get(param, i);
				this.m_params[i] = param2;
			}
		}
	}

	public abstract CNode parse(string[] param);

	public abstract void run();

	protected void output(string str)
	{
		if (this.m_global.Timestamp)
		{
			// The prefix has an unpadded hour and two-digit minutes and seconds, e.g. "[9:05:07]
			// text".
			DateTime now = DateTime.Now;
			str = string.Concat(new object[]
			{
				"[",
				now.Hour, 
				":",
				now.Minute.ToString("00"),
				":",
				now.Second.ToString("00"),
				"] ",
				str
			});
		}
		Console.WriteLine(str);
		Global global = this.m_global;
		// The console always gets the line, and the log file only when Print is on and a writer is
		// open.
		if (global.Print)
		{
			StreamWriter streamWriter = global.StreamWriter;
			if (streamWriter != null)
			{
				streamWriter.WriteLine(str);
			}
		}
	}

	protected void dump()
	{
		// Every variable, built-ins included, as "name = value".
		foreach (KeyValuePair<string, int> pair in this.m_global.Dict)
		{
			this.output(pair.Key + " = " + pair.Value);
		}
	}

	protected bool checkOperation(int index)
	{
		// Accepts operand operator operand and so on, starting at index: the count must be odd,
		// even offsets must be a variable or constant, and odd offsets a real operator other than
		// ASSIGN. From 0, "$a + 2 * 3" passes, while "$a +" (even count) and "$a = 2" (ASSIGN)
		// fail.
		if ((this.m_params.Length - index & 1) == 0) {
			return false;
		}
		for (int i = index; i < this.m_params.Length; i++)
		{
			Param param = this[i];
			if (((i - index & 1) != 0) ? (param.op == Param.OP.NONE || param.op == Param.OP.ASSIGN) : (param.type != Param.TYPE.VAR && param.type != Param.TYPE.CSTE))
			{
				return false;
			}
		}
		return true;
	}

	protected int evaluate(int index)
	{
		// Folds strictly left to right with no precedence, so "2 + 3 * 4" gives 20, not 14. It
		// expects the layout that checkOperation accepts; comparisons and logic operators yield 0
		// or 1, and DIV by a zero operand throws DivideByZeroException.
		Dictionary<string, int> dict = this.m_global.Dict;
		int num = this.m_params[index].value(dict);
		int i = index + 1;
		while (i < this.m_params.Length) {
			int num2 = this.m_params[i + 1].value(dict);
			switch (this.m_params[i].op)
			{
				case Param.OP.ADD:
					num = num2 + num;
					break;
				case Param.OP.SUB:
					num -= num2;
					break;
				case Param.OP.MUL:
					num = num2 * num;
					break;
				case Param.OP.DIV:
					num /= num2;
					break;
				case Param.OP.SHIFTR:
					num >>= num2;
					break;
				case Param.OP.SHIFTL:
					num <<= num2;
					break;
				case Param.OP.BIT_AND:
					num &= num2;
					break;
				case Param.OP.BIT_OR:
					num |= num2;
					break;
				case Param.OP.EQUAL:
					num = ((num == num2) ? 1 : 0);
					break;
				case Param.OP.NOT_EQ:
					{
						int num3;
						if (num == num2)
						{
							num3 = 0;
						}
						else
						{
							num3 = 1;
						}
						num = num3;
						break;
					}
				case Param.OP.HIGHER:
					num = ((num > num2) ? 1 : 0);
					break;
				case Param.OP.HI_EQ:
					{
						int num3;
						if (num < num2)
						{
							num3 = 0;
						}
						else
						{
							num3 = 1;
						}
						num = num3;
						break;
					}
				case Param.OP.LOWER:
					num = ((num < num2) ? 1 : 0);
					break;
				case Param.OP.LO_EQ:
					{
						int num3;
						if (num > num2)
						{
							num3 = 0;
						}
						else
						{
							num3 = 1;
						}
						num = num3;
						break;
					}
				case Param.OP.AND:
					if (num != 0 && num2 != 0)
					{
						num = 1;
					}
					else
					{
						num = 0;
					}
					break;
				case Param.OP.OR:
					if (num == 0 && num2 == 0)
					{
						num = 0;
					}
					else
					{
						num = 1;
					}
					break;
			}
			i += 2;
		}
		return num;
	}
}

public class CNodePopup : CNode
{
	private CNodePopup(Global global, string[] param) : base(global, param)
	{
	}

	public CNodePopup(Global global) : base(global, null)
	{
	}

	public override CNode parse(string[] param)
	{
		// Needs a kind word after the command, one of info, warn, yes/no or ok/cancel; anything
		// else rejects the line.
		if (param.Length < 2)
		{
			return null;
		}
		if (param[1] != "info" && param[1] != "warn" && param[1] != "yes/no" && param[1] != "ok/cancel")
		{
			return null;
		}
		return new CNodePopup(this.m_global, param);
	}

	public override void run()
	{
		string text = "";
		int num = 2;
		// The message is the words from index 2, each followed by a space. A variable already in
		// the table shows its value, and any other word, an unset variable included, shows as
		// written; with $x = 3, "popup info x is $x" shows "x is 3 ".
		while (num < this.m_params.Length)
		{
			Param param = this[num];
			if (param.type == Param.TYPE.VAR && this.m_global.Dict.ContainsKey(param.var))
			{
				text = text + param.value(this.m_global.Dict);
			}
			else
			{
				text += param.var;
			}
			text += " ";
			num++;
		}
		base.output("NODE Pop Up " + text);
		if (this[1].var == "info")
		{
			TestDlg.showMessage(text);
			return;
		}
		if (this[1].var == "warn")
		{
			TestDlg.showError(text);
			return;
		}
		if (this[1].var == "yes/no")
		{
			// The answer is left in $return as 1 or 0 for later lines to test.
			this.m_global.Dict["$return"] = (TestDlg.showQuestion(null, text) ? 1 : 0);
			return;
		}
		if (this[1].var == "ok/cancel")
		{
			this.m_global.Dict["$return"] = (TestDlg.showConfirm(null, text) ? 1 : 0);
			return;
		}
		GC.KeepAlive(this);
	}
}

public class CNodeEcho : CNode
{
	private CNodeEcho(Global global, string[] param) : base(global, param)
	{
	}

	public CNodeEcho(Global global) : base(global, null)
	{
	}

	public override CNode parse(string[] param)
	{
		return new CNodeEcho(this.m_global, param);
	}

	public override void run()
	{
		string text = "";
		// Builds the text the same way as popup, but from index 1.
		int num = 1;
		while (num < this.m_params.Length)
		{
			Param param = this[num];
			if (param.type == Param.TYPE.VAR && this.m_global.Dict.ContainsKey(param.var))
			{
				text += param.value(this.m_global.Dict);
			}
			else
			{
				text += param.var;
			}
			text += " ";
			num++;
		}
		Global global = this.m_global;
		// Print is forced on for this one line, so it reaches an open log file even while logging
		// is off, and is then restored.
		bool print = global.Print;
		global.Print = true;
		this.output(text);
		this.m_global.Print = print;
	}
}

/// <summary>
/// List head used by CScript; it does nothing when run and rejects every line if used as a
/// prototype.
/// </summary>
public class CNodeEmpty : CNode
{
	public CNodeEmpty(Global global) : base(global, null)
	{
	}

	public override CNode parse(string[] param)
	{
		return null;
	}

	public override void run()
	{
	}
}

public class CNodeFile : CNode
{
	private CNodeFile(Global global, string[] param) : base(global, param)
	{
	}

	public CNodeFile(Global global) : base(global, null)
	{
	}

	public override CNode parse(string[] param)
	{
		// Needs a file name as the second word; the file is opened only when the node runs.
		if (param.Length < 2)
		{
			return null;
		}
		return new CNodeFile(this.m_global, param);
	}

	public override void run()
	{
		// A new "file" line closes the previous log before opening the next; if the open fails,
		// logging stays switched on but nothing is written until another file opens.
		StreamWriter streamWriter = this.m_global.StreamWriter;
		if (streamWriter != null) {
			streamWriter.Close();
		}
		this.m_global.StreamWriter = null;
		try
		{
			// StreamWriter on a path replaces the contents of any existing file; the name is used
			// exactly as written.
			this.m_global.StreamWriter = new StreamWriter(this[1].var);
		}
		catch (Exception e)
		{
			Console.WriteLine("Exception: ({0})", e);
		}
		this.m_global.Print = true;
	}
}

/*
 * Shows and edits transponder lists held in a local database file, through a panel of controls
 * supplied by the caller. The constructor loads the lists into m_entries and the selector, wires
 * every button to the single onClick dispatcher, and starts in READ_ONLY. setMode switches which
 * controls are enabled; moving from ADD or EDIT back to READ_ONLY commits the typed name, and for
 * ADD it appends the new list. The HTML import drives parse through CXml enter and leave
 * callbacks, which share m_node, m_tp and m_row_header with it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public class CDbManager
{
	/// <summary>
	/// Holds the controls the manager drives; the manager only sets their images, texts, handlers
	/// and enabled state.
	/// </summary>
	public class Data
	{
		public Panel					panel;
		public ToolStripComboBox		selector;
		public ToolStripButton			add;
		public ToolStripButton			del;
		public ToolStripButton			copy;
		public ToolStripButton			edit;
		public Panel					control;
		public TextBox					name;
		public Button					apply;
		public Button					cancel;
		public Button					import;
		public DataGridView				grid;
		public DataGridViewTextBoxColumn	frequency;
		public DataGridViewTextBoxColumn	country;
		public DataGridViewTextBoxColumn	provider;
		public DataGridViewComboBoxColumn	polarization;
		public DataGridViewTextBoxColumn	rollOff;
		public DataGridViewTextBoxColumn	symbolRate;
		public Button					db_import;
		public Button					db_export;
		public Button					back;
		public Button					save;
	}

	/// <summary>
	/// EDIT and COPY have no case of their own in setMode, so they fall to its default branch.
	/// </summary>
	enum MODE
	{
		UNKNOWN = 0,
		READ_ONLY,
		ADD,
		EDIT,
		COPY,
	}

	public delegate void	DatabaseUpdateEventHandler(DB_Ref_Entry[] entries);
	/// <summary>
	/// Receives the whole current list array; raised on back, on save and after a database import
	/// that returns a result.
	/// </summary>
	public	event DatabaseUpdateEventHandler DatabaseUpdate;

	public delegate void	DatabaseEditedEventHandler();
	/// <summary>
	/// Raised only on back, right after DatabaseUpdate.
	/// </summary>
	public	event DatabaseEditedEventHandler DatabaseEdited;
	
	private Data				m_data;
	private MODE				m_mode;
	private CLocalDb			m_db;
	/// <summary>
	/// Kept parallel to the selector items: index i in the selector is m_entries[i], so every add,
	/// delete or reload updates both.
	/// </summary>
	private DB_Ref_Entry[]		m_entries;
	/// <summary>
	/// The list shown in the grid; during ADD it is the new list, which is not yet in m_entries.
	/// </summary>
	private DB_Ref_Entry		m_entry;
	/// <summary>
	/// m_node, m_row_header and m_tp are parser state written by the node callbacks and read by
	/// parse.
	/// </summary>
	private CXml.NODE			m_node;
	private int					m_row_header;
	private DB_Ref_Transponder	m_tp;
	private Image				m_imgAdd;
	private Image				m_imgDel;

	public CDbManager(CResource resource, Data data)
	{
		ToolTip	tip;

		m_data = data;
		// Starting from UNKNOWN keeps the final setMode(READ_ONLY) from being skipped by its
		// equality check.
		m_mode = MODE.UNKNOWN;
		m_db = new CLocalDb("transponders.db");
		m_entries = m_db.load();
		tip = new ToolTip();

		// grid
		m_data.grid.ColumnHeaderMouseClick += onColumnHeaderMouseClick;
		m_data.polarization.ValueType = typeof(POLARIZATION);
		m_data.polarization.DataSource = Enum.GetValues(typeof(POLARIZATION));
		m_data.grid.MouseDown += onMouseDown;

		// init
		m_data.selector.Items.AddRange(m_entries);
		m_data.selector.SelectedIndexChanged += onSelectedIndexChanged;
		// The handler is attached first, so this selection sets m_entry and displays the first
		// list.
		m_data.selector.SelectedIndex = 0;
		
		// images
		m_imgAdd = resource.get(CResource.ICON.ROW_ADD);
		m_imgDel = resource.get(CResource.ICON.ROW_DEL);
		
		m_data.add.Image = resource.get(CResource.ICON.BUTTON_ADD);
		m_data.add.Click += onClick;
		m_data.add.ToolTipText = "Add new empty Transponder list";
		m_data.del.Image = resource.get(CResource.ICON.BUTTON_DEL);
		m_data.del.Click += onClick;
		m_data.del.ToolTipText = "Delete the selected list";
		m_data.edit.Image = resource.get(CResource.ICON.BUTTON_EDIT);
		m_data.edit.Click += onClick;
		m_data.edit.ToolTipText = "Edit the selected list";
		m_data.copy.Image = resource.get(CResource.ICON.BUTTON_COPY);
		m_data.copy.Click += onClick;
		m_data.copy.ToolTipText = "Duplicate the selected Entry";
		m_data.apply.Image = resource.get(CResource.ICON.TICK);
		m_data.apply.Text = null;
		m_data.apply.Click += onClick;
		tip.SetToolTip(m_data.apply, "Apply the modification to the runtime database");
		m_data.cancel.Image = resource.get(CResource.ICON.CROSS);
		m_data.cancel.Text = null;
		m_data.cancel.Click += onClick;
		tip.SetToolTip(m_data.cancel, "Cancel the modification to the runtime database");
		
		m_data.import.Image			= resource.get(CResource.ICON.TABLE_IMPORT);
		m_data.import.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.import.Text			= "Import from LyngSat";
		m_data.import.Click += onClick;
		tip.SetToolTip(m_data.import,
					   "1) Go to www.lyngsat.com and select the requested transponder list\n" +
					   "2) Click right with the mouse ans select 'View source'\n" +
					   "3) Save as HTML file only\n" +
					   "4) Use this button to load the file");
		
		m_data.back.Image			= resource.get(CResource.ICON.ARROW_RETURN);
		m_data.back.ImageAlign		= ContentAlignment.MiddleLeft;
		m_data.back.Text			= "Go back";
		m_data.back.Click += onClick;
		tip.SetToolTip(m_data.back, "Local modifications will be lost");

		m_data.save.Image			= resource.get(CResource.ICON.DB_IMPORT);
		m_data.save.ImageAlign		= ContentAlignment.MiddleLeft;
		m_data.save.Text			= "Update database";
		m_data.save.Click += onClick;
		tip.SetToolTip(m_data.save, "Save runtime database");
		
		m_data.db_import.Image		= resource.get(CResource.ICON.DB_IMPORT);
		m_data.db_import.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.db_import.Text		= "Import database";
		m_data.db_import.Click += onClick;
		tip.SetToolTip(m_data.db_import, "Load the runtime database from a local backup");

		m_data.db_export.Image		= resource.get(CResource.ICON.DB_EXPORT);
		m_data.db_export.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.db_export.Text		= "Export database";
		m_data.db_export.Click += onClick;
		tip.SetToolTip(m_data.db_export, "Create a local backup of the runtime database");

		m_data.copy.Visible = false;
		setMode(MODE.READ_ONLY);
		// The setter brings the panel to front before hiding it.
		Visible = false;
	}

	public DB_Ref_Entry[] Entries
	{
		get { return m_entries; }
	}

	public bool Visible
	{
		get
		{
			return m_data.panel.Visible;
		}

		set
		{
			m_data.panel.BringToFront();
			m_data.panel.Visible = value;
		}
	}

	private void setMode(MODE mode)
	{
		// Requesting the current mode does nothing, so apply while already READ_ONLY has no
		// effect.
		if (m_mode != mode)
		{
			switch (mode)
			{
			// Reached for UNKNOWN, EDIT and COPY: list-level buttons are locked and the name box,
			// import button and grid become editable.
			default:
				m_data.selector.Enabled = false;
				m_data.add.Enabled = false;
				m_data.del.Enabled = false;
				m_data.edit.Enabled = false;
				m_data.copy.Enabled	= false;
				m_data.control.Enabled = true;
				m_data.grid.ReadOnly = false;
				m_data.back.Enabled = false;
				m_data.save.Enabled = false;
				m_data.db_import.Enabled = false;
				m_data.db_export.Enabled = false;
				break;
				
			case MODE.ADD:
				{
					// The new list is only displayed here; it joins m_entries when apply moves to
					// READ_ONLY.
					var tmp = new DB_Ref_Entry("New Transponder List");

					m_entry = tmp;
					display(tmp);
				}
				
				m_data.selector.Enabled = false;
				m_data.add.Enabled = false;
				m_data.del.Enabled = false;
				m_data.edit.Enabled = false;
				m_data.copy.Enabled	= false;
				m_data.control.Enabled = true;
				m_data.grid.ReadOnly = false;
				m_data.back.Enabled = false;
				m_data.save.Enabled = false;
				m_data.db_import.Enabled = false;
				m_data.db_export.Enabled = false;
				break;

			case MODE.READ_ONLY:
				if (m_mode == MODE.ADD)
				{
					string name = m_data.name.Text;

					m_entry.Description = name;

					var array = new DbRefEntryVector(m_entries);
					// The position returned by PushBack is used as the selector index for the new
					// item.
					int pos = array.PushBack(m_entry);

					m_entries = (DB_Ref_Entry[])array;
					
					m_data.selector.Items.Add(m_entry);
					m_data.selector.SelectedIndex = pos;
				}

				if (m_mode == MODE.EDIT)
				{
					string name = m_data.name.Text;

					m_entry.Description = name;
					
					// Reassigning the same object into its slot keeps the list unchanged but lets
					// the combo box pick up the new Description as its text.
					for (int i = 0; i < m_data.selector.Items.Count; ++i)
					{
						if (m_data.selector.Items[i] == m_entry)
						{
							m_data.selector.Items[i] = m_entry;
						}
					}
				}

				m_data.selector.Enabled = true;
				m_data.add.Enabled = true;
				// Re-running the selection handler restores del and edit from the selected list's
				// Locked flag and redisplays it.
				onSelectedIndexChanged(null, null);
				
				m_data.copy.Enabled	= true;
				m_data.control.Enabled = false;
				m_data.grid.ReadOnly = true;
				m_data.back.Enabled = true;
				m_data.save.Enabled = true;
				m_data.db_import.Enabled = true;
				m_data.db_export.Enabled = true;
				break;
			}
			
			m_mode = mode;
		}
	}

	/// <summary>
	/// Binds the grid to the entry's array itself, so code that replaces Transponders must set
	/// DataSource again.
	/// </summary>
	private void display(DB_Ref_Entry entry)
	{
		m_data.name.Text = entry.Description;
		m_data.grid.DataSource = entry.Transponders;
	}
	
	private void onSelectedIndexChanged(object sender, EventArgs e)
	{
		// SelectedIndex is -1 when nothing is selected; that case is ignored.
		int pos = m_data.selector.SelectedIndex;

		if (pos >= 0)
		{
			var entries = m_entries;

			if (pos < entries.Length)
			{
				var entry = entries[pos];

				m_entry = entry;
				// Locked lists can be neither deleted nor edited.
				m_data.del.Enabled = !entry.Locked;
				m_data.edit.Enabled = !m_entry.Locked;
				display(m_entry);
			}
		}
	}

	private void onClick(object sender, EventArgs e)
	{
		Data data = m_data;
	
		if (sender == data.add)
		{
			// ADD
			setMode(MODE.ADD);
		}
		else if (sender == data.edit)
		{
			// EDIT
			setMode(MODE.EDIT);
		}
		else if (sender == data.copy)
		{
			// COPY
			setMode(MODE.COPY);
		}
		else if (sender == data.del)
		{
			// DEL
			if (PRIRIRO.CMessageBox.show(m_data.panel, "You are about to remove the entry: \"" + m_entry.Description + "\"\nDo you want to continue ?"))
			{
				var	entries = new DbRefEntryVector(m_entries);
				var entry = m_entry;
				// RemoveElementAt reports the removed position, and a negative value leaves
				// everything unchanged.
				int pos = entries.RemoveElementAt(entries.Find(entry));

				if (pos >= 0)
				{
					m_entries = (DB_Ref_Entry[])entries;
					m_data.selector.Items.RemoveAt(pos);
					// Selection moves to the previous list; removing the first gives -1, which
					// clears the selection, and the handler ignores it.
					m_data.selector.SelectedIndex = pos - 1;
				}
			}
		}
		else if (sender == data.apply)
		{
			// APPLY
			setMode(MODE.READ_ONLY);
		}
		else if (sender == data.cancel)
		{
			// CANCEL
			int pos = m_data.selector.SelectedIndex;

			// Reloading from the file discards every change since the last load or save, not only
			// the current edit.
			m_entries = m_db.load();
			// The selector is rebuilt from the reloaded array, so the two stay matched by index.
			m_data.selector.Items.Clear();
			m_data.selector.Items.AddRange(m_entries);
			// An out-of-range old position falls back to the first list.
			m_data.selector.SelectedIndex = (pos >= 0 && pos < m_entries.Length) ? pos : 0;
			// Forced to UNKNOWN so setMode runs even from READ_ONLY, and so the ADD and EDIT
			// commits are skipped.
			m_mode = MODE.UNKNOWN;
			setMode(MODE.READ_ONLY);
		}
		else if (sender == data.import)
		{
			// IMPORT (LyngsatTable)
			string path = new CFileDialog().open("Selecting Input file", CFileDialog.EXT.HTML);
			
			if (path != null)
			{
				// The import button sits in the control panel, which is enabled only outside
				// READ_ONLY, so the parsed data goes into the list being added or edited.
				var xml = new CXml(path);
				
				xml.NodeEnter += onNodeEnter;
				xml.NodeLeave += onNodeLeave;
				// The callbacks must be attached before parsing, because parse relies on them to
				// set m_node and m_tp.
				parse(xml);
				xml.Close();
			}
		}
		else if (sender == data.back)
		{
			// QUIT
			{
				// Copying the delegate to a local before the null check avoids calling a handler
				// list that changes in between.
				var tmp = DatabaseUpdate;
				if (tmp != null)
				{
					tmp(m_entries);
				}
			}

			{
				var tmp = DatabaseEdited;
				if (tmp != null)
				{
					tmp();
				}
			}

			Visible = false;
		}
		else if (sender == data.save)
		{
			// SAVE
			{
				var tmp = DatabaseUpdate;
				if (tmp != null)
				{
					tmp(m_entries);
				}
			}

			// Listeners get the array before it is written to the file.
			m_db.save(m_entries);
		}
		else if (sender == data.db_import)
		{
			// DB IMPORT
			string path = new CFileDialog().open("Import database", CFileDialog.EXT.DB);
			var db = m_db;
			var entries = db.load(path);
			
			if (entries != null)
			{
				m_entries = entries;
				m_data.selector.Items.Clear();
				m_data.selector.Items.AddRange(m_entries);

				{
					var tmp = DatabaseUpdate;
					if (tmp != null)
					{
						tmp(m_entries);
					}
				}
			}
		}
		else if (sender == data.db_export)
		{
			// DB EXPORT
			var target = new CFileDialog().save("export database", new CFileDialog.EXT[] { CFileDialog.EXT.DB });
			
			if (target != null)
			{
				m_db.save(target.name, m_entries);
			}
		}
		
		GC.KeepAlive(this);
	}

	private void onMouseDown(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Right)
		{
			// Rebuilt on each right click; in READ_ONLY both handlers are null, and Delete also
			// gets none when the list has no transponders.
			var items = new CContextMenu.Item[2];
			bool flag_add = false;
			bool flag_del = false;

			if (m_mode != MODE.READ_ONLY)
			{
				flag_add = true;
				flag_del = m_entry.Transponders.Length > 0;
			}
			
			items[0] = new CContextMenu.Item(m_imgAdd, "Insert", (flag_add) ? new EventHandler(onRowInserted) : null);
			items[1] = new CContextMenu.Item(m_imgDel, "Delete", (flag_del) ? new EventHandler(onRowDeleted) : null);
			m_data.grid.ContextMenuStrip = new CContextMenu(items);
		}
	}

	private void onRowInserted(object sender, EventArgs e)
	{
		// A new empty transponder goes before the current row, or at the end with no current row;
		// with current row 2 it takes index 2 and old row 2 moves to 3.
		var entries = new DbRefTransponderVector(m_entry.Transponders);
		var row = m_data.grid.CurrentRow;

		if (row != null)
		{
			int pos = row.Index;
			var tp = new DB_Ref_Transponder();

			entries.InsertElementAt(pos, tp);
		}
		else
		{
			var tp = new DB_Ref_Transponder();

			entries.PushBack(tp);
		}
	
		var tmp = (DB_Ref_Transponder[])entries;

		m_entry.Transponders = tmp;
		// Rebinding is needed because the vector produced a new array.
		m_data.grid.DataSource = m_entry.Transponders;
	}

	private void onRowDeleted(object sender, EventArgs e)
	{
		var entries = new DbRefTransponderVector(m_entry.Transponders);
		var list = m_data.grid.SelectedCells;

		if (list != null && list.Count > 0)
		{
			// Flags stop a row from being removed twice when several of its cells are selected.
			bool[] flags = new bool[m_entry.Transponders.Length];

			for (int i = 0; i < list.Count; ++i)
			{
				int pos = list[i].RowIndex;

				if (!flags[pos])
				{
					flags[pos] = true;
					
					var tp = m_entry.Transponders[pos];
					
					// Removal goes by object through Find, not by index, because positions in the
					// vector shift as rows are removed, while pos indexes the original array.
					entries.RemoveElementAt(entries.Find(tp));
				}
			}
		}
		else
		{
			var row = m_data.grid.CurrentRow;

			if (row != null)
			{
				var tp = m_entry.Transponders[row.Index];
				
				entries.RemoveElementAt(entries.Find(tp));
			}
		}
	
		var tmp = (DB_Ref_Transponder[])entries;

		m_entry.Transponders = tmp;
		m_data.grid.DataSource = m_entry.Transponders;
	}
	
	private void onColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
	{
		// Any other column, the frequency column included, sorts by frequency.
		CSortTransponder.MODE mode = CSortTransponder.MODE.FREQUENCY;

		if (e.ColumnIndex == m_data.country.Index)
		{
			mode = CSortTransponder.MODE.COUNTRY;
		}
		else if (e.ColumnIndex == m_data.provider.Index)
		{
			mode = CSortTransponder.MODE.PROVIDER;
		}
		else if (e.ColumnIndex == m_data.polarization.Index)
		{
			mode = CSortTransponder.MODE.POLARIZATION;
		}
		else if (e.ColumnIndex == m_data.rollOff.Index)
		{
			mode = CSortTransponder.MODE.ROLL_OFF;
		}
		else
		{
			mode = (e.ColumnIndex == m_data.symbolRate.Index) ?
					CSortTransponder.MODE.SYMBOL_RATE : mode;
		}
		
		var s = new CSortTransponder(mode);

		// Sorts the bound array in place, so repainting the grid is enough and no rebinding is
		// needed.
		System.Array.Sort(m_entry.Transponders, s);
		m_data.grid.Invalidate();
	}

	/// <summary>
	/// Reads table cell texts into m_tp. A cell reading "Frequency" marks the header row and
	/// column; "Provider…" and "SR…" cells in that row give the provider and symbol-rate columns.
	/// col_1 starts equal to col_0, so without an SR column the symbol rate is sought inside the
	/// frequency cells.
	/// </summary>
	private void parse(CXml xml)
	{
		int col_0 = 0;
		int col_1 = 0;
		int col_2 = 0;
		int id = 0;

		m_node = CXml.NODE.NONE;

		if (xml.Read())
		{
			do
			{
				switch (m_node)
				{
				case CXml.NODE.TITLE:
					if (xml.NodeType == CXml.XmlNodeType.Text)
					{
						string name = xml.Value;
						
						m_entry.Description = name;
					}
					break;
					
				case CXml.NODE.COLUMN:
					if (xml.NodeType == CXml.XmlNodeType.Text)
					{
						string text = xml.Value;
						int row		= xml.Row;
						int col		= xml.Column;

						if (text == "Frequency")
						{
							m_row_header = row;
							col_0 = col;
							col_1 = col;
							col_2 = 0;
						}
						else if (m_row_header == row && text.StartsWith("Provider"))
						{
							col_2 = col;
						}
						else if (m_row_header == row && text.StartsWith("SR"))
						{
							col_1 = col;
						}
						else
						{
							var tp = m_tp;
					
							if (tp != null)
							{
								if (col == col_0 || col == col_1)
								{
									string[] tokens = CStringConverter.splitXmlSpace(text);
									
									if (col == col_0)
									{
										// The first frequency-cell text is a number plus a
										// polarization letter; for example "11778 V" gives 11778
										// and VERTICAL, while H and L give HORIZONTAL.
										if (tokens.Length > 1)
										{
											if (tokens[1] == "V" || tokens[1] == "H" ||
												tokens[1] == "R" || tokens[1] == "L")
											{
												double frequency;
												
												if (double.TryParse(tokens[0], out frequency))
												{
													m_tp.Frequency = frequency;
												}

												m_tp.Polarization = (tokens[1] == "V" ||
																	 tokens[1] == "R") ?
																	POLARIZATION.VERTICAL :
																	POLARIZATION.HORIZONTAL;
												id = 0;
											}
										}

										// id counts texts in the frequency column since that line.
										// After "11778 V" (id 1), the next text is Country unless
										// it starts with "tp"; in that case the text after it is
										// taken.
										id++;
										if (id == 2)
										{
											if (!text.StartsWith("tp"))
											{
												m_tp.Country = text;
												id = 3;
											}
										}
										else if (id == 3)
										{
											m_tp.Country = text;
										}
									}
									
									if (col == col_1)
									{
										int len = tokens.Length;
										
										if (len != 0)
										{
											int value;
											
											if (col_1 == col_0)
											{
												// With a shared column, the text must read "SR" then
												// an integer, and only the first value found is
												// kept.
												if (len > 1 && tokens[0] == "SR" &&
													m_tp.SymbolRate == 0 &&
													int.TryParse(tokens[1], out value))
												{
													m_tp.SymbolRate = value;
												}
											}
											else
											{
												// With a separate column, the part before '-' is
												// parsed, so "27500-5/6" gives 27500.
												tokens[0] = tokens[0].Split(new char[]{'-'})[0];
											
												if (m_tp.SymbolRate == 0 &&
													int.TryParse(tokens[0], out value))
												{
													m_tp.SymbolRate = value;
												}
											}
										}
									}
								}
								else if (col == col_2)
								{
									m_tp.Provider = text;
								}
							}
						}
					}
					break;
				}
			} while (xml.Read());
		}

		// Parsed transponders are appended to the list's existing ones; the list is then unlocked
		// and redisplayed.
		m_entry.Locked = false;
		display(m_entry);
	}

	private void onNodeEnter(CXml.XmlNode node, int row, int column)
	{
		m_node = node.Node;

		switch (m_node)
		{
		case CXml.NODE.TABLE:
			m_row_header = 0;
			m_tp = null;
			break;
			
		case CXml.NODE.LINE:
			// Zero means no header seen yet; only lines below the header row get a transponder, so
			// cells of other rows are ignored.
			if (m_row_header != 0 && m_row_header < row)
			{
				m_tp = new DB_Ref_Transponder();
			}
			else
			{
				m_tp = null;
			}
			break;
		}
	}

	private void onNodeLeave(CXml.XmlNode node, int row, int column)
	{
		var parent = node.Parent;
		
		// Restoring the parent's node type lets text after a nested element count for the
		// enclosing one.
		m_node = (parent != null) ? parent.Node : CXml.NODE.NONE;

		switch(node.Node)
		{
		case CXml.NODE.LINE:
			{
				var tp = m_tp;
			
				if (tp != null)
				{
					// A line is kept only when both frequency and symbol rate were read.
					if (tp.Frequency != 0 && tp.SymbolRate != 0)
					{
						var tmp = new DbRefTransponderVector(m_entry.Transponders);

						tmp.PushBack(m_tp);
						m_entry.Transponders = (DB_Ref_Transponder[])tmp;
					}
					m_tp = null;
				}
			}
			break;
		}

		switch (node.Node)
		{
		case CXml.NODE.TABLE:
			// Leaving a table clears the header, so each later table needs its own "Frequency"
			// header.
			m_row_header = 0;
			break;
		}
	}
}

/*
 * Runs a Windows Forms tab where UB channel settings are edited in a grid and sent to a device for
 * the two standards EN50494 and EN50607. Fixed sets of 8 and 32 DB_UB_Config objects are made
 * once, and the grid is bound to whichever array m_cfg points to, which OnStandardChanged swaps.
 * Apply/Off clicks build a chain of CFilter frames, append the three status query frames and raise
 * Request. Answers come back through onAnswer, which turns bit masks into icons. A device load
 * rebuilds the per-standard arrays from the probed channel config, and edits to a selected row are
 * copied to the other selected rows.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public class CTabUbCmd {
	/// <summary>
	/// Holds the controls and grid columns that the caller creates and this class wires up; the
	/// column fields are compared by Index in the grid event handlers.
	/// </summary>
	public class Data {
		public Panel panel;
		public DataGridView grid;
		public CheckedListBox standard;
		public CheckedListBox oscillator;
		public Button read;
		public Button load;
		public Button reset;
		public DataGridViewCheckBoxColumn selected;
		public DataGridViewTextBoxColumn ub;
		public DataGridViewImageColumn available;
		public DataGridViewImageColumn used;
		public DataGridViewImageColumn locked;
		public DataGridViewTextBoxColumn frequency;
		public DataGridViewTextBoxColumn transponder;
		public DataGridViewComboBoxColumn polarization;
		public DataGridViewComboBoxColumn position;
		public DataGridViewComboBoxColumn pin;
		public DataGridViewButtonColumn switchOn;
		public DataGridViewButtonColumn switchOff;
	}

	/// <summary>
	/// Every request this tab builds goes out only through this event; with no subscriber nothing
	/// is sent, and each raise copies the handler to a local before the null check.
	/// </summary>
	public event RequestEventHandler Request;

	/// <summary>
	/// The array bound to the grid; OnStandardChanged sets it to m_cfg_I or m_cfg_II, and the
	/// change handlers copy values across its selected rows.
	/// </summary>
	DB_UB_Config[] m_cfg;
	Data m_data;
	Image m_blank;
	Image m_tick;
	Image m_cross;
	Image m_lock;
	Image m_unlock;
	STANDARD m_standard;
	/// <summary>
	/// Both full sets are built once in the constructor; every row object in m_cfg_I and m_cfg_II
	/// is taken from them, so icon and selection updates made here reach the displayed rows.
	/// </summary>
	DB_UB_Config[] m_cfg_init_I;
	DB_UB_Config[] m_cfg_init_II;
	DB_UB_Config[] m_cfg_I;
	DB_UB_Config[] m_cfg_II;
	CFHRadioListBox<LO> m_oscillator;
	CRange m_range;
	/// <summary>
	/// These three query frames are linked through Next in the constructor, so a request started at
	/// m_frame_ub_available also carries the in-use and pin queries, and each answer arrives in
	/// onAnswer.
	/// </summary>
	CFrameUbAvail m_frame_ub_available;
	CFrameUbInUse m_frame_ub_used;
	CFrameUbPin m_frame_ub_protected;

	public CTabUbCmd(CResource resource, Data data) {
		m_data = data;
		m_blank = resource.get(CResource.ICON.BLANK);
		m_tick = resource.get(CResource.ICON.TICK);
		m_cross = resource.get(CResource.ICON.CROSS);
		m_lock = resource.get(CResource.ICON.LOCK);
		m_unlock = resource.get(CResource.ICON.UNLOCK);
		// Standard
		new CFHRadioListBox<STANDARD>(m_data.standard, new STANDARD[]{STANDARD.EN50494, STANDARD.EN50607},1).SelectedIndexChanged += OnStandardChanged;
		// Oscillator
		LO lo0 = new LO(9750,10600);
		LO lo1 = new LO(10400,10400);
		LO lo2 = new LO(10750,10750);
		m_oscillator = new CFHRadioListBox<LO>(m_data.oscillator, new LO[]{lo0,lo1,lo2}, 0);
		m_oscillator.SelectedIndexChanged += OnOscillatorChanged;
		{
			CFHRadioListBox<LO> oscillator = m_oscillator;
			// The range has to exist before the initial configs are built below, because reset
			// reads m_range.
			m_range = new CRange(CBand.Ku(), oscillator[oscillator.SelectedIndex]);
		}
		// Buttons
		m_data.read.Text = @"Read UBs from Device";
		m_data.read.Click += onClick;
		m_data.load.Text = @"Load from Device";
		m_data.load.Click += onClick;
		m_data.reset.Text = @"Reset";
		m_data.reset.Click += onClick;
		// Grid
		{
			DatagridViewCheckBoxHeaderCell headerCell = new DatagridViewCheckBoxHeaderCell();
			headerCell.CheckedChanged += OnCheckedHeaderChanged;
			m_data.selected.HeaderCell = headerCell;
		}
		m_data.position.ValueType = typeof(POSITION);
		m_data.position.DataSource = Enum.GetValues(typeof(POSITION));
		m_data.polarization.ValueType = typeof(POLARIZATION);
		m_data.polarization.DataSource = Enum.GetValues(typeof(POLARIZATION));
		// The pin combo lists ID 256 as "None" first, then 0 to 255; reset writes 256, so a fresh
		// row shows None.
		DataTable dtPin = new DataTable("dtPin");
		dtPin.Columns.Add("ID", typeof(Int32));
		dtPin.Columns.Add("Name", typeof(String));
		DataRow newRow = dtPin.NewRow();
		newRow["ID"] = 256;
		newRow["Name"] = @"None";
		dtPin.Rows.Add(newRow);
		for (int i=0; i<=255; ++i) {
			newRow = dtPin.NewRow();
			newRow["ID"] = i;
			newRow["Name"] = i.ToString();
			dtPin.Rows.Add(newRow);
		}
		m_data.pin.DataSource = dtPin;
		m_data.pin.DisplayMember = "Name";
		m_data.pin.ValueMember = "ID";
		// initial configs
		{
			// EN50494 gets 8 channel objects and EN50607 gets 32; both are named and reset by
			// init.
			DB_UB_Config[] cfg = new DB_UB_Config[8];
			m_cfg_init_I = cfg;
			for (int ix=0; ix<m_cfg_init_I.Length; ++ix) {
				m_cfg_init_I[ix] = init(new DB_UB_Config(), ix, STANDARD.EN50494);
			}
		}
		{
			DB_UB_Config[] cfg = new DB_UB_Config[32];
			m_cfg_init_II = cfg;
			for (int ix=0; ix<m_cfg_init_II.Length; ++ix) {
				m_cfg_init_II[ix] = init(new DB_UB_Config(), ix, STANDARD.EN50607);
			}
		}
		// Until a device load succeeds, each standard shows its full set.
		m_cfg_I = m_cfg_init_I;
		m_cfg_II = m_cfg_init_II;
		m_data.grid.CellFormatting += onCellFormatting;
		m_data.grid.CellContentClick += onCellContentClick;
		// Commits combo box choices as soon as they change instead of when the cell is left; the
		// exact type test skips derived cell types.
		m_data.grid.CurrentCellDirtyStateChanged += onCurrentCellDirtyStateChanged;
		m_data.grid.DataError += onDataError;
		// filter chain
		m_frame_ub_available = new CFrameUbAvail();
		m_frame_ub_available.Answer += onAnswer;
		m_frame_ub_used = new CFrameUbInUse();
		m_frame_ub_used.Answer += onAnswer;
		m_frame_ub_protected = new CFrameUbPin();
		m_frame_ub_protected.Answer += onAnswer;
		m_frame_ub_available.Next = m_frame_ub_used;
		m_frame_ub_used.Next = m_frame_ub_protected;
		// update selection for config and filter
		OnStandardChanged(STANDARD.EN50607);
	}

	public void onTabVisibleChanged(bool visible) {
		m_data.panel.Visible = visible;
		// Reapplies range tooltips to the rows present when the tab is shown.
		setToolTip(m_range);
	}

	DB_UB_Config[] Current {
		get { return m_cfg; }
		set { m_cfg = value; }
	}

	/// <summary>
	/// The label is 1-based and ub is 0-based, so index 0 gives "UB 1" with ub 0. The subscriptions
	/// send every edit through the range and on to the other selected rows.
	/// </summary>
	DB_UB_Config init(DB_UB_Config cfg, int index, STANDARD standard) {
		// init channel config
		cfg.standard = standard;
		cfg.UB = @"UB " + (index+1);
		cfg.ub = index;
		reset(cfg);
		
		cfg.FrequencyChanged += OnFrequencyChanged;
		cfg.TransponderChanged += OnTransponderChanged;
		cfg.PositionChanged += OnPositionChanged;
		cfg.PolarizationChanged += OnPolarizationChanged;
		cfg.PinChanged += OnPinChanged;

		GC.KeepAlive(this);
		return cfg;
	}

	/// <summary>
	/// Blanks the three status icons and sets defaults. Frequency and transponder come from the
	/// range with argument 0, and the int cast drops any fraction, so 1234.7 becomes 1234. Pin 256
	/// shows as None.
	/// </summary>
	void reset(DB_UB_Config cfg) {
		int freqIndex = 0;
		// init channel config
		cfg.Available = m_blank;
		cfg.Used = m_blank;
		cfg.Protected = m_blank;
		cfg.frequency = (Decimal)(int)m_range.getFrequency((decimal)freqIndex);
		cfg.transponder = (Decimal)(int)m_range.getTransponder((decimal)freqIndex);
		cfg.polarization = POLARIZATION.VERTICAL;
		cfg.position = POSITION.A;
		cfg.pin = 256;
	}

	void onCurrentCellDirtyStateChanged(object sender, EventArgs e) {
		DataGridViewCell tmp = m_data.grid.CurrentCell;
		if (tmp != null) {
			if (m_data.grid.IsCurrentCellDirty) {
				if (typeof(DataGridViewComboBoxCell) == tmp.GetType()) {
					m_data.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}
		}
	}

	void onDataError(object sender, DataGridViewDataErrorEventArgs e) {
		Console.WriteLine(@"{0}: column({1}) row({2})", m_data.grid.Name, e.ColumnIndex, e.RowIndex);
	}

	/// <summary>
	/// The button columns always show "Apply" and "Off", whatever value is bound to them.
	/// </summary>
	void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
		if (e.RowIndex >= 0 && e.RowIndex < m_data.grid.Rows.Count) {
			if (e.ColumnIndex == m_data.switchOn.Index) {
				e.Value = @"Apply";
			} else if (e.ColumnIndex == m_data.switchOff.Index) {
				e.Value = @"Off";
			}
		}
	}

	/// <summary>
	/// Apply passes the current LO to Module1.ubSwitchFrame, while Off passes null.
	/// </summary>
	void onCellContentClick(object sender, DataGridViewCellEventArgs e) {
		LO oscillator;

		if (e.ColumnIndex == m_data.switchOn.Index) {
			oscillator = m_range.Lo;
		} else {
			oscillator = null;
		}

		if (e.ColumnIndex == m_data.switchOn.Index || e.ColumnIndex == m_data.switchOff.Index) {
			var cfg = m_cfg;
			if (e.RowIndex >= 0 && e.RowIndex < cfg.Length) {
				// chain the requests together for the grid row and all selected rows
				CFilter head = new CFilter();
				CFilter tail = head;
				for (int i=0; i<cfg.Length; ++i) {
					if (i == e.RowIndex || (cfg[e.RowIndex].Selected && cfg[i].Selected)) {
						tail.Next = Module1.ubSwitchFrame(cfg[i], oscillator);
						if (tail.Next != null) tail = tail.Next;
					}
				}
				// add filter to query the available UBs
				tail.Next = m_frame_ub_available;
				CRequest request = new CRequest(head.Next);
				// send
				var handler = Request;
				if (null != handler) handler(this, request);
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// Read blanks the EN50607 status icons and sends the query chain. Load asks for the device
	/// configuration and finishes in onDeviceLoaded. Reset sends DEVICE_RESET with no callback.
	/// </summary>
	void onClick(object sender, EventArgs e) {
		if (sender == m_data.read) {
			for (int i=0; i<m_cfg_II.Length; ++i) {
				m_cfg_II[i].Available = m_blank;
				m_cfg_II[i].Used      = m_blank;
				m_cfg_II[i].Protected = m_blank;
			}
			m_data.grid.InvalidateColumn(m_data.available.Index);
			m_data.grid.InvalidateColumn(m_data.used.Index);
			m_data.grid.InvalidateColumn(m_data.locked.Index);
			var request = new CRequest(m_frame_ub_available);
			var handler = Request;
			if (null != handler) handler(this, request);
		} else if (sender == m_data.load) {
			// read current configuration from device
			var request = new CRequest(CRequest.TYPE.DEVICE_LOAD);
			request.Done = onDeviceLoaded;
			// send request
			var handler = Request;
			if (null != handler) handler(this, request);
		} else if (sender == m_data.reset) {
			var request = new CRequest(CRequest.TYPE.DEVICE_RESET);
			var handler = Request;
			if (null != handler) handler(this, request);
		}
	}

	/// <summary>
	/// Bit ix of each mask maps to m_cfg_init_II[ix], so mask 0b101 ticks UB 1 and UB 3 and crosses
	/// the rest. The refresh goes through refreshDataGridView, which marshals to the grid's thread
	/// when needed.
	/// </summary>
	void onAnswer(object sender, byte[] answer) {
		if (sender == m_frame_ub_available) {
			for (int ix=0; ix<m_cfg_init_II.Length; ++ix) {
				m_cfg_init_II[ix].Available = (((int)m_frame_ub_available.Mask & (1<<ix)) != 0) ? m_tick : m_cross;
			}
			refreshDataGridView(new RefreshGrid(m_data.available.Index));
		} else if (sender == m_frame_ub_used) {
			for (int ix=0; ix<m_cfg_init_II.Length; ++ix) {
				m_cfg_init_II[ix].Used = (((int)m_frame_ub_used.Mask & (1<<ix)) != 0) ? m_tick : m_cross;
			}
			refreshDataGridView(new RefreshGrid(m_data.used.Index));
		} else if (sender == m_frame_ub_protected) {
			for (int ix=0; ix<m_cfg_init_II.Length; ++ix) {
				m_cfg_init_II[ix].Protected = (((int)m_frame_ub_protected.Mask & (1<<ix)) != 0) ? m_lock : m_unlock;
			}
			refreshDataGridView(new RefreshGrid(m_data.locked.Index));
		}
	}

	/// <summary>
	/// First restores the full arrays and resets every channel, so a failed load leaves defaults
	/// behind. The while loop only serves as a block to break out of: each break ends in "Operation
	/// failed", and success returns.
	/// </summary>
	void onDeviceLoaded(CRequest req) {
		if (m_data.grid.InvokeRequired) {
			m_data.grid.Invoke(new Action<CRequest>(onDeviceLoaded), req);
		} else {
			m_cfg_I = m_cfg_init_I;
			m_cfg_II = m_cfg_init_II;
			for (int ix=0; ix<m_cfg_init_I.Length; ++ix) {
				// init channel config
				reset(m_cfg_init_I[ix]);
			}
			for (int ix=0; ix<m_cfg_init_II.Length; ++ix) {
				// init channel config
				reset(m_cfg_init_II[ix]);
			}
			while (true) {
				CVersion.Probe probe = req.Probe;
				if (null == probe) break;
				var devices = probe.Devices;
				if (null == devices || devices.Length == 0) break;
				// Selects the oscillator entry equal to the first device's LO; with no match the
				// selection stays as it was.
				LO lo = devices[0].Range.Lo;
				for (int i = 0; i < m_oscillator.Count; ++i) {
					if (m_oscillator[i] == lo) {
						m_oscillator.SelectedIndex = i; break;
					}
				}
				var cfg = probe.Devices[0].CurrentChannelConfig;
				// Group 0 or a non-dynamic mode only shows a message. The arrays stay full and
				// reset, but the grid is still rebound and read below.
				if (probe.Group == 0) {
					Module1.showMessage("The device is running a firmware that is not supporting this feature\n");
				} else if (cfg.mode != CDevChannel.MODE.DYNAMIC) {
					Module1.showMessage("The device is configured in Static Mode.\nThe User Band requests will be ignored");
				} else {
					// For channels in the probe's group, an EN50494 channel takes the next of the
					// 8 objects in order. An EN50607 channel takes the lowest set bit dx left in
					// sigMap, and that bit is then cleared. Map 0 becomes -1, so all bits are set
					// and channels get UB 1, 2 and so on. With map 0b1010, the first channel gets
					// UB 2, the second UB 4, and a third gets none.
					DB_UB_Config[] cfg_I = new DB_UB_Config[m_cfg_init_I.Length];
					DB_UB_Config[] cfg_II = new DB_UB_Config[m_cfg_init_II.Length];
					uint map = cfg.map;
					int sigMap = map != 0 ? (int)map : -1;
					int index_I = 0, index_II = 0;
					for (int ix=0; ix<cfg.cfg.Length; ++ix) {
						var ch = cfg.cfg[ix];
						if ((ch.Group & probe.Group) != 0) {
							if ((STANDARD.EN50494 & cfg.cfg[ix].Standard) != 0) {
								if (index_I < m_cfg_init_I.Length) {
									cfg_I[index_I] = m_cfg_init_I[index_I];
									cfg_I[index_I].frequency = m_range.getFrequency((decimal)cfg.cfg[ix].Frequency);
									cfg_I[index_I].pin = cfg.cfg[ix].Pin;
									++index_I;
								}
							}
							if ((STANDARD.EN50607 & cfg.cfg[ix].Standard) != 0) {
								for (int dx=0; dx<32; ++dx) {
									if ((1<<dx & sigMap) != 0) {
										if (dx >= 0) {
											if (dx < m_cfg_init_II.Length) {
												cfg_II[index_II] = m_cfg_init_II[dx];
												cfg_II[index_II].pin = cfg.cfg[ix].Pin;
												sigMap &= ~(1<<dx);
												++index_II;
											}
										}
										break;
									}
								}
							}
						}
					}
					// The arrays are trimmed to the filled count, so the grid lists only the
					// device's channels.
					Array.Resize(ref cfg_I, index_I);
					m_cfg_I = cfg_I;
					Array.Resize(ref cfg_II, index_II);
					m_cfg_II = cfg_II;
				}
				// Rebinds the array for the current standard, then runs the same query as the Read
				// button to fill the icons.
				OnStandardChanged(m_standard);
				onClick(m_data.read, null);
				return;
			}
			Module1.showMessage("Operation failed");
		}
	}

	/// <summary>
	/// EN50494 hides the status icons, shows the intermediate frequency and limits position to A
	/// and B. EN50607 does the reverse and allows every position. Layout is suspended while the
	/// columns and the data source change.
	/// </summary>
	void OnStandardChanged(STANDARD standard) {
		m_standard = standard;
		m_data.grid.SuspendLayout();
		if (standard == STANDARD.EN50494) {
			m_data.available.Visible = false;
			m_data.used.Visible = false;
			m_data.locked.Visible = false;
			m_data.frequency.Visible = true;
			m_data.position.DataSource = new POSITION[]{POSITION.A, POSITION.B};
			m_cfg = m_cfg_I;
		} else if (standard == STANDARD.EN50607) {
			m_data.available.Visible = true;
			m_data.used.Visible = true;
			m_data.locked.Visible = true;
			m_data.frequency.Visible = false;
			m_data.position.DataSource = Enum.GetValues(typeof(POSITION));
			m_cfg = m_cfg_II;
		}
		m_data.grid.DataSource = m_cfg;
		m_data.grid.ResumeLayout();
		setToolTip(m_range);
	}

	void OnOscillatorChanged(LO lo) {
		m_range = new CRange(CBand.Ku(), lo);
		// Each row's own values are run through the new range. The fields are written directly,
		// since the change events would copy each value to every selected row.
		for (int i = 0; i < m_cfg_init_I.Length; ++i) {
			var ub = m_cfg_init_I[i];
			{
				decimal save = ub.frequency;
				ub.frequency = m_range.getFrequency(save);
			}
			{
				decimal save = ub.transponder;
				ub.transponder = m_range.getTransponder(save);
			}
		}
		for (int i = 0; i < m_cfg_init_II.Length; ++i) {
			var ub = m_cfg_init_II[i];
			{
				decimal save = ub.frequency;
				ub.frequency = m_range.getFrequency(save);
			}
			{
				decimal save = ub.transponder;
				ub.transponder = m_range.getTransponder(save);
			}
		}
		// Only a repaint is needed, because the row objects were changed in place.
		m_data.grid.Invalidate();
	}

	/// <summary>
	/// The header checkbox sets Selected in both full sets, so rows of the hidden standard change
	/// too; EndEdit keeps a pending cell edit from overriding the new values.
	/// </summary>
	void OnCheckedHeaderChanged(bool check) {
		for (int i = 0; i < m_cfg_init_I.Length; ++i) 
			m_cfg_init_I[i].Selected = check;
		for (int i = 0; i < m_cfg_init_II.Length; ++i) 
			m_cfg_init_II[i].Selected = check;
		m_data.grid.EndEdit();
		m_data.grid.InvalidateColumn(m_data.selected.Index);
	}

	/// <summary>
	/// A null argument repaints the whole grid. With both flags a single cell is repainted, with
	/// one flag a column or a row, and with neither nothing.
	/// </summary>
	void refreshDataGridView(RefreshGrid r) {
		if (m_data.grid.InvokeRequired) {
			m_data.grid.Invoke(new RefreshGrid.EventHandler(refreshDataGridView), r);
		} else {
			if (r == null) {
				m_data.grid.Invalidate();
				return;
			}
			bool column = r.column;
			if (column && r.row) {
				m_data.grid.InvalidateCell(r.c, r.r);
			} else if (column) {
				m_data.grid.InvalidateColumn(r.c);
			} else if (r.row) {
				m_data.grid.InvalidateRow(r.r);
			}
		}
	}

	
	/// <summary>
	/// Sets the range tooltips on the frequency and transponder cells of each current row; rows
	/// added later do not get them until this runs again.
	/// </summary>
	void setToolTip(CRange range) {
		int frequencyMax = range.FrequencyMax;
		int frequencyMin = range.FrequencyMin;
		string tipFrequency = Module1.rangeToolTip(@"Intermediate Frequency", frequencyMin, frequencyMax);
		int transponderMax = range.TransponderMax;
		int transponderMin = range.TransponderMin;
		string tipTransponder = Module1.rangeToolTip(@"Frequency", transponderMin, transponderMax);
		for (int i=0; i<m_data.grid.RowCount; ++i) {
			m_data.grid[m_data.frequency.Index, i].ToolTipText = tipFrequency;
			m_data.grid[m_data.transponder.Index, i].ToolTipText = tipTransponder;
		}
		GC.KeepAlive(this);
	}

	void OnFrequencyChanged(DB_UB_Config sender, decimal freq) {
		// The value from the range replaces what was typed in the edited row and in the other
		// selected rows.
		decimal transponder = m_range.getFrequency(freq);
		// The edited row is updated even when it is not selected, and other rows change only when
		// the edited row is selected.
		sender.frequency = transponder;
		if (sender.Selected) {
			for (int i=0; i<m_cfg.Length; ++i)
				if (m_cfg[i].Selected)
					m_cfg[i].frequency = transponder;
		}
		m_data.grid.InvalidateColumn(m_data.frequency.Index);
	}

	/// <summary>
	/// Works like OnFrequencyChanged but uses the range's transponder conversion.
	/// </summary>
	void OnTransponderChanged(DB_UB_Config sender, decimal freq) {
		Decimal transponder = m_range.getTransponder(freq);
		sender.transponder = transponder;
		if (sender.Selected) {
			for (int i=0; i<m_cfg.Length; ++i)
				if (m_cfg[i].Selected)
					m_cfg[i].transponder = transponder;
		}
		m_data.grid.InvalidateColumn(m_data.transponder.Index);
	}

	/// <summary>
	/// Polarization is copied unchanged; position and pin follow the same pattern below.
	/// </summary>
	void OnPolarizationChanged(DB_UB_Config sender, POLARIZATION polarization) {
		sender.polarization = polarization;
		if (sender.Selected)
			for (int i=0; i<m_cfg.Length; ++i)
				if (m_cfg[i].Selected)
					m_cfg[i].polarization = polarization;
		m_data.grid.InvalidateColumn(m_data.polarization.Index);
	}

	void OnPositionChanged(DB_UB_Config sender, POSITION position) {
		sender.position = position;
		if (sender.Selected)
			for (int i=0; i<m_cfg.Length; ++i)
				if (m_cfg[i].Selected)
					m_cfg[i].position = position;
		m_data.grid.InvalidateColumn(m_data.position.Index);
	}

	void OnPinChanged(DB_UB_Config sender, int pin) {
		sender.pin = pin;
		if (sender.Selected)
			for (int i=0; i<m_cfg.Length; ++i)
				if (m_cfg[i].Selected)
					m_cfg[i].pin = pin;
		// The whole column is invalidated, because any selected row may have changed.
		m_data.grid.InvalidateColumn(m_data.pin.Index);
	}
}

/*
 * Drives a tab that lets the user send either a predefined frame or a hand-built one, by raising
 * Request with a CRequest that wraps the chosen CFilter. The constructor wires the control events
 * and creates 32 hidden hex text boxes. It also fills the frame list, plus a checked list of
 * groups whose flag bits hide frames when a group is unchecked. Selecting a frame copies its send
 * bytes, receive count, check boxes and sleep value into the controls and shows the frame in the
 * property grid; editing the grid reloads those controls. Answers reach onAnswer and are
 * marshalled to the UI thread before the receive box and grid are updated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class CTabFrameGen
{
	#region Private members

	/// <summary>
	/// Every predefined frame. Being in this array is how onAnswer tells these frames apart from
	/// the CCustomFrame objects built in manual mode.
	/// </summary>
	private CFilter[] m_frame;
	/// <summary>
	/// Kept in the same order as the filter list items, so the checked state of item i belongs to
	/// m_group[i].
	/// </summary>
	private Group[] m_group;
	/// <summary>
	/// A fixed pool of 32 boxes, one hex byte each, shared by every frame that is loaded into the
	/// controls.
	/// </summary>
	private TextBox[] m_textBox;
	private Data m_data;

	#endregion Private members

	#region Public members

	public event RequestEventHandler Request;
	public class Data
	{
		public Panel panel;
		public CheckedListBox filter;
		public ListBox frames;
		public NumericUpDown sendBytes;
		public NumericUpDown receiveBytes;
		public FlowLayoutPanel sendBuffer;
		public RichTextBox receiveBuffer;
		public CheckBox toggle;
		public CheckBox V13to18;
		public CheckBox V18to13;
		public NumericUpDown sleep;
		public Button crc;
		public CheckBox manual;
		public Button send;
		public PropertyGrid propertyGrid;
	}
	public CTabFrameGen(Data data)
	{
		int i;
		#region ======================== Initialization ========================

		const int NB_BYTES			= 0x00;
		const int SLEEP_BEFOR_READING_IN_MS = 3600;

		m_data = data;
		m_data.crc.Text = "Compute CRC";

		m_data.sendBytes.ValueChanged += new EventHandler(onValueChanged);
		m_data.filter.SelectedIndexChanged += new EventHandler(onSelectedFilterChanged);
		m_data.filter.DoubleClick += new EventHandler(onSelectedFilterChanged);
		m_data.send.Click += new EventHandler(onClick);
		m_data.crc.Click += new EventHandler(onClick);
		m_data.manual.CheckedChanged += new EventHandler(onCheckedChanged);		

		m_data.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(onPropertyValueChanged);

		// The boxes start hidden; onValueChanged shows only as many as sendBytes asks for.
		m_textBox = new TextBox[32];
		for (i = 0; i < m_textBox.Length; ++i)
		{
			TextBox textBox = new TextBox();
			textBox.Text = "00";
			textBox.Size = new Size(20, 20);
			textBox.Visible = false;
			m_textBox[i] = textBox;
			m_data.sendBuffer.Controls.Add(textBox);
		}
		CNumeric.setValue(m_data.sendBytes, NB_BYTES, NB_BYTES, m_textBox.Length);
		CNumeric.setValue(m_data.receiveBytes, NB_BYTES, NB_BYTES, m_textBox.Length);
		CNumeric.setValue(m_data.sleep, NB_BYTES, NB_BYTES, SLEEP_BEFOR_READING_IN_MS);

		m_frame = new CFilter[] 
		{
			#region Dlnb

			new CFrameDlnbCfgRequest(),
			new CFrameDlnbConfig(),
			new CFrameDlnbCommit(),
			new CFramePowerOffI(0),
			new CFrameChannelChangeI(0),
			new CFrameSatAddSetI(0, 0),
			new CFrameSatAddSetII(0, 0),
			new CFramePowerOffII(0),
			new CFrameSwitchOnCwCenterII(0),
			new CFrameSwitchOnCwCenter20MHZII(0),
			new CFrameSwitchAllOnII(0),
			new CFrameChannelChangeII(0),
			new CFrameUbContPowerSetI(0, 0),
			new CFrameUbContPowerSetII(0, 0),
			new CFrameUbCwFrqSetI(0, 0),
			new CFrameUbCwFrqSetII(0, 0),
			new CFrameUbCwFrqSetIII(0, 0),
			new CFrameUbAvail(),
			new CFrameUbPin(),
			new CFrameUbInUse(),
			new CFrameUbFreq(0),
			new CFrameUbSwitches(0),
			new CNvramEnterPersoWo(0),
			new CNvramEnterPersoRo(0),
			new CNvramEnterProgWo(0),
			new CNvramEnterProgRo(0),
			new CNvramEnterPersoWoRle(0),
			new CNvramEnterProgWoLz(0),
			new CNvramEnterProgWoLzBurst(0),
			new CNvramEnterCaptureRo(),
			new CSpectrumAcquisitionRun(),
			new CNvramRead(),
			new CNvramConfirm(0),
			new CFrameClrTiltingI(0),
			new CFrameClrTiltingII(0),
			new CFrameClrTiltingIII(0),
			new CFrameClrTiltingIV(0),
			new CFrameClrTiltingV(0),
			new CFrameUbBandwidth(0),
			new CFrameGetTemperature(),
			new CMxlSetNoiseFigure(),
			new CFrameGetChannelPower(),
			new CFrameGetGPADC(),
			new CFrameGetCustFactory1(),
			new CFrameGetCustFactory2(),
			new CFrameSetCustFactory1(),
			new CFrameSetCustFactory2(),
			new CFrameGetCfgVersion(),
			new CLornerexGetTemperature(),
			new CMxlUnlock(),
			new CFrameGetOutputPort(),
			new CLornerexResetDB(),
			new CNvramCodeRelocate(0u),
			new CNvramCrc(),
			new CFrameReset(),
			new CFrameAgcRestore(),
			new CFrameAgcAnalogEmulation(),
			new CFrameAgcFreezeOverall(),
			new CFrameAgcAutomatic(),
			new CFrameAgcFreezeInternal(),
			new CFrameGetSwVersion(),
			new CFrameGetCustSerial1(),
			new CFrameGetCustSerial2(),
			new CFrameSetCustSerial1(),
			new CFrameSetCustSerial2(),
			new CFrameTuneAllUB(),
			new CNvramBurnInRun(),
			new CNvramBurnInStatus(),
			new CNvramLtlStatus(),
			new CFrameSetGPADCLow(),
			new CFrameSetGPADCHigh(),
			new CFrameFriendlyName(),


			#endregion
		};
		// Each predefined frame reports its answer through onAnswer for as long as this object
		// exists.
		for (i = 0; i < m_frame.Length; ++i)
		{
			m_frame[i].Answer += new CFilter.AnswerEventHandler(onAnswer);
			m_data.frames.Items.Add(m_frame[i]);
		}

		// The handler is attached before SelectedIndex is set to 0, so the first frame's values
		// fill the controls at startup.
		m_data.frames.SelectedIndexChanged += new EventHandler(onSelectedFrameChanged);
		m_data.frames.SelectedIndex = 0;

		m_group = new Group[] 
			{ 
				new Group("EN50494", 0x100u), 
				new Group("EN50607", 0x200u),
				new Group("LORNEREX", 0x10000u),
				new Group("MAXLINEAR", 0x20000u),
				new Group("CUSTOM", 0x400u),
				new Group("SKY", 0x800u),
				new Group("DLNB", 0x20u),
				new Group("AGC", 0x1000u),
			};

		// Every group starts checked, which matches the full frame list loaded above.
		m_data.filter.Items.Clear();
		m_data.filter.Items.AddRange(m_group);
		for (i = 0; i < m_data.filter.Items.Count; ++i)
			m_data.filter.SetItemChecked(i, true);

		#endregion Initialization
	}

	#endregion Public members

	public void onTabVisibleChanged(bool visible)
	{
		m_data.panel.Visible = visible;
	}

	/// <summary>
	/// Matches the selected item by reference. It returns null when nothing is selected, for
	/// example after filtering has emptied the list.
	/// </summary>
	private CFilter getSelectedFilter()
	{
		for (int i = 0; i < m_frame.Length; ++i)
			if (m_data.frames.SelectedItem == m_frame[i])
				return m_frame[i];
		return null;
	}
	/// <summary>
	/// Parses the first sendBytes boxes as hex. "1F" gives 31, but "100" parses to 256, fails the
	/// &amp; ~0xff test, shows "Invalid Frame" and makes the property return null.
	/// </summary>
	private byte[] SendBuffer
	{
		get
		{
			int cb = (int)m_data.sendBytes.Value;
			byte[] command = new byte[cb];
			for (int i = 0; i < cb; ++i)
			{
				int index;

				bool ok = int.TryParse(m_textBox[i].Text, System.Globalization.NumberStyles.AllowHexSpecifier, null, out index);
				if (!ok || (index & ~0xff)!=0)
				{
					m_data.receiveBuffer.Text = "Invalid Frame";
					return null;
				}
				command[i] = (byte)index;
			}
			return command;
		}
	}

	private void onValueChanged(object sender, EventArgs e)
	{
		for (int i = 0; i < m_textBox.Length; ++i)
		{
			// With a count of 4, boxes 0 to 3 are shown and the rest are hidden, though they keep
			// their text.
			m_textBox[i].Visible = (i < (int)m_data.sendBytes.Value);
		}
	}
	private void onSelectedFrameChanged(object sender, EventArgs e)
	{
		CPic.Frame frame = null;
		CFilter filter = getSelectedFilter();
		if (filter == null)
			return;
		// The cast needs the selected filter to be a CPic.Frame.
		frame = (CPic.Frame)filter;
		// Changing sendBytes raises onValueChanged, which shows the right number of boxes for this
		// frame.
		m_data.sendBytes.Value = frame.send.Length;
		for (int i = 0; i < frame.send.Length; ++i)
			m_textBox[i].Text = frame.send[i].ToString("X2");
		m_data.receiveBytes.Value = frame.receive;
		m_data.toggle.Checked = frame.toggle;
		m_data.V13to18.Checked = frame.init;
		m_data.V18to13.Checked = frame.term;
		CNumeric.setValue(m_data.sleep, frame.sleep);
		m_data.propertyGrid.SelectedObject = filter;
	}
	private void onSelectedFilterChanged(object sender, EventArgs e)
	{
		// Collects the flags of the unchecked groups. A frame stays listed only if its Flag shares
		// no bit with them: unchecking AGC (0x1000) hides a frame flagged 0x1020 even though DLNB
		// (0x20) is still checked.
		uint bits = 0;
		for (int i = 0; i < m_group.Length; ++i)
			if (!m_data.filter.GetItemChecked(i))
				bits |= m_group[i].Flag;

		// Clearing the list drops the selection, so getSelectedFilter may then return null.
		m_data.frames.Items.Clear();
		for (int i = 0; i < m_frame.Length; ++i)
			if ((m_frame[i].Flag & bits) == 0u)
				m_data.frames.Items.Add(m_frame[i]);
	}
	/// <summary>
	/// Shared by the Send and CRC buttons; the sender picks the branch.
	/// </summary>
	private void onClick(object sender, EventArgs e)
	{
		byte[] arr = null;
		CFilter filter = null;
		if (sender == m_data.send)
		{
			filter = null;
			m_data.receiveBuffer.Text="";
			if (!m_data.manual.Checked)
			{
				filter = getSelectedFilter();
			}
			else
			{
				byte[] command=SendBuffer;
				if (command==null)
					return;
				// A manual frame is built fresh from the current control values on every click, so
				// it needs its own Answer subscription.
				filter = new CCustomFrame(command, (int)m_data.receiveBytes.Value, m_data.toggle.Checked, m_data.V13to18.Checked, m_data.V18to13.Checked, (int)m_data.sleep.Value);
				filter.Answer += new CFilter.AnswerEventHandler(onAnswer);
			}
			// Copying the event to a local keeps the null check and the call on the same delegate.
			RequestEventHandler handler = Request;
			if (handler != null)
				handler(this, new CRequest(filter));
		}
		else if (sender == m_data.crc)
		{
			arr = SendBuffer;
			if (arr == null)
				return;
			// The checksum overwrites the last box. With zero or one byte, nothing is written.
			if (arr.Length > 1)
			{
				byte crc = CCrcFrame.checksum(arr, arr.Length);
				m_textBox[arr.Length - 1].Text = crc.ToString("X2");
			}
		}
	}

	/// <summary>
	/// Manual mode unlocks the editing controls. Otherwise they stay locked and only show the
	/// selected frame's values.
	/// </summary>
	private void onCheckedChanged(object sender, EventArgs e)
	{
		bool enabled = m_data.manual.Checked;

		m_data.receiveBytes.Enabled = enabled;
		m_data.toggle.Enabled = enabled;
		m_data.V13to18.Enabled = enabled;
		m_data.V18to13.Enabled = enabled;
		m_data.sleep.Enabled = enabled;
		m_data.crc.Enabled = enabled;
		m_data.sendBytes.Enabled = enabled;
		m_data.receiveBytes.Enabled = enabled;
		m_data.sendBuffer.Enabled = enabled;
	}

	/// <summary>
	/// Reloads the controls from the edited frame so that they match its new property values.
	/// </summary>
	private void onPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
	{
		onSelectedFrameChanged(null, null);
	}

	#region Event Handlers

	/// <summary>
	/// Lets onPropertyChanged and onRichTextChanged re-invoke themselves on the control's thread.
	/// </summary>
	private delegate void AnserEventHandler(byte[] answer);
	/// <summary>
	/// Every answer goes to the receive box. The grid is refreshed only for predefined frames,
	/// because only those are ever shown in it.
	/// </summary>
	private void onAnswer(object sender, byte[] answer)
	{
		onRichTextChanged(answer);
		for (int i = 0; i < m_frame.Length; ++i)
			if (m_frame[i] == sender)
			{
				onPropertyChanged(answer);
				break;
			}
	}
	private void onPropertyChanged(byte[] answer)
	{
		// When called from another thread, the method runs itself again through Invoke on the
		// grid's thread with the same answer, then returns.
		if (m_data.propertyGrid.InvokeRequired)
		{
			AnserEventHandler eh = new AnserEventHandler(onPropertyChanged);
			object[] arr = new object[]{answer};
			m_data.propertyGrid.Invoke(eh, arr);
			return;
		}
		m_data.propertyGrid.Refresh();
	}
	/// <summary>
	/// Uses the same Invoke pattern as onPropertyChanged, this time on the receive box.
	/// </summary>
	private void onRichTextChanged(byte[] answer)
	{
		if (m_data.receiveBuffer.InvokeRequired)
		{
			AnserEventHandler eh = new AnserEventHandler(onRichTextChanged);
			object[] objs = new Object[]{answer};
			m_data.receiveBuffer.Invoke(eh, objs);
			return;
		}
		m_data.receiveBuffer.Text = CStringConverter.ToHex(answer);
	}
	#endregion Event Handlers

	/// <summary>
	/// One entry of the filter list: ToString supplies the name shown, and Flag is the bit tested
	/// against each frame's Flag.
	/// </summary>
	private class Group
	{
		public string Name;
		public uint Flag;
		public Group(string name, uint flag)
		{
			Name = name;
			Flag = flag;
		}
		public override string ToString()
		{
			string name = Name;
			return name;
		}
	}
}

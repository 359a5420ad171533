/*
 * Binds the tab's designer controls into grouped references, shows programmer timings and status,
 * and turns button clicks into CRequest objects raised through the Request event. Read requests
 * carry onRequestPerformed as their Done callback, which moves to the UI thread and writes the
 * returned voltages, selections, button function, auto standby and timings back into the controls.
 * Timing arrays always pass through init_timing, which sets each NumericUpDown's range before its
 * value. setDefault bundles default timings, a default status and a send-frame request into one
 * composite request. Every handler reads m_data, so the constructor must finish before any of them
 * run.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

// base class
using View = PRIRIRO.GUI.ProgrammerView;

// Request
using Request = CRequest;
using Type = CRequest.TYPE;

// Pic
using Pic = CPic;
using Status = CPic.Status;
using Config = CPic.CFG;
using BtnFunction = CPic.BtnFunction;


public class CTabProgrammer: View
{

	public event RequestEventHandler Request;
	
	protected void raise_Request( object sender, CRequest req )
	{
		// Copying the delegate to a local means a subscriber removed between the null check and
		// the call cannot cause a null reference.
		RequestEventHandler handler = Request;
		
		if( handler != null )
			handler( sender, req );
	}
	
	public static uint[] Default_Timings
	{
		get
		{
			// A fresh array is built on each get, so a caller that keeps or edits the result, as
			// setDefault does, never changes the defaults seen later. It has five entries, one per
			// timing control.
			return new uint[]{ 15, 15, 15, 150, 15 };
		}
	}
	
	// UI
	public class Data
	{
		public Panel panel;
		public Timing timing;
		public Status status;
		
		//-----------------------------------------------------------------------
		public Data()
		{
			timing = new Timing();
			status = new Status();
		}
		
		public class Timing
		{
			public NumericUpDown[] value;
			public Button programmer; // read programmer's current timing
			public Button dflt;       // default values
			public Button apply;      // apply current
		}
		public class Status
		{
			public Label DC_in;
			public Label lnb_in;
			public Label lnb_loop;
			public RadioButton V0;
			public RadioButton V13;
			public RadioButton V18;
			public RadioButton tone_on;
			public RadioButton tone_off;
			public RadioButton loop_on;
			public RadioButton loop_off;
		}
	};
	Data m_data;
	
	//---------------------------------------------------------------------------
	
	public CTabProgrammer()
	{
		m_data = null;

		try
		{
			m_data = new Data();
			
			m_data.panel = panel17;
			
			// This array's order fixes the timing index order used by init_timing and the apply
			// loop; index 3 is the one given a 16-bit range.
			m_data.timing.value = new []{ numericUpDown19, numericUpDown15, numericUpDown22, numericUpDown21, numericUpDown20 };
			m_data.timing.programmer = button14;
			m_data.timing.dflt       = button15;
			m_data.timing.apply      = button19;
			
			m_data.status.DC_in     = label57;
			m_data.status.lnb_in    = label58;
			m_data.status.lnb_loop  = label59;
			m_data.status.V0        = radioButton14;
			m_data.status.V13       = radioButton15;
			m_data.status.V18       = radioButton16;
			m_data.status.tone_on   = radioButton17;
			m_data.status.tone_off  = radioButton18;
			m_data.status.loop_on   = radioButton19;
			m_data.status.loop_off  = radioButton20;
			
			// initialize timing
			init_timing( Default_Timings );
			
			// texts
			m_data.timing.programmer.Text = "Programmer's values";
			m_data.timing.dflt.Text       = "Default values";
			m_data.timing.apply.Text      = "Apply";
			statusReadBtn.Text            = "Refresh";
			statusApplyBtn.Text           = "Apply";
			
			// events
			m_data.timing.programmer.Click += onClick;
			m_data.timing.dflt.Click       += onClick;
			m_data.timing.apply.Click      += onClick;
			statusReadBtn.Click            += onClick;
			statusApplyBtn.Click           += onClick;

			// initialize
			m_data.status.DC_in.Text    = "";
			m_data.status.lnb_in.Text   = "";
			m_data.status.lnb_loop.Text = "";
			m_data.status.V0.Text       = "0 V";
			m_data.status.V13.Text      = "13 V";
			m_data.status.V18.Text      = "18 V";
			m_data.status.tone_on.Text  = "On";
			m_data.status.tone_off.Text = "Off";
			m_data.status.loop_on.Text  = "On";
			m_data.status.loop_off.Text = "Off";
		}
		catch
		{
			// If binding fails, the partially built control is disposed before the exception is
			// rethrown.
			base.Dispose();
			throw;
		}
	}
	
	// events from device
	public void onProgrammerDetection( bool detected )
	{
		// Reading and applying need a detected programmer; the default button stays enabled
		// because it only changes local controls.
		m_data.timing.programmer.Enabled = detected;
		m_data.timing.apply.Enabled      = detected;
	}
	
	public void onTabVisibleChanged( bool visible )
	{
		if( visible )
		{
			// Showing the tab first asks the device for current timings and status; passing null
			// is fine because onClick never reads its EventArgs.
			onClick( m_data.timing.programmer, null );
			onClick( statusReadBtn, null );
		}
		
		Visible = visible;
		
		if( visible )
		{
			BringToFront();
			m_data.panel.BringToFront();
			Invalidate();
		}
	}

	public void setDefault()
	{
		Request req;
		Status sta;
		
		// set default status
		sta = new Status( Config.CFG_SET_13V, false, false );
		
		sta.btnFunction = BtnFunction.ON_THE_GO;
		sta.autoStandbyMin = -1; // disabled
		
		req  = new Request(Type.PROGRAMMER_STATUS);
		req.Status = sta;
		
		// Timings, status and send-frame are wrapped in this order into one composite request, so
		// subscribers receive a single event.
		Request[] reqs = new Request[]{
			              new Request(Type.PROGRAMMER_TIMINGS),
			              req,
			              new Request(Type.PROGRAMMER_SEND_FRAME)
	                     };
		// reqs[0] is the timings request.
		reqs[0].Timings = Default_Timings;
		
		raise_Request(this, new Request(reqs));  // make the send event happen.
	}
	
	private void init_timing( uint[] timings )
	{
		const int max_uint8  = (int)byte.MaxValue;    // 2^8-1
		const int min_uint8  = 0x00;
		
		const int max_uint16 = (int)ushort.MaxValue;  // 2^16-1
		

		// A length mismatch leaves every control unchanged without error. Minimum and Maximum are
		// set before Value because NumericUpDown throws when Value falls outside its range: 150
		// fits index 3 (0 to 65535), but 300 at index 0 (0 to 255) would throw.
		if( timings.Length == m_data.timing.value.Length )
		{
			NumericUpDown v;
			
			v          = m_data.timing.value[0];
			v.Minimum  = min_uint8;
			v.Maximum  = max_uint8;
			v.Value    = timings[0];
			
			v          = m_data.timing.value[1];
			v.Minimum  = min_uint8;
			v.Maximum  = max_uint8;
			v.Value    = timings[1];
			
			v          = m_data.timing.value[2];
			v.Minimum  = min_uint8;
			v.Maximum  = max_uint8;
			v.Value    = timings[2];
			
			v          = m_data.timing.value[3];
			v.Minimum  = min_uint8;
			v.Maximum  = max_uint16;
			v.Value    = timings[3];
			
			v          = m_data.timing.value[4];
			v.Minimum  = min_uint8;
			v.Maximum  = max_uint8;
			v.Value    = timings[4];
			
			GC.KeepAlive(this);
		}
	}
	
	private void onRequestPerformed( Request req )
	{
		const int autoStandbyMax = 254;
		const int autoStandbyMin = -1; // -1 for disable message

		double[] volt;
		
		// The Done callback may arrive on another thread; Invoke re-enters this method
		// synchronously on the panel's UI thread with the same request.
		if( m_data.panel.InvokeRequired )
		{
			m_data.panel.Invoke( new Action<Request>( onRequestPerformed ), new object[]{ req } );
		}
		else
		{
			// write status
			
			if( req.Status != null )
			{
				// write status
				if( (volt=req.Status.voltages) != null )
				{
					// Indexes 0 to 2 are taken as DC in, LNB in and LNB loop, so at least three
					// entries are expected; index 3 is optional. A reading of 12.3456 shows as
					// "12.35 V".
					m_data.status.DC_in.Text    = Math.Round( volt[0],2 ) + " V";
					m_data.status.lnb_in.Text   = Math.Round( req.Status.voltages[1],2 ) + " V";
					m_data.status.lnb_loop.Text = Math.Round( req.Status.voltages[2],2 ) + " V";
					
					double[] voltages = req.Status.voltages;
		
					if( voltages.Length >= 4)
						this.batVoltageLabel.Text = Math.Round( voltages[3],2 ) + " V";
				}
				// A voltage matching none of the three configs leaves all three buttons unchecked.
				m_data.status.V0.Checked       = (req.Status.sta_voltage == Config.CFG_SET_0V);
				m_data.status.V13.Checked      = (req.Status.sta_voltage == Config.CFG_SET_13V);
				m_data.status.V18.Checked      = (req.Status.sta_voltage == Config.CFG_SET_18V);
				m_data.status.tone_on.Checked  = req.Status.sta_22kHz;
				m_data.status.tone_off.Checked = !req.Status.sta_22kHz;
				m_data.status.loop_on.Checked  = req.Status.sta_loop;
				m_data.status.loop_off.Checked = !req.Status.sta_loop;
				
				// on the go
				
				if( req.Status.btnFunction == BtnFunction.SCAN_SWITCH )
				{
					scanSwitchBtn.Checked = true;
					onTheGoBtn.Checked = false;
				}
				else
				{
					scanSwitchBtn.Checked = false;
					onTheGoBtn.Checked = true;
				}
				
				// auto standby
				int asm = req.Status.autoStandbyMin;
				
				// Values from -1 to 254 enable the group and load the control; for example 255
				// only disables the group and leaves the old number in place.
				if( asm >= autoStandbyMin && asm <= autoStandbyMax )
				{			
					
					autoStandbyGroupBox.Enabled = true;
					
					NumericUpDown v;
				
					v          = autoStandbyNumericUpDown;
					v.Minimum  = autoStandbyMin;
					v.Maximum  = autoStandbyMax;
					v.Value    = req.Status.autoStandbyMin;
				}
				else
					autoStandbyGroupBox.Enabled = false;
			}
			
			// write timing
			
			uint[] timings = req.Timings;
			
			// Status-only replies carry no timings, so the timing controls stay as they are.
			if( timings != null )
			{
				init_timing( timings );
			}
			
			GC.KeepAlive(this);
		}
	}
	private void onClick( object sender, EventArgs e )
	{
		Data.Timing timing = m_data.timing;
		
		// Both buttons send PROGRAMMER_TIMINGS: the read variant has a callback and no timings,
		// while apply carries timings but no callback, so its reply is not written back.
		if( sender==timing.programmer || sender==timing.apply )
		{
			
			Request req = new Request(Type.PROGRAMMER_TIMINGS);
			
			if( sender == timing.programmer )
			{
				req.Done = onRequestPerformed;
			}
			else if( sender == timing.apply )
			{
				req.Timings = new uint[timing.value.Length];
				
				for( int i=0;  i < m_data.timing.value.Length;  i += 1 )
				{
					// Values are whole numbers within 0 to 65535, so truncating to int and casting
					// to uint loses nothing.
					uint value = (uint)decimal.ToInt32( m_data.timing.value[i].Value );
					req.Timings[i] = value;
				}
			}
			
			raise_Request( this, req );
		}
		else if( sender == timing.dflt )
		{
			// Only the local controls are reset; nothing is sent until Apply is pressed.
			init_timing( Default_Timings );
		}
		else if( sender == statusReadBtn || sender == statusApplyBtn )
		{
			Request req = new Request( Type.PROGRAMMER_STATUS );
			
			// Apply also gets the callback, so the device's reply refreshes the controls after
			// applying.
			req.Done = onRequestPerformed;
			
			if( sender == statusApplyBtn )
			{
				Status sta;
				
				{
					// If no voltage button is checked, INVALID is sent as the voltage config.
					Config cfg  = Config.INVALID;
					
					if(      m_data.status.V0.Checked  ) cfg = Config.CFG_SET_0V;
					else if( m_data.status.V13.Checked ) cfg = Config.CFG_SET_13V;
					else if( m_data.status.V18.Checked ) cfg = Config.CFG_SET_18V;
					
					bool set22kHz       = m_data.status.tone_on.Checked;
					bool setLoop        = m_data.status.loop_on.Checked;
					
					sta = new Status( cfg, set22kHz, setLoop );
				}
				
				// button function
				{
					// A checked scan-switch button gives the BtnFunction with numeric value 1,
					// otherwise value 0.
					int val = (scanSwitchBtn.Checked)? 1 : 0;
					BtnFunction function = (BtnFunction)val;
					
					sta.btnFunction = function;
				}
				
				// auto standby
				if( autoStandbyNumericUpDown.Enabled )
				{
					// Enabled is false while the group box is disabled, so an out-of-range reading
					// is never sent back; the Status then keeps whatever its constructor set.
					int asm = decimal.ToInt32(autoStandbyNumericUpDown.Value);
				
					sta.autoStandbyMin = asm;
				}
				
				req.Status = sta;
			}
			
			raise_Request( this, req );
		}
	}
}

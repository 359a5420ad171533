using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using MyCommLib;
using PRIRIRO;


/*
Summary      : Manage display and user interaction with Self-Test tab
*/

public partial class CTabDevSelftest : CPlot
{
    /**
    // Data structure to Get/Set the display element. Mostly for readability.
    **/
    public class Data
    {
        /** Main panel */
        public System.Windows.Forms.Panel panel;
        /** Plot panel */
        public System.Windows.Forms.Panel plot;
        /** Mode selection: BURN IN */
        public System.Windows.Forms.RadioButton modeBurnIn;
        /** Mode selection: LTL */
        public System.Windows.Forms.RadioButton modeLTL;
        /** Mode selection: Spectrum */
        public System.Windows.Forms.RadioButton modeSpectrum;
        /** Parameters to control the Burn In software */
        public BurnInRun burnInRun = new BurnInRun();
        /** Parameters to control the spectrum analyser */
        public SpectrumRun spectrumRun = new SpectrumRun();
        /** Burn In result record */
        public BurnInStatus burnInStatus = new BurnInStatus();
        /** LTL result record */
        public LTLStatus ltlStatus = new LTLStatus();
        /** Plot control */
        public Display display = new Display();
        /**
        // Burn In control parameters
        **/
        public class BurnInRun
        {
            /** The panel that contains all the controls for Burn In */
            public System.Windows.Forms.Panel panel;
            /** Si checked, power up equipment: tuner first, then equipment, then proceed with burn in if there is some more delay */
            public System.Windows.Forms.CheckBox delay;
            /** Si checked, halt the device in case of register read fail. The device must be (manually) rebooted to restart the test */
            public System.Windows.Forms.CheckBox halt;
            /** Kind of pattern: Register readout/2 reg, other 8 reg */
            public System.Windows.Forms.RadioButton pattern_all;
            /** Kind of pattern: Register readout/2 reg, other 8 reg */
            public System.Windows.Forms.RadioButton pattern_seq;
            /** Number of error at which the burn in software stops. 0->Unlimited */
            public System.Windows.Forms.NumericUpDown duration;
            /** Maximum number of axis error at which the burn should stop */
            public System.Windows.Forms.NumericUpDown errors;
            /** Start button */
            public System.Windows.Forms.Button start;
            /** Stop button */
            public System.Windows.Forms.Button stop;
        }

        /**
        // The burn in status contains a collection of error bit, organized like the reboot one in 
        // CTabDevStatus, and fully managed by burnInStatusControl object
        **/
        public class BurnInStatus
        {
            /** Panel surrounding the reboot status */
            public System.Windows.Forms.Panel panel;
        }

        /**
        // LTL result record.
        **/
        public class LTLStatus
        {
            /** Panel surrounding the LTL Status */
            public System.Windows.Forms.Panel panel;
            /** Minimum operational time */
            public System.Windows.Forms.Label hours;
            /** Number of reboot within the log */
            public System.Windows.Forms.Label reboot;
            /** Minimum temperature seen withint the log */
            public System.Windows.Forms.Label Tmin;
            /** Maximum temperature */
            public System.Windows.Forms.Label Tmax;
            /** Button to update the status */
            public System.Windows.Forms.Button update;
        }

        /**
        // Spectrum parameters.
        **/
        public class SpectrumRun
        {
            /** The panel that contains all spectrum controls */
            public System.Windows.Forms.Panel panel;
            /** Start frequency of a spectrum. The resolution depend on the other parameters */
            public System.Windows.Forms.NumericUpDown freq_start;
            /** Stop freequency of a spectrum */
            public System.Windows.Forms.NumericUpDown freq_stop;
            /** Ask the equipment to average a number of spectrms before returning them. 
            // For some reason, if asvg > 1, an artificial curve is added
            **/
            public System.Windows.Forms.NumericUpDown samples;
            /** Percentage of incoming signal consumed to produce 1 spectrum. if 100, the time it takes to get a spectrum 
            // is the pass * avg
            **/
            public System.Windows.Forms.NumericUpDown FFT;
            /** Not used */
            public System.Windows.Forms.CheckBox wideband;
            /** The GroupBox that surround the Sat + pol + band */
            public System.Windows.Forms.GroupBox band;
            /** Satellite A */
            public System.Windows.Forms.RadioButton sat_A;
            /** Satellite B */
            public System.Windows.Forms.RadioButton sat_B;
            /** Satellite C */
            public System.Windows.Forms.RadioButton sat_C;
            /** Satellite D */
            public System.Windows.Forms.RadioButton sat_D;
            /** Vertical polarization */
            public System.Windows.Forms.RadioButton vertical;
            /** horizontal polarization */
            public System.Windows.Forms.RadioButton horizontal;
            /** Low band (LO is 9.75GHz) */
            public System.Windows.Forms.RadioButton low;
            /** High band (LO is 10.6GHz) */
            public System.Windows.Forms.RadioButton high;
            /** Start button */
            public System.Windows.Forms.Button start;
            /// <summary>Circuit Capital et Rehausse I - 1+3 param</summary>
			public SpectrumParams quatroParams ;

			/// <summary>Circuit Capital et Rehausse II - 2+2 param</summary>
			public SpectrumParams widebandParams ;

			/// <summary>
			/// Update spectrum parameters, according to the selected band
			/// </summary>
			public void updateParams(bool showWideband)
			{
				const int MIN_SAMPLES = 0;
				const int MIN_SAMPLES_NEW = 0x0800;
				const int MIN_FREQ_NEW = 0x012C;
				const int MAX_FREQ_NEW = 0x092C;

				if(showWideband)
				{
					// Switch to wideband mode:

					// save quatro parameters before overwriting
					this.quatroParams.startFreq = this.freq_start.Value;
					this.quatroParams.stopFreq = this.freq_stop.Value;
					this.quatroParams.samples = this.samples.Value;

					// restore samples parameters if not initialised
                    if(widebandParams.samples == MIN_SAMPLES)
					{
                        // Both branches save the displayed values before overwriting them, so
                        // toggling back and forth restores each mode's own settings. Values are
                        // assigned as they stand, so a stored value outside the control's
                        // Minimum/Maximum makes the NumericUpDown throw.
                        widebandParams.samples = MIN_SAMPLES_NEW;
                        widebandParams.startFreq = MIN_FREQ_NEW;
                        widebandParams.stopFreq = MAX_FREQ_NEW;
					}

					// display parameters
                    this.freq_start.Value = this.widebandParams.startFreq;
                    this.freq_stop.Value = this.widebandParams.stopFreq;
                    this.samples.Value = this.widebandParams.samples;
				}
				else
				{
					// Switch to quatro mode:

					// save wideband parameters before overwriting
                    this.widebandParams.startFreq = this.freq_start.Value;
                    this.widebandParams.stopFreq = this.freq_stop.Value;
                    this.widebandParams.samples = this.samples.Value;

					// display parameters
					this.freq_start.Value = this.quatroParams.startFreq;
					this.freq_stop.Value = this.quatroParams.stopFreq;
					this.samples.Value = this.quatroParams.samples;
				}
			}

			/// <summary>
			/// Circuit Capital et Rehausse I - 1+3
            /// Circuit Capital et Rehausse II - 2+2
			/// Parameters of a spectrum
			/// </summary>
			public struct SpectrumParams
			{
				/// <summary>Start frequency [MHz]</summary>
				public decimal startFreq;
				/// <summary>Stop frequency [MHz]</summary>
				public decimal stopFreq;
				/// <summary>Number of samples to average. Must be a divisor of 1024. Default is 1</summary>
				public decimal samples;
			}

		}// SpectrumRun

        /**
        // Graphic control, on Time for bunr in and LTL, on Frequency for Spectrum
        **/
        public class Display
        {
            /** Panel which surrounds all display control (New group) */
            public System.Windows.Forms.Panel panel;
            /** Controls of X axis (Only origin is used) */
            public Scale Xscale = new Scale();
            /** Controls of Y axis*/
            public Scale Yscale = new Scale();
            
            /**
            // Axis control for the graphic
            **/
            public class Scale
            {
                
                /** Display the axis */
                public System.Windows.Forms.CheckBox axis;
                /** Compute automatically the scale */
                public System.Windows.Forms.CheckBox autoscale;
                /** Position where the scale start */
                public System.Windows.Forms.NumericUpDown origin;
                /** Size, in units, of the plot grid */
                public System.Windows.Forms.NumericUpDown graduation;
                /** Number of graduation */
                public System.Windows.Forms.NumericUpDown step;
                /** Data min value */
                public System.Windows.Forms.NumericUpDown min;
                /** Data max value */
                public System.Windows.Forms.NumericUpDown max;
                
                public void set(ScaleInfo scale)
                {
                    this.origin.refresh( (decimal)scale.min );
                    this.graduation.refresh( (decimal)scale.graduation );
                    this.step.refresh( (decimal)scale.step );
                    GC.KeepAlive(this);
                }
            }
        }
    }

    /** Kind of values controlled in the tab */
    private enum REQUEST
    {
        NONE,
        BURN_IN,
        LTL,
        SPECTRUM,
    }

    /**
    // Tab control singleton
    **/
    private Data m_data;
    /** Custom buttons located the the bottom */
    private PRIRIRO.SelfTestButtons m_buttons;
    /** Panel the show burn in status and status like cirult capital or rehausse connected */
    private PRIRIRO.BurnInStatusControl m_burnInStatusCntrl;
    /** To export file */
    private SaveFileDialog m_saveFileDialog = null;

    private REQUEST m_request = REQUEST.NONE;

    /** Reference to the probe info in order to ... */
    private CVersion.Probe m_probe;
    /** Singleton to hold the burn in data - only last one is saved */
    private CBurnIn m_burnIn;
    /** An array of LTL */
    private CLongTermLog[] m_ltl;
    /** The interface to the spectrum analysis */
    private CSpectrum m_spectrum;
    /** the reference to a burn in status load from device, or file */
    private CNvramBurnInStatus m_burnInStatus;
    /** the reference to a LTL status */
    private CNvramLtlStatus m_ltlStatus;


    /** Instance to query or spectrum analysis. It is cleared and recreate on click */
    private CSpectrumAcquisitionRun m_capture;

    /** Event to the Application to proceed with an CRequest */
    public event RequestEventHandler Request;

    public CTabDevSelftest(CResource resource, Data data)
        : base(resource, data.plot, new ScaleInfo(), new ScaleInfo())
    {
        this.m_data = data;

        // The buttons go below the display controls.
        this.m_buttons = new PRIRIRO.SelfTestButtons();
        this.m_buttons.Location = new Point(this.m_data.display.panel.Left, this.m_data.display.panel.Bottom + 5);
        this.m_data.panel.Controls.Add(this.m_buttons);
        this.m_burnInStatusCntrl = new PRIRIRO.BurnInStatusControl();
        this.m_burnInStatusCntrl.Dock = DockStyle.Fill;
        this.m_data.burnInStatus.panel.Controls.Add(this.m_burnInStatusCntrl);

        this.m_burnIn = new CBurnIn();
        this.m_spectrum = new CSpectrum();
        this.m_capture = new CSpectrumAcquisitionRun();
        this.m_burnInStatus = new CNvramBurnInStatus();
        this.m_ltlStatus = new CNvramLtlStatus();

        this.m_data.modeBurnIn.CheckedChanged += this.onModeChanged;
        this.m_data.modeLTL.CheckedChanged += this.onModeChanged;
        this.m_data.modeSpectrum.CheckedChanged += this.onModeChanged;

        this.m_data.burnInRun.start.Click += this.onClick;
        this.m_data.burnInRun.stop.Click += this.onClick;
        this.m_burnInStatusCntrl.updateBtn.Click += this.onClick;
        this.m_data.ltlStatus.update.Click += this.onClick;
        this.m_data.spectrumRun.start.Click += this.onClick;
        this.m_buttons.read.Click += this.onClick;
        this.m_buttons.readAgain.Click += this.onClick;
        this.m_buttons.save.Click += this.onExportClicked;

        this.m_data.spectrumRun.wideband.CheckedChanged += this.onCheckedChanged;
        this.m_data.spectrumRun.samples.ValueChanged += this.onSamplesValueChanged;
        this.m_data.spectrumRun.FFT.ValueChanged += this.onSamplesValueChanged;

        Data.Display.Scale x = this.m_data.display.Xscale;
        x.axis.CheckedChanged += this.onCheckedChanged;
        x.autoscale.CheckedChanged += this.onCheckedChanged;
        x.origin.ValueChanged += this.onXValueChanged;
        x.graduation.ValueChanged += this.onXValueChanged;
        x.step.ValueChanged += this.onXValueChanged;
        Data.Display.Scale y = this.m_data.display.Yscale;
        y.axis.CheckedChanged += this.onCheckedChanged;
        y.autoscale.CheckedChanged += this.onCheckedChanged;
        y.origin.ValueChanged += this.onYValueChanged;
        y.graduation.ValueChanged += this.onYValueChanged;
        y.step.ValueChanged += this.onYValueChanged;

        this.m_data.plot.AllowDrop = true;
        this.m_data.plot.DragEnter += this.onDragEnter;
        this.m_data.plot.DragDrop += this.onDragDrop;
        this.m_data.plot.DragLeave += this.onDragLeave;
        this.m_data.plot.SizeChanged += this.OnSizeChanged;

        CContextMenu.Item[] items = new CContextMenu.Item[]
        {
            new CContextMenu.Item(resource.get(CResource.ICON.DB_IMPORT), "Load", new EventHandler(this.onContextMenuLoad)),
            new CContextMenu.Item(resource.get(CResource.ICON.BUTTON_COPY), "Copy", new EventHandler(this.onContextMenuCopy))
        };
        this.m_data.plot.ContextMenuStrip = new CContextMenu(items);

        this.m_burnIn.HeaderChanged += this.onBurnInHeaderChanged;
        this.m_burnIn.SamplesRetrieved += this.onNewSamples;
        this.m_spectrum.SamplesRetrieved += this.onNewSamples;
        this.m_burnInStatus.Answer += this.onAnswer;
        this.m_ltlStatus.Answer += this.onAnswer;

        this.init_display();
        this.onModeChanged(this, EventArgs.Empty);
    }

    /**
    // Event method to notify a tab visibility changed
    **/
    public void onTabVisibleChanged(bool visible)
    {
        this.m_data.panel.Visible = visible;
        if(visible)
        {
            // When this tab is visible, hide the status notification flag
            this.m_burnInStatusCntrl.signalPanel.Visible = false;
        }
    }

    /**
    // Callback when the axis range changed on x.
    **/
    protected override int zoom(int index, int step)
    {
        // Any manual zoom turns off X autoscale, otherwise draw_grid would recompute the scale and
        // overwrite the new step on the next paint.
        this.m_data.display.Xscale.autoscale.Checked = false;

        int ss = Decimal.ToInt32(this.m_data.display.Xscale.step.Value);
        if (step < 0)
        {
            // Integer halving: a step of 1 gives 0, which is rejected so the step never drops
            // below 1, matching the control minimum set in init_display.
            ss = ss/2 ;
            if (ss < 1)
                return index;
        }
        else if (step > 0)
        {
            // Doubling can overflow int once step passes 2^30; the result then goes negative and
            // is still below ScaleInfoX.max, so it is stored unless checked first.
            ss = ss << 1;
            if (ss > ScaleInfoX.max)
                return index;

        }

        ScaleInfoX.step = ss;
        this.m_data.display.Xscale.step.refresh( (decimal)ss);
        GC.KeepAlive(this);

        // Returning the unchanged index tells the caller the zoom was refused; index + step means
        // it was applied.
        return index + step;
    }

    /**
    // plot call back.
    **/
    protected override  void paint(Graphics g, RectangleF area)
    {
        Color color = Color.White;
        g.Clear(color);

        switch (this.m_request)
        {
            case REQUEST.BURN_IN: this.paint_burnIn(g, area);
                break;
            case REQUEST.LTL: this.paint_longTermLog(g, area);
                break;
            case REQUEST.SPECTRUM: this.paint_spectrum(g, area);
                break;
        }
    }

    /**
    // Init the display (Do this at boot else zoom make the system unstable).
    **/
    private void init_display()
    {
        // int.MaxValue keeps every later Decimal.ToInt32 on these controls within int range.
        int max_range =   int.MaxValue;
        int min_X = 0;
        int min_graduation = 1;
        // The Y range of -255..255 holds the origin and data limits. The X origin and data limits
        // cannot go below 0.
        decimal min_line = -255;
        decimal max_line = 255;


        System.Windows.Forms.NumericUpDown ctrl;

        /** Do not optimize: Controls must be updated by step to avoid overflow on many unknown case */

        ctrl = this.m_data.display.Xscale.origin;
        ctrl.Minimum = min_X;
        ctrl.Maximum = max_range;
        ctrl.Value = min_X;

        ctrl = this.m_data.display.Xscale.graduation;
        ctrl.Minimum = min_graduation;
        ctrl.Maximum = max_range;
        ctrl.Value = min_graduation;

        ctrl = this.m_data.display.Xscale.step;
        ctrl.Minimum = min_graduation;
        ctrl.Maximum = max_range;
        ctrl.Value = min_graduation;

        ctrl = this.m_data.display.Xscale.min;
        ctrl.Minimum = min_X;
        ctrl.Maximum = max_range;
        ctrl.Value = min_X;

        ctrl = this.m_data.display.Xscale.max;
        ctrl.Minimum = min_X;
        ctrl.Maximum = max_range;
        // Max starts at 1 and min at 0, so the first autoscale always sees a range that is not
        // empty.
        ctrl.Value = min_graduation;

        ctrl = this.m_data.display.Yscale.origin;
        ctrl.Minimum = min_line;
        ctrl.Maximum = max_range;
        ctrl.Value = 0;

        ctrl = this.m_data.display.Yscale.graduation;
        ctrl.Minimum = min_graduation;
        ctrl.Maximum = max_range;
        ctrl.Value = min_graduation;

        ctrl = this.m_data.display.Yscale.step;
        ctrl.Minimum = min_graduation;
        ctrl.Maximum = max_range;
        ctrl.Value = min_graduation;

        ctrl = this.m_data.display.Yscale.min;
        ctrl.Minimum = min_line;
        ctrl.Maximum = max_line;
        ctrl.Value = 0;

        ctrl = this.m_data.display.Yscale.max;
        ctrl.Minimum = min_line;
        ctrl.Maximum = max_line;
        ctrl.Value = min_graduation;

        GC.KeepAlive(this);
    }

    /**
	 * Callback to receive responses :
     * - Status/CBurnInStatus
	 **/
	private void onAnswer(Object sender, byte[] answer)
	{
        // Answers arrive on a non-UI thread. The call is marshalled to the panel's thread and the
        // method runs again there, and the early return stops the body from running twice.
        if(this.m_data.panel.InvokeRequired)
        {
			CFilter.AnswerEventHandler call = new CFilter.AnswerEventHandler(this.onAnswer);
            this.m_data.panel.Invoke(call, new Object[] {sender, answer});
            return;
        }

        // Compare the sender with the known status objects:

        {
            CNvramBurnInStatus status = this.m_burnInStatus;
            // The sender is compared by reference with the status objects held by this tab.
            // Answers for any other object are ignored.
            if(sender == status)
            {
                this.m_burnInStatusCntrl.setStatus(status);
                return;
            }
        }

        {
            CNvramLtlStatus status = this.m_ltlStatus;
            if(sender == status)
            {
                this.m_data.ltlStatus.hours.Text = status.Hours.ToString();
                this.m_data.ltlStatus.reboot.Text = this.m_ltlStatus.Reboot.ToString();
                this.m_data.ltlStatus.Tmin.Text = this.m_ltlStatus.MinTemperature.ToString();
                this.m_data.ltlStatus.Tmax.Text = this.m_ltlStatus.MaxTemperature.ToString();
                return;
            }
        }
    }

    /**
    // Paint burn in
    **/
    private void paint_burnIn(Graphics g, RectangleF area)
    {
        const int MIN_TEMP = 0;
        const int MAX_TEMP = 127;

        // The casts pull separate views out of the same CBurnIn. Each view may be null, and that
        // decides what is drawn.
        CBurnIn.Command cmd = (CBurnIn.Command)this.m_burnIn;
        CBurnIn.Samples samples = (CBurnIn.Samples)this.m_burnIn;
        List<CBurnIn.SignalSample> signals = (List<CBurnIn.SignalSample>)this.m_burnIn;
        CBurnIn.Status status = (CBurnIn.Status)this.m_burnIn;

        // With no samples and no signals, the scales are reset to the init_display defaults.
        // Signals set the scale only when there are no samples.
        if(samples == null)
        {
            if(signals == null)
            {
                this.init_display();
            }
            else
            {
                // Y scale
                // When we have a status, we also have DB operational points
                if(status != null)
                {
                    this.m_data.display.Yscale.min.refresh( (decimal)status.signalMinimum() );
                    this.m_data.display.Yscale.max.refresh( (decimal)status.signalMaximum() );
                    
                }
                else
                {
                    this.m_data.display.Yscale.min.refresh(  (decimal)MIN_TEMP );
                    this.m_data.display.Yscale.max.refresh(  (decimal)MAX_TEMP );
                }

                // X scale
                this.m_data.display.Xscale.min.refresh(  (decimal)0 );
                this.m_data.display.Xscale.max.refresh(  (decimal)signals.Count );

                ScaleInfoX.min = 0;                     
                ScaleInfoX.max = signals.Count;
            }
        }
        else
        {
            // Temperature plot: Y axis
            this.m_data.display.Yscale.min.refresh(  (decimal)samples.MinTemperature );
            this.m_data.display.Yscale.max.refresh(  (decimal)samples.MaxTemperature );

            // X axis
            this.m_data.display.Xscale.min.refresh(  (decimal)0 );
            this.m_data.display.Xscale.max.refresh(  (decimal)samples.Count );
            
            ScaleInfoX.min = 0;
            ScaleInfoX.max = samples.Count;
        }


        Color white = Color.Cyan;
        Color red = Color.Red;
        Color magenta = Color.FromArgb(63, Color.Red);
        Color blue = Color.Blue;
        Color green = Color.Green;

        this.draw_grid(40, 100, 30, 10, 7);


        if(cmd != null)
        {
            float prev = 0;

            // Mark the steps of a sequence, then the end of the run
            if(cmd.Pattern == CNvramBurnInRun.PATTERN.SEQUENCE)
            {
                // For a sequence run, the vertical lines mark the quarter points of Duration. For
                // example, Duration 100 gives lines at 25, 50 and 75, plus the end line at 100.
                this.draw_vertical(g, area, cmd.Duration / 4);
                this.draw_vertical(g, area, (cmd.Duration << 1) / 4);
                this.draw_vertical(g, area, cmd.Duration * 3 / 4);
            }
            this.draw_vertical(g, area, cmd.Duration);

            if(samples != null)
            {
                int errors = 0;
                float null_temp = 0;
                float null_error = 0;

                // Point to the plot
                for (int i = ScaleInfoX.min; i < samples.Count; i++)
                {

                    // The samples are placed one unit to the right, so sample i sits at X = i + 1.
                    double pixelX = get_PixelX(i + 1);	// don't ask why (i + 1)... it works with (i) only under certain conditions...

                    float x = (float)(TranslateX + pixelX);

                    int error = samples[i];
                    // Error counts are drawn from the bottom of the Y scale, as an offset above
                    // ScaleInfoY.min, not as absolute values.
                    float y = (float)this.get_PixelY((float)ScaleInfoY.min + error);
                    float tmp = (float)this.get_PixelY(samples.get_Temperature(i));

                    // prev is 0 before the first point, so no segment is drawn until a previous
                    // point lies inside the plot area. Points left of area.Left are skipped.
                    if (prev >= area.Left)
                    {
                        // The check runs before the current error is added. The failure band
                        // therefore begins one segment after the running total first goes past
                        // cmd.Error.
                        if(errors > cmd.Error)
                        {
                            float bottom = area.Height;
                            float top = area.Top;
                            SolidBrush b = new SolidBrush(magenta);
                            g.FillRectangle(b, prev, top, x -prev, bottom);
                        }
                        errors += error;
                        this.m_pen.Color = red;
                        g.DrawLine(this.m_pen, prev, null_error, x, y);
                        this.m_pen.Color = white;
                        g.DrawLine(this.m_pen, prev, null_temp, x, tmp);
                    }

                    // The current point is kept as the start of the next segment.
                    prev = x;
                    null_temp = tmp;
                    null_error = y;
                }
            }
        }


        // Signal plot have over plot.
        if(signals != null)
        {
            float prev = 0;
            float null_val = 0;
            float null_val2 = 0;
            float null_signal = 0;
            CBurnIn.SignalSample sample = new CBurnIn.SignalSample();

            if(status != null)
                this.draw_vertical(g, area, status.Time);
            
            // Point to the plot
            for (int i = ScaleInfoX.min; i < signals.Count; i++)
            {
                sample = signals[i];

                double pixelX = get_PixelX(i + 1);	// don't ask why (i + 1)... it works with (i) only under certain conditions...

                float x = (float)(TranslateX + pixelX);
                // Reboots are offset from the bottom of the Y scale. SNR is divided by 10 before
                // plotting, so a raw 125 is drawn as 12.5.
                float reboots = (float)this.get_PixelY((float)ScaleInfoY.min + sample.reboots);
                float power = (float)this.get_PixelY(sample.power);
                float snr = (float)this.get_PixelY(((float)sample.snr / 10.0f));

                // The first point seeds the previous values, so the first segment does not start
                // from 0.
                if(i == ScaleInfoX.min)
                {
                    null_val = power;
                    null_val2 = snr;
                    null_signal = reboots;
                }

                if (prev >= area.Left)
                {
                    this.m_pen.Color = red;
                    g.DrawLine(this.m_pen, prev, null_signal, x, reboots);

                    this.m_pen.Color = green;
                    g.DrawLine(this.m_pen, prev, null_val2, x, snr);

                    this.m_pen.Color = blue;
                    g.DrawLine(this.m_pen, prev, null_val, x, power);
                }

                // Remind for next point
                prev = x;
                null_val = power;
                null_val2 = snr;
                null_signal = reboots;

            }

            Legend[] legend = new Legend[4];
            legend[0] = new Legend(Legend.Shape.Line, blue, "Power [dbuV]");
            legend[1] = new Legend(Legend.Shape.Line, green, "SNR [db]");
            legend[2] = new Legend(Legend.Shape.Line, red, "Reboots");
            legend[3] = new Legend(Legend.Shape.Rectangle, magenta, "Failure");

            paint_legend(legend);

        }
        else
        {
            
            Legend[] legend = new Legend[3];
            legend[0] = new Legend(Legend.Shape.Line, white, "Temperature[°C]");
            legend[1] = new Legend(Legend.Shape.Line, red, "Reboots");
            legend[2] = new Legend(Legend.Shape.Rectangle, magenta, "Failure");

            paint_legend(legend);
        }

        GC.KeepAlive(this);
    }

    /**
    // Paint LTL
    **/
    private void paint_longTermLog(Graphics g, RectangleF area)
    {
        // The min starts high and the max starts low, so the first log always replaces both. If no
        // log has samples, they stay inverted.
        const int TEMPERATURE_MIN = 200;
        const int TEMPERATURE_MAX = -54;

        int minTime = 0;
        int maxTime = 0;
        int minTemp = TEMPERATURE_MIN;
        int maxTemp = TEMPERATURE_MAX;

        float null_temp = 0;
        float null_reboots = 0;
        float null_channelizers = 0;


        /** Get the MIN/MAX values */
        if(this.m_ltl != null)
        {
            for(int i = 0; i < this.m_ltl.Length; ++i)
            {
                CLongTermLog.Header header = this.m_ltl[i].GetHeader();
                CLongTermLog.Samples samples = this.m_ltl[i].GetSamples();

                // A single incomplete log stops the whole LTL paint, before any scale or grid is
                // updated.
                if(header == null || samples == null)
                    return;

                // Time starts at the first log's Hours and ends at the last log's Hours + Count.
                // This relies on m_ltl being sorted, which onLtlArrayChanged does.
                if (i == 0)
                    minTime = header.Hours;

                maxTime = samples.Count + header.Hours;

                if(samples.MinTemperature < minTemp)
                    minTemp = samples.MinTemperature;
                if(samples.MaxTemperature > maxTemp)
                    maxTemp = samples.MaxTemperature;
            }

            this.m_data.display.Yscale.min.refresh( (decimal)minTemp );
            this.m_data.display.Yscale.max.refresh( (decimal)maxTemp );
            this.m_data.display.Xscale.min.refresh(  (decimal)minTime );
            this.m_data.display.Xscale.max.refresh(  (decimal)maxTime );

            ScaleInfoX.min = minTime;
            ScaleInfoX.max = maxTime;

            /**
             ** Plot.
             **/

            Color white = Color.Cyan;
            Color red = Color.Red;
            Color magenta = Color.Violet;

            this.draw_grid(50, 400, 30, 10, 32);

            for(int i = 0; i < this.m_ltl.Length; ++i)
            {
                CLongTermLog.Header header = this.m_ltl[i].GetHeader();
                CLongTermLog.Samples samples = this.m_ltl[i].GetSamples();
                // prev is reset for each log, so separate logs are never joined by a line.
                float prev = 0;

                // Draw vertical lines if waveform are contigus
                this.draw_vertical(g, area, header.Hours);
                // The end line of each log is at Hours + Count. For example, Hours 100 and 48
                // samples put it at 148.
                int four = header.Hours + samples.Count;
                this.draw_vertical(g, area, four);

                for(int j = 0; j < samples.Count; ++j)
                {

                    double pixelX = get_PixelX(header.Hours + j + 1);	// don't ask why (i + 1)... it works with (i) only under certain conditions...

                    float x = (float)(TranslateX + pixelX);

                    float temp = (float)this.get_PixelY(samples.get_Temperature(j));
                    // The variable named reboots holds get_Channelizers and channelizers holds
                    // samples[j]. The colours follow these variables.
                    float reboots = (float)this.get_PixelY((float)ScaleInfoY.min + samples.get_Channelizers(j));
                    float channelizers = (float)this.get_PixelY((float)ScaleInfoY.min + samples[j]);

                    if (prev >= area.Left)
                    {
                        this.m_pen.Color = white;
                        g.DrawLine(this.m_pen, prev, null_temp, x, temp);

                        this.m_pen.Color = magenta;
                        g.DrawLine(this.m_pen, prev, null_reboots, x, reboots);

                        this.m_pen.Color = red;
                        g.DrawLine(this.m_pen, prev, null_channelizers, x, channelizers);
                    }

                    prev = x;
                    null_temp = temp;
                    null_channelizers = channelizers;
                    null_reboots = reboots;
                }
            }


            // Legend:
            Legend[] legend = new Legend[3];
            legend[0] = new Legend(Legend.Shape.Line, white, "Temperature(°C)");
            legend[1] = new Legend(Legend.Shape.Line, red, "Reboots");
            legend[2] = new Legend(Legend.Shape.Line, magenta, "Channelizers");

            paint_legend(legend);
        }

        GC.KeepAlive(this);
    }

    /**
    // Speacrum plot function
    **/
    private void paint_spectrum(Graphics g, RectangleF area)
    {
        CSpectrum.Samples samples = (CSpectrum.Samples)this.m_spectrum;

        if(samples == null)
        {
            this.init_display();
        }
        else
        {
            this.m_data.display.Yscale.min.refresh(  (decimal)samples.Min );
            this.m_data.display.Yscale.max.refresh(  (decimal)samples.Max );
            this.m_data.display.Xscale.min.refresh(  (decimal)samples.Start );
            this.m_data.display.Xscale.max.refresh(  (decimal)samples.Stop );

            ScaleInfoX.min = samples.Start;
            ScaleInfoX.max = samples.Stop;
        }


        this.draw_grid(50, 100, 30, 20, 0);

        // readAgain is enabled only after a spectrum that is not empty has been drawn.
        if(samples != null && samples.Count != 0)
        {
            int start = samples.Start;
            int stop = samples.Stop;
            // Sample i maps to Start + i*(Stop-Start)/(Size-1), using integer division. For
            // example, Start 950, Stop 2150 and Size 1201 put sample 600 at 1550 and then draw it
            // at 1551. A Size of 1 divides by zero.
            int size = this.m_spectrum.Size;		// Number of data out of the device (AKA: Channel)

            float null_track = 0;

            this.draw_vertical(g, area, start);
            this.draw_vertical(g, area, stop);

            // Plot the spectrum:
            Color white = Color.Cyan;
            this.m_pen.Color = white;

            float prev = 0;

            for(int i = 0; i < samples.Count; i ++)
            {
                double val = get_PixelX((i*(stop-start))/(size-1)+start+1);	// don't ask why (i + 1)... it works with (i) only under certain conditions...

                float x = (float)(TranslateX + val);
                float track = (float)get_PixelY(samples[i]);

                if (prev >= area.Left)
                {
                    g.DrawLine(this.m_pen, prev, null_track, x, track);
                }

                prev = x;
                null_track = track;
            }

            // Once the spectrum is out, a reaquisition order can be sent to the CTabFilter class
            this.m_buttons.readAgain.Enabled = true;
        }
        
        Legend[] legend = new Legend[1];
        Color cyan = Color.Cyan;
        legend[0] = new Legend(Legend.Shape.Line, cyan, "dBm");
        paint_legend(legend);

        GC.KeepAlive(this);
    }

    /**
    // Mode change callback
    **/
    private void onModeChanged(Object sender, EventArgs e)
    {
        if(this.m_data.modeBurnIn.Checked)
        {
            this.m_request = REQUEST.BURN_IN;
            this.m_buttons.readAgain.Visible = false;
        }
        else if(this.m_data.modeLTL.Checked)
        {
            this.m_request = REQUEST.LTL;
            this.m_buttons.readAgain.Visible = false;
        }
        else if(this.m_data.modeSpectrum.Checked)
        {
            this.m_request = REQUEST.SPECTRUM;
            this.m_buttons.readAgain.Visible = true;
            // In spectrum mode, readAgain stays disabled until paint_spectrum draws samples.
            this.m_buttons.readAgain.Enabled = false;
        }

        // The panel visibility follows m_request. In NONE, all mode panels are hidden.
        this.m_data.burnInRun.panel.Visible = this.m_request == REQUEST.BURN_IN;
        this.m_data.spectrumRun.panel.Visible = this.m_request == REQUEST.SPECTRUM;
        this.m_data.burnInStatus.panel.Visible = this.m_request == REQUEST.BURN_IN;
        this.m_data.ltlStatus.panel.Visible = this.m_request == REQUEST.LTL;

        this.Invalidate(false);
    }

    /** Some checkbox disable the group-box of other, or turn on/off the wideband params*/
    private void onCheckedChanged(Object sender, EventArgs e)
    {
        if(sender == this.m_data.spectrumRun.wideband)
        {
            // In wideband mode the satellite, polarization and band selection is disabled. The
            // saved frequency and sample values are swapped.
            this.m_data.spectrumRun.band.Enabled = ! this.m_data.spectrumRun.wideband.Checked;
            this.m_data.spectrumRun.updateParams(this.m_data.spectrumRun.wideband.Checked);
        }
        else
        {
            this.Invalidate(false);
        }
    }

    /**
    // Callback on a button clicked
    **/
    private void onClick(Object sender, EventArgs e)
    {
        if(sender == this.m_data.burnInRun.stop || sender == this.m_data.burnInRun.start)
        {
            /** Send burn in parameter */
            CNvramBurnInRun run = new CNvramBurnInRun();
            // Start and Stop send the same record. Only Run tells them apart.
            run.Run = sender == this.m_data.burnInRun.start;
            run.Delay = this.m_data.burnInRun.delay.Checked;
            run.Halt = this.m_data.burnInRun.halt.Checked;
            // If neither pattern is checked, Pattern keeps the default from CNvramBurnInRun.
            if(this.m_data.burnInRun.pattern_all.Checked)
                run.Pattern = CNvramBurnInRun.PATTERN.COUNTINUOUSLY;
            else if(this.m_data.burnInRun.pattern_seq.Checked)
                run.Pattern = CNvramBurnInRun.PATTERN.SEQUENCE;

            decimal errors = this.m_data.burnInRun.errors.Value;
            run.Error = Decimal.ToInt32(errors);
            decimal duration = this.m_data.burnInRun.duration.Value;
            run.Duration = Decimal.ToInt32(duration);

            CRequest req = new CRequest(run);
            if(this.Request != null) this.Request(this, req);
        }
        else if(sender == this.m_burnInStatusCntrl.updateBtn)
        {
            /** Update burn in status */
            CRequest req = new CRequest(this.m_burnInStatus);
            if(this.Request != null)
                this.Request(this, req);
        }
        else if(sender == this.m_data.ltlStatus.update)
        {
            /** Update burn in status */
            CRequest req = new CRequest(this.m_ltlStatus);
            if(this.Request != null)
                this.Request(this, req);
        }
        else if(sender == this.m_data.spectrumRun.start)
        {
            /** Start a spectrum analysis */
            this.m_buttons.readAgain.Enabled = false;

            if(this.m_data.spectrumRun.sat_A.Checked)
                this.m_capture.Position = POSITION.A;
            else if(this.m_data.spectrumRun.sat_B.Checked)
                this.m_capture.Position = POSITION.B;
            else if(this.m_data.spectrumRun.sat_C.Checked)
                this.m_capture.Position = POSITION.C;
            else if(this.m_data.spectrumRun.sat_D.Checked)
                this.m_capture.Position = POSITION.D;

            this.m_capture.Wideband = this.m_data.spectrumRun.wideband.Checked;
            this.m_capture.Polarization = ! this.m_data.spectrumRun.horizontal.Checked ? POLARIZATION.VERTICAL : POLARIZATION.HORIZONTAL;
            this.m_capture.Band = ! this.m_data.spectrumRun.high.Checked ? BAND.LOW : BAND.HIGH;
            {
                decimal start = this.m_data.spectrumRun.freq_start.Value;
                this.m_capture.Start = Decimal.ToInt32(start);
            }
            {
                decimal stop = this.m_data.spectrumRun.freq_stop.Value;
                this.m_capture.Stop = Decimal.ToInt32(stop);
            }

            // The device probe is queued before the capture, so onDeviceProbed can set m_probe
            // first.
            CRequestList list = new CRequestList();
            CRequest probe = new CRequest(CRequest.TYPE.DEVICE_PROBE);
            probe.Done = onDeviceProbed;
            list.pushBack(probe);
            list.pushBack(new CRequest(this.m_capture));
            if(this.Request != null)
                this.Request(this, list);

            // The capture is attached to the spectrum after the request is sent. m_capture is the
            // same instance reused on every click.
            this.m_spectrum.Capture = this.m_capture;
        }
        else if(sender == this.m_buttons.read)
        {
            /** "Read" the selected dataset after it has been written or validated */
            switch(this.m_request)
            {
                case REQUEST.BURN_IN:
                    CRequest readBurnIn = new CRequest(this.m_burnIn);
                    if(this.Request != null)
                        this.Request(this, readBurnIn);
                    break;
                case REQUEST.LTL:
                    {
                        CRequest req = new CRequest(CRequest.TYPE.SELFTEST_LTL);
                        // A handler is added to each new request, so every read of the LTL appends
                        // its logs to m_ltl.
                        req.LongTermLog += onLtlArrayChanged;
                        if(this.Request != null)
                            this.Request(this, req);
                    }
                    break;
                case REQUEST.SPECTRUM:
                    // Retrieve current probe object if exists 
                    CVersion.Probe probe = this.m_probe;
                    if(probe != null)
                    {
                        this.m_spectrum.clear(probe.Os);
                    }
                    else
                    {
                        this.m_spectrum.clear(OS.UNKNOWN);
                    }
                    CRequest req2 = new CRequest(CRequest.TYPE.SELFTEST_SPECTRUM);
                    req2.Spectrum = this.m_spectrum;
                    req2.Probe = this.m_probe;
                    if(this.Request != null)
                        this.Request(this, req2);
                    break;
            }
        }
        else if(sender == this.m_buttons.readAgain)
        {
            // only for spectrum
            if(this.m_request == REQUEST.SPECTRUM)
            {
                // readAgain resends the spectrum request without clearing it first.
                this.m_spectrum.readAgain();
                CRequest req = new CRequest(CRequest.TYPE.SELFTEST_SPECTRUM);
                req.Spectrum = this.m_spectrum;
                req.Probe = this.m_probe;
                if(this.Request != null)
                    this.Request(this, req);
            }
        }
    }


    /**
     * Export raw data to file (CSV)
     */
    private void onExportClicked(Object sender, EventArgs e)
    {
        if(this.m_saveFileDialog == null)
        {
            this.m_saveFileDialog = new SaveFileDialog();
            this.m_saveFileDialog.Title = "Export data to file";
            this.m_saveFileDialog.Filter = "CSV Files (*csv)|*.csv";
        }

        // The dialog is created once and kept, so it remembers the last folder and file name.
        if(this.m_saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return;
        }

        switch(this.m_request)
        {
            case REQUEST.BURN_IN:
                this.exportBurnIn(this.m_saveFileDialog.FileName);
                break;
            case REQUEST.LTL:
                this.exportLongTermLog(this.m_saveFileDialog.FileName);
                break;
            case REQUEST.SPECTRUM:
                this.exportSpectrum(this.m_saveFileDialog.FileName);
                break;
        }

    }

    /** Burn in samples (temperature, reboots) or DMDU signal samples, one line per time unit */
    private void exportBurnIn(string file)
    {
        CBurnIn.Samples samples = (CBurnIn.Samples)this.m_burnIn;
        List<CBurnIn.SignalSample> signals = (List<CBurnIn.SignalSample>)this.m_burnIn;

        using(System.IO.StreamWriter sw = new System.IO.StreamWriter(file))
        {
            if(samples != null)
            {
                sw.WriteLine("Time,Temperature,Reboots");
                for(int i = 0; i < samples.Count; ++i)
                    sw.WriteLine(i + "," + samples.get_Temperature(i) + "," + samples[i]);
            }
            if(signals != null)
            {
                sw.WriteLine("Time,Power,SNR,Reboots,Lock");
                for(int i = 0; i < signals.Count; ++i)
                    sw.WriteLine(i + "," + signals[i].power + "," + ((float)signals[i].snr / 10.0f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + signals[i].reboots + "," + (signals[i].@lock ? 1 : 0));
            }
        }
    }

    /** Every log, one line per hour */
    private void exportLongTermLog(string file)
    {
        using(System.IO.StreamWriter sw = new System.IO.StreamWriter(file))
        {
            sw.WriteLine("Hour,Temperature,Channelizers,Reboots");
            for(int i = 0; this.m_ltl != null && i < this.m_ltl.Length; ++i)
            {
                CLongTermLog.Header header = this.m_ltl[i].GetHeader();
                CLongTermLog.Samples samples = this.m_ltl[i].GetSamples();
                if(header == null || samples == null)
                    continue;
                for(int j = 0; j < samples.Count; ++j)
                    sw.WriteLine((header.Hours + j) + "," + samples.get_Temperature(j) + "," + samples.get_Channelizers(j) + "," + samples[j]);
            }
        }
    }

    /** Frequency and level of every sample, placed as paint_spectrum places them */
    private void exportSpectrum(string file)
    {
        CSpectrum.Samples samples = (CSpectrum.Samples)this.m_spectrum;

        using(System.IO.StreamWriter sw = new System.IO.StreamWriter(file))
        {
            sw.WriteLine("Frequency,Level");
            for(int i = 0; samples != null && i < samples.Count; ++i)
                sw.WriteLine(((i * (samples.Stop - samples.Start)) / (this.m_spectrum.Size - 1) + samples.Start) + "," + samples[i]);
        }
    }

    /**
    // Called when a drag is draw over a valid area
    **/
    private void onDragEnter(Object sender, System.Windows.Forms.DragEventArgs e)
    {
        // Copy is offered only when the drag holds a usable file name. Otherwise the effect stays
        // None and the drop is refused.
        if(Module1.getDroppedFile(e) != (string)null)
            e.Effect = DragDropEffects.Copy;
        
        GC.KeepAlive(this);
    }

	/** 
     * Called when a drag is dropped over the valid area 
     */
    private void onDragDrop(Object sender, System.Windows.Forms.DragEventArgs e)
    {
		this.loadFile(Module1.getDroppedFile(e));

        GC.KeepAlive(this);
    }

    private void onDragLeave(Object sender, EventArgs e)
    {
    }

    /** 
     * Call back on Y or X size changed -> Update the display
     */
    private void OnSizeChanged(Object sender, EventArgs e)
    {
        this.Invalidate(false);
    }

    /** 
     * On load clicked on the local menu
     * - Open a dialog to select a binary file
     * - Read it as needed
     **/
    private void onContextMenuLoad(Object sender, EventArgs e)
    {
        string title = null;

        switch(this.m_request)
        {
            case REQUEST.BURN_IN: title = "Select Burn In File"; break;
            case REQUEST.LTL: title = "Select LTL File"; break;
            case REQUEST.SPECTRUM: title = "Select Spectrum File"; break;
        }

        // The title only gates loading to a known mode. The dialog always shows a generic title.
        if(title != null)
        {
            CFileDialog fd = new CFileDialog();
            this.loadFile(fd.open("Select Binary File", CFileDialog.EXT.BIN));
        }

    }

    /** 
     * On copy clicked on the local menu
     * - Call the correct analysis according to the current tab mode
     * - Copy the result to clipboard
     **/
    private void onContextMenuCopy(Object sender, EventArgs e)
    {
        string data;

        switch(this.m_request)
        {
            case REQUEST.BURN_IN: data = "Not supported";break;
            case REQUEST.LTL: data = "Not supported";break;
            case REQUEST.SPECTRUM: data = this.m_spectrum.ClipboardData; break;
                default:
                    data = "Not supported";
                    break;
        }

        // The true argument keeps the text on the clipboard after the application exits.
        System.Windows.Forms.Clipboard.SetDataObject(data, true);
    }
    
    /** CB when X scale values changed -> Redraw */
    private void onXValueChanged(Object sender, EventArgs e)
	{
        // With autoscale on, draw_grid recomputes the values itself, so control changes do not
        // trigger a redraw.
        if(! this.m_data.display.Xscale.autoscale.Checked)
            this.Invalidate(false);
	}
	/** CB when Yvalues changed -> Redraw */
	private void onYValueChanged(Object sender, EventArgs e)
	{
        if(! this.m_data.display.Yscale.autoscale.Checked)
            this.Invalidate(false);
	}

    /** CB for any samples or FFT settings change */
    private void onSamplesValueChanged(Object sender, EventArgs e)
    {
        Data.SpectrumRun run = this.m_data.spectrumRun;
        if(sender == run.FFT)
        {
            decimal value = run.FFT.Value;
            // The capture may clip the value, so the clipped value is read back and shown. refresh
            // is used, which appears meant to update without starting this handler again.
            this.m_capture.RunPasses = (uint)Decimal.ToInt32(value);
            decimal clipped = this.m_capture.RunPasses;
            this.m_data.spectrumRun.FFT.refresh(  (decimal)clipped );
        }
        else if(sender == run.samples)
        {
            decimal curValue = run.samples.Value;
            this.m_capture.Samples = Decimal.ToInt32(curValue);
            decimal clipped = this.m_capture.Samples;
            this.m_data.spectrumRun.samples.refresh(  (decimal)clipped );
        }
        GC.KeepAlive(this);
    }

    /**
    // Current device generation
    **/
    private void onDeviceProbed(CRequest req)
    {
        if(this.m_data.panel.InvokeRequired)
        {
            Action<CRequest> call = new Action<CRequest>(this.onDeviceProbed);
            this.m_data.panel.Invoke(call, new object[] {req});
            return;
        }

        CVersion.Probe probe = req.Probe;

        // m_probe is replaced only when the device answered, so a failed probe keeps the last good
        // probe.
        if(probe != null && probe.Answer)
            m_probe = probe;
    }

    /**
    // Burn In header could change
    **/
    private void onBurnInHeaderChanged(CBurnIn burnIn)
    {
        if(this.m_data.panel.InvokeRequired)
        {
            CBurnIn.HeaderChangedEventHandler call = new CBurnIn.HeaderChangedEventHandler(this.onBurnInHeaderChanged);
            this.m_data.panel.Invoke(call, new Object[] {burnIn});
            return;
        }

        // Header and status are separate views of the CBurnIn. Each is applied only when it is
        // present.
        CBurnIn.Command cmd = (CBurnIn.Command)burnIn;
        if(cmd != null)
        {
            // Update display

            this.m_data.burnInRun.delay.Checked = cmd.Delay;
            this.m_data.burnInRun.halt.Checked = cmd.Halt;
            this.m_data.burnInRun.pattern_all.Checked = cmd.Pattern == CNvramBurnInRun.PATTERN.COUNTINUOUSLY;
            this.m_data.burnInRun.pattern_seq.Checked = cmd.Pattern == CNvramBurnInRun.PATTERN.SEQUENCE;

            decimal limit = (decimal)cmd.Error;
            this.m_data.burnInRun.errors.refresh(  (decimal)limit );
            decimal duration = (decimal)cmd.Duration;
            this.m_data.burnInRun.duration.refresh(  (decimal)duration );
        }

        CBurnIn.Status status = (CBurnIn.Status)burnIn;
        if(status != null)
        {
            this.m_burnInStatusCntrl.setStatus(status);
        }

        this.Invalidate(false);
        GC.KeepAlive(this);
    }

    /**
    // Spectrum is ready
    **/
    private void onNewSamples(CSpectrum spectrum)
    {
        if(this.m_data.panel.InvokeRequired)
        {
            CSpectrum.SamplesRetrievedEventHandler call = new CSpectrum.SamplesRetrievedEventHandler(this.onNewSamples);
            this.m_data.panel.Invoke(call, new Object[] {spectrum});
            return;
        }

        this.m_buttons.save.Enabled = true;
        this.Invalidate(false);
    }

    /**
    // Burn In status + Sample might be available
    **/
    private void onNewSamples(CBurnIn burnIn)
    {
        if(this.m_data.panel.InvokeRequired)
        {
            CBurnIn.SamplesRetrievedEventHandler call = new CBurnIn.SamplesRetrievedEventHandler(this.onNewSamples);
            this.m_data.panel.Invoke(call, new Object[] {burnIn});
            return;
        }

        this.m_buttons.save.Enabled = true;
        this.Invalidate(false);
    }

    /**
    // LTL objet must be updated
    **/
    private void onLtlArrayChanged(CLongTermLog ltl)
    {
        if(this.m_data.panel.InvokeRequired)
        {
            CLongTermLog.LtlChangedEventHandler call = new CLongTermLog.LtlChangedEventHandler(this.onLtlArrayChanged);
            this.m_data.panel.Invoke(call, new Object[] {ltl});
            return;
        }

        if(ltl == null)
        {
            this.m_ltl = null;
            this.Invalidate(false);
        }
        else
        {
            // Logs are appended one at a time and kept sorted by CLtlComparer. Passing null clears
            // the whole set.
            if(this.m_ltl == null)
            {
                this.m_ltl = new CLongTermLog[]{ltl};
            }
            else
            {
                Array.Resize(ref this.m_ltl, this.m_ltl.Length + 1);

                this.m_ltl[this.m_ltl.Length - 1] = ltl;
            }

            // m_ltl is not null here, and sorting is needed only when there are two or more logs.
            if(this.m_ltl != null && this.m_ltl.Length > 1)
            {
                CLtlComparer comparer = new CLtlComparer();
                Array.Sort(this.m_ltl, comparer);
            }

            this.m_buttons.save.Enabled = true;
            this.Invalidate(true);
        }
    }

    private void draw_grid(int graduationX, int stepX, int graduationY, int stepY, int deltaY)
	{
        bool autoscaleX = this.m_data.display.Xscale.autoscale.Checked;

		// Number of data visible on the screen
        this.m_data.display.Xscale.origin.Enabled = !autoscaleX;
		this.m_data.display.Xscale.graduation.Enabled = !autoscaleX;
        this.m_data.display.Xscale.step.Enabled = !autoscaleX;

		if(autoscaleX)
        {
            int min = Decimal.ToInt32(this.m_data.display.Xscale.min.Value);
            int max = Decimal.ToInt32(this.m_data.display.Xscale.max.Value);
            // With autoscale, the data min/max controls set the range. Otherwise the user's
            // origin, graduation and step are used directly.
            this.autoscaleX(graduationX, stepX, min, max);

            this.m_data.display.Xscale.set(ScaleInfoX);
        }
        else
        {
            ScaleInfoX.min = Decimal.ToInt32(this.m_data.display.Xscale.origin.Value);
            ScaleInfoX.graduation = Decimal.ToInt32(this.m_data.display.Xscale.graduation.Value);
            ScaleInfoX.step = Decimal.ToInt32(this.m_data.display.Xscale.step.Value);
        }


        bool autoscaleY = this.m_data.display.Yscale.autoscale.Checked;

        // Number of data visible on the screen
		// Enable or disable:
        this.m_data.display.Yscale.origin.Enabled = ! autoscaleY;
		this.m_data.display.Yscale.graduation.Enabled = ! autoscaleY;
        this.m_data.display.Yscale.step.Enabled = ! autoscaleY;

		// Range of the Y data of the screen, unit expressed in AU
		if(autoscaleY)
        {
			int min = Decimal.ToInt32(this.m_data.display.Yscale.min.Value);
            int max = Decimal.ToInt32(this.m_data.display.Yscale.max.Value);
            // deltaY sets a minimum Y span. For example, min 20 with deltaY 7 forces max to at
            // least 27.
            int maxGraduation = deltaY + min;
            if (max < maxGraduation)
                max = maxGraduation;

            // Rescale the scale according to the selecte number of graduation
            this.autoscaleY(graduationY, stepY, min, max);

            // Refresh the display with the up to date values
            this.m_data.display.Yscale.set(ScaleInfoY);
        }
        else
        {
            ScaleInfoY.min = Decimal.ToInt32(this.m_data.display.Yscale.origin.Value);
            ScaleInfoY.graduation = Decimal.ToInt32(this.m_data.display.Yscale.graduation.Value);
            ScaleInfoY.step = Decimal.ToInt32(this.m_data.display.Yscale.step.Value);
        }

        this.paint_grid(this.m_data.display.Xscale.axis.Checked, this.m_data.display.Yscale.axis.Checked);
	}

	private void draw_vertical(Graphics g, RectangleF area, int x)
	{
		// The pen width is left at 3, so later curves drawn with m_pen are also 3 wide.
		m_pen.Width = 3.0f;
		
		float line;

        Color green = Color.GreenYellow;
        this.m_pen.Color = green;

        double pixelX = get_PixelX(x);
		line = TranslateX + (float)pixelX;

        // Lines left of the plot area are not drawn.
        if (line >= area.Left)
        {
            float bottom = area.Bottom;
            float top = area.Top;
            g.DrawLine(m_pen, line, top, line, bottom);
        }
    }

    /**
    // Load a binary file. Try to match is.
    **/
    private void loadFile(string file)
    {
        if(file == (string)null)
            return;

        switch(this.m_request)
        {
            default: break;
            case REQUEST.BURN_IN:
                {
                    this.m_burnIn.readFile(file);
                    this.m_buttons.save.Enabled = true;
                }
                break;
            case REQUEST.LTL:
                {
                    // Create new candidate:
                    CLongTermLog candidate = new CLongTermLog();

                    // Load the file ...
                    CBinaryFile binaryFile = new CBinaryFile(file);

                    // The first 8 bytes are the header. minLength is the number of bytes left for
                    // samples, which the header is checked against.
                    int minLength = binaryFile.Length - 8;
                    byte[] data = binaryFile.read(8);
                    // An empty file or a rejected header loads nothing.
                    if(data == null || !candidate.setHeader(data, minLength))
                    {
                        binaryFile.close();
                        return;
                    }
                    candidate.add(binaryFile.read());

                    binaryFile.close();


					bool replaced = false;
                    // A loaded log replaces every loaded log with the same Hours. A replacement is
                    // not sorted again and does not redraw the plot. A log with new Hours is added
                    // through onLtlArrayChanged.
                    for(int i = 0; this.m_ltl != null && i < this.m_ltl.Length; ++i)
                    {
                        CLongTermLog model = this.m_ltl[i];
                        if(model == null)
                            continue;

                        // Select candidate against model: The header must be the same
                        int hour = model.Hours;
                        if(candidate.Hours == hour)
                        {
                            this.m_ltl[i] = candidate;
							replaced = true;
                        }
                    }

					// Load directly into the document?
					if(replaced == false)
					{
						this.onLtlArrayChanged(candidate);
					}

                    this.m_buttons.save.Enabled = true;
                }
                break;
        }
    }

}// CTabDevSelftest

/*
 * A Windows Forms panel for building frames and handing them off through its Request event. The
 * user either picks a predefined frame from a catalog, filtered by group bit flags, or types one
 * by hand as hex bytes or as ASCII text. The constructor builds 32 hex boxes, the group list and
 * the catalog, and hooks onAnswer to every catalog frame. Send wraps the frame in a CRequest and
 * raises Request; in ASCII mode it queues the frame on a terminal request instead, and that
 * terminal request was raised once when ASCII mode was turned on. Answers may arrive off the UI
 * thread and are marshalled back through Invoke before the receive box or property grid is
 * touched. The group mask and splitter positions are saved through FrameGenSettings in onClose and
 * restored by the constructor and onLoad.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MyCommLib;
using NXPCollection;

namespace PRIRIRO
{
    /// <summary>
    /// The panel only builds frames and raises requests; sending is done by whoever handles
    /// Request. Layout fields and handlers live in this one class alongside the designer-style
    /// InitializeComponent.
    /// </summary>
    public class FrameGenPanel : Panel
    {
        /// <summary>
        /// Raised with a CRequest for each Send in frame-selector or hex mode, and with
        /// m_terminalReq each time ASCII mode is switched on.
        /// </summary>
        public event RequestEventHandler Request;

        public FrameGenPanel()
        {
            Dock = DockStyle.Fill;
            
            InitializeComponent();

            // The mask is read before createFilter and the catalog loop below, because both use it
            // to decide which groups start checked and which frames are listed.
            m_groupMask = FrameGenSettings.Default.GroupMask;

            sendBytes.ValueChanged += onValueChanged;
            // A selection change and a double click both rebuild the frame list from the checked
            // groups.
            filter.SelectedIndexChanged += onSelectedFilterChanged;
            filter.DoubleClick += onSelectedFilterChanged;
            send.Click += onClick;
            crc.Click += onClick;
            manual.CheckedChanged += onCheckedChanged;
            asciiMode.CheckedChanged += onASCIICheckedChanged;
            propertyGrid.PropertyValueChanged += onPropertyValueChanged;
            sendBufferASCII.KeyDown += sendBufferASCII_KeyDown;

            // ASCII mode stays disabled until manual control is checked; onCheckedChanged turns it
            // on and off.
            asciiMode.Enabled = false;

            // add the hex boxes needed for text input
            m_textBox = new TextBox[32];

            // Each box holds one byte as two hex digits, and its index in m_textBox is its
            // position in SendBuffer. Boxes start hidden and read-only; onValueChanged shows the
            // first sendBytes of them, and onCheckedChanged makes them editable in manual mode.
            for (int i = 0; i < m_textBox.Length; i++)
            {
                TextBox textBox = new TextBox() { Text = "00", Size = new Size(20, 20), MaxLength = 2, Visible = false, ReadOnly = true };
                textBox.TextChanged += textBox_TextChanged;
                textBox.KeyDown += textBox_KeyDown;
                textBox.KeyPress += textBox_KeyPressed;

                m_textBox[i] = textBox;
                sendBuffer.Controls.Add(textBox);
            }

            // Both byte counts are capped at the box count of 32, so SendBuffer never indexes past
            // m_textBox. It also means every catalog frame must send at most 32 bytes and expect
            // at most 32 back, or setting these values in onSelectedFrameChanged goes out of
            // range.
            sendBytes.Maximum = m_textBox.Length;
            sendBytes.Minimum = 0;
            sendBytes.Value = 0;
            
            receiveBytes.Maximum = m_textBox.Length;
            receiveBytes.Minimum = 0;
            receiveBytes.Value = 0;

            //Add the new filter
            createFilter(m_groupMask);

            // enquiry frames and reply patterns
            m_frame = new CFilter[]
            {
                new CFramePowerOffI( 0 ),
                new CFrameChannelChangeI( 0 ),
                new CFramePowerOffIPin( 0, 0 ),
                new CFrameChannelChangeIPin( 0, 0 ),

                new CFramePowerOffII( 0 ),
                new CFrameSwitchOnCwCenterII( 0 ),
                new CFrameSwitchOnCwCenter20MHZII( 0 ),
                new CFrameSwitchAllOnII( 0 ),
                new CFrameChannelChangeII( 0 ),
                new CFramePowerOffIIPin( 0, 0 ),
                new CFrameSwitchOnCwCenterIIPin( 0, 0 ),
                new CFrameSwitchOnCwCenter20MHZIIPin( 0, 0 ),
                new CFrameSwitchAllOnIIPin( 0, 0 ),
                new CFrameChannelChangeIIPin( 0, 0 ),

                new CFrameUbAvail(),
                new CFrameUbPin(),
                new CFrameUbInUse(),
                new CFrameUbFreq( 0 ),
                new CFrameUbSwitches( 0 ),

                new CLornerexResetDB(),
                new CLornerexResetDBExt(),
                new CFrameReset(),
                new CFrameFriendlyName(),
                new CFrameGetCfgVersion(),
                new CFrameGetSwVersion(),
                new CFrameGetTemperature(),
                new CLornerexGetTemperature(),
                new CFrameGetOutputPort(),
                new CFrameGetCustSerial1(),
                new CFrameGetCustSerial2(),
                new CFrameGetCustFactory1(),
                new CFrameGetCustFactory2(),
                new CNvramCodeRelocate( 0 ),
                new CMxlUnlock(),
                new CFrameTuneAllUB(),
                new CMxlSetNoiseFigure(),
                new CFrameGetChannelPower(),
                new CFrameGetGPADC(),
                new CFrameSetCustSerial1(),
                new CFrameSetCustSerial2(),
                new CFrameSetCustFactory1(),
                new CFrameSetCustFactory2(),
                new CNvramCrc(),
                new CFrameQueryOEM(),
                new CFrameLowPower(),

                new CNvramBurnInRun(),
                new CNvramBurnInStatus(),
                new CNvramLtlStatus(),

                new CFrameDaisyChainDiscover(),
                new CFrameDaisyChainConfig(),
                new CFrameRouteUARTCmd( CFrameRouteUARTCmd.CTRL.STANDBY ),
                new CFrameDiSEqCChunkMode( 0 ),
                new CFrameSetGPADCLow(),
                new CFrameSetGPADCHigh(),
                new CFrameHashRequest(),
                new CFrameReadSector(),
                new CFrameClearSectors(),
                new CFrameWriteSector(),

                new CNvramEnterPersoWo( 0 ),
                new CNvramEnterPersoRo( 0 ),
                new CNvramEnterProgWo( 0 ),
                new CNvramEnterProgRo( 0 ),
                new CNvramEnterPersoWoRle( 0 ),
                new CNvramEnterProgWoLz( 0 ),
                new CNvramEnterProgWoLzBurst( 0 ),
                new CNvramEnterProgRoLZ( 0 ),
                new CNvramEnterCaptureRo(),
                new CNvramEnterCaptureRo( 7 ),
                new CSpectrumAcquisitionRun(),
                new CSpectrumAcquisitionRestart(),
                new CNvramRead(),
                new CNvramConfirm( 0 ),
                new CNvramConfirmCrc( 0, 0 ),
                new CNvramEnableBootUpdate(),

                new CUfSmatvTest( 0 ),
                new CUfSatcrRotationTest( 0 ),
                new CUfSatcrPolarisationTest( 0 ),
                new CUfSatcrMotorTest( 0 ),
                new CUfPowerOnSelfTest( 0 ),

                new CFrameUbBandwidth( 0 ),

                new CSatCRChannelChange(),
                new CSatCRChannelSwitchOnOff(),
                new CSatCRChannelChangePin(),

                new CFrameDlnbCfgRequest(),
                new CFrameDlnbConfig(),
                new CFrameDlnbCommit(),

                new CFrameAgcRestore(),
                new CFrameAgcAnalogEmulation(),
                new CFrameAgcFreezeOverall(),
                new CFrameAgcAutomatic(),
                new CFrameAgcFreezeInternal(),

                new MCGetSerialFrame(),
                new MCGetUserBandFrame(),
                new MCGetPowerStatusFrame(),
                new MCGetSwVersionFrame(),
                new MCGetTemperatureFrame(),

                new CUniFiberSetSNFrame(),
                new CUniFiberGetSNFrame(),
                new CUniFiberSetOEMFrame(),
                new CUniFiberGetOEMFrame(),
                new CUniFiberSetTestModeFrame(),
                new CUniFiberGetHwVerFrame(),
                new CUniFiberGetSwVerFrame(),
                new CUniFiberGetRFInputFrame(),
                new CUniFiberGetExtDTTStateFrame(),
                new CUniFiberGetLaserAgingFrame(),
                new CUniFiberGetLaserTypeNameFrame(),
                new CUniFiberGetSerialNumberFrame(),
                new CUniFiberSetAddressFrame(),
                new CUniFiberSetExtDttUHFChannelsFrame(),

                new CDiSEqCFrame( CDiSEqCFrame.Address.MASTER_SEND, false ),
                new CDiSEqCFrame( CDiSEqCFrame.Address.SLAVE_SEND, false ),
                new CDiSEqCWriteComPortFrame(),
                new CDiSEqCWriteUncomPortFrame(),
                new CDiSEqCFrame( CDiSEqCFrame.Address.LNB_SEND, true ),
                new CDiSEqCFrame(CDiSEqCFrame.Address.LNB_POSITIONER1, true),
                new CDiSEqCFrame(CDiSEqCFrame.Address.LNB_POSITIONER2, true),
            };

            // Every catalog frame gets onAnswer, including those hidden by the filter, because
            // filtering only changes list items. A frame is listed when its Flag shares a bit with
            // the mask; for example, a mask of 0x10000 lists frames carrying the MAIN bit.
            foreach (CFilter frame in m_frame)
            {
                frame.Answer += onAnswer;
                if ((frame.Flag & m_groupMask) != 0)
                {
                    frames.Items.Add(frame);
                }
            }

            // Hooked after the list is filled; onLoad makes the first selection, which then loads
            // the boxes and grid.
            frames.SelectedIndexChanged += onSelectedFrameChanged;

            // terminal request
            m_terminalReq = new CTerminalRequest();
            // The terminal session uses the TERMINAL route command as its filter and a bye-bye
            // command. Its incoming data goes to onDataReceived, which appends to the receive box
            // rather than replacing its text.
            m_terminalReq.Filter = new CFrameRouteUARTCmd( CFrameRouteUARTCmd.CTRL.TERMINAL );
            m_terminalReq.byeByeMsg = new CFrameRouteByeByeCmd();
            m_terminalReq.OnDataReceived += new Action<byte[]>( onDataReceived );
        }

        /// <summary>
        /// Shows or hides the panel with its tab, brings it to the front when shown and forces a
        /// repaint.
        /// </summary>
        public void onTabVisibleChanged( bool visible )
        {
            Visible = visible;
            if ( visible )
                BringToFront();
            Invalidate();
        }

        protected void raise_Request( object sender, CRequest request )
        {
            // avoid null pointer error
            // if no listeners are present
            RequestEventHandler temp = Request;

            if ( temp != null )
                temp( sender, request );
        }

        /// <summary>
        /// Returns the mask as last rebuilt from the checked groups, or as loaded from settings if
        /// the filter has not been touched.
        /// </summary>
        public int GetGroupMask()
        {
            return m_groupMask;
        }

        /// <summary>
        /// Restores the splitter positions saved by onClose. Selecting index 0 fires
        /// onSelectedFrameChanged, which fills the hex boxes and property grid from the first
        /// listed frame.
        /// </summary>
        public void onLoad()
        {
            splitContainer.SplitterDistance = FrameGenSettings.Default.VertSplitterDistance;
            horizSplitContainer.SplitterDistance = FrameGenSettings.Default.HorizSplitterDistance;
            Invalidate();

            // With no frame listed, selecting index 0 would throw, because the list is empty.
            if ( frames.Items.Count != 0 )
                frames.SelectedIndex = 0;
        }

        /// <summary>
        /// Saves the state that the constructor and onLoad read back on the next run.
        /// </summary>
        public void onClose()
        {
            FrameGenSettings.Default.GroupMask = m_groupMask;
            FrameGenSettings.Default.VertSplitterDistance = splitContainer.SplitterDistance;
            FrameGenSettings.Default.HorizSplitterDistance = horizSplitContainer.SplitterDistance;
            FrameGenSettings.Default.Save();
        }

        /// <summary>
        /// Builds the group list. ADVANCED spans three bits (0x60400), so checking it shows frames
        /// carrying any of them. Item i is checked when m_group[i].Flag shares a bit with initMask,
        /// which relies on AddRange keeping the array order; for example, initMask 0x10100 checks
        /// EN50494 and MAIN.
        /// </summary>
        protected void createFilter( int initMask )
        {
            m_group = new Group[]{
                new Group( "EN50494", 0x100u ),
                new Group( "EN50607", 0x200u ),
                new Group( "MAIN", 0x10000u ),
                new Group( "ADVANCED", 0x60400u ),
                new Group( "SKY Italia", 0x800u ),
                new Group( "SKY UK", 0x8000u ),
                new Group( "DLNB", 0x20u ),
                new Group( "AGC", 0x1000u ),
                new Group( "SOLDELIN", 0x2000u ),
                new Group( "UNIFIBER", 0x80000u ),
                new Group( "DiSEqC 1.0/2.0", 0x100000u ),
            };

            filter.Items.Clear();
            filter.Items.AddRange( m_group );

            for ( int i = 0; i < filter.Items.Count; i++ )
                filter.SetItemChecked( i, ( ( m_group[ i ].Flag & initMask ) != 0 ) );
        }

        /// <summary>
        /// Matches the list's selected item against the catalog by reference. It returns null when
        /// nothing is selected, because SelectedItem is then null and no catalog entry equals it.
        /// </summary>
        protected CFilter getSelectedFilter()
        {
            object objSelectedFilter = frames.SelectedItem;
            for ( int i = 0; i < m_frame.Length; i++ )
            {
                if ( objSelectedFilter == (object)m_frame[ i ] )
                    return m_frame[ i ];
            }

            return null;
        }

        /// <summary>
        /// Moves focus to the next visible box once two characters are in, and selects its text so
        /// typing overwrites it. Index 31 has no successor, so the loop stops one short.
        /// Programmatic Text sets in onSelectedFrameChanged also land here, which is why that
        /// method re-selects the frames list at the end.
        /// </summary>
        protected void textBox_TextChanged( object sender, EventArgs e )
        {
            TextBox textBox = sender as TextBox;
            if ( textBox == null || textBox.Text.Length != 2 )
                return;

            for ( int i = 0; i < m_textBox.Length - 1; i++ )
            {
                if ( textBox == m_textBox[ i ] && m_textBox[ i + 1 ].Visible )
                {
                    int id = i + 1;
                    m_textBox[ id ].Select();
                    m_textBox[ id ].Select( 0, 2 );
                    break;
                }
            }
        }

        protected void textBox_KeyDown( object sender, KeyEventArgs e )
        {
            // Left is matched on KeyData and Right on KeyCode, but the inner tests both use
            // KeyData, so only unmodified arrows move focus.
            if ( e.KeyData == Keys.Left || e.KeyCode == Keys.Right )
            {
                TextBox textBox = sender as TextBox;
                if ( textBox == null )
                    return;

                int i;
                for ( i = 0; i < m_textBox.Length; i++ )
                {
                    if ( textBox == m_textBox[ i ] )
                        break;
                }

                // The sender is not one of the hex boxes.
                if ( i >= m_textBox.Length )
                    return;

                // Moves left only when the caret is already at the start of the box, so Left still
                // moves within the two digits.
                if ( e.KeyData == Keys.Left && i > 0 && textBox.SelectionStart == 0 )
                {
                    e.Handled = true;
                    m_textBox[ i - 1 ].Select();
                }

                if ( e.KeyData == Keys.Right )
                {
                    if ( i < m_textBox.Length - 1 )
                    {
                        int id = i + 1;
                        // Moves right only past the second digit and only into a visible box, so
                        // focus never enters the hidden tail.
                        if ( m_textBox[ id ].Visible && textBox.SelectionStart == 2 )
                        {
                            e.Handled = true;
                            m_textBox[ id ].Select();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets through hex digits and backspace (char 8); anything else is marked handled and
        /// never inserted. Pasted text skips this check, and SendBuffer rejects it later.
        /// </summary>
        protected void textBox_KeyPressed( object sender, KeyPressEventArgs e )
        {
            if ( !( e.KeyChar >= 'a' && e.KeyChar <= 'f' ) && !( e.KeyChar >= 'A' && e.KeyChar <= 'F' ) && !( e.KeyChar >= '0' && e.KeyChar <= '9' ) &&
                 e.KeyChar != 8 )
                e.Handled = true;
        }

        /// <summary>
        /// Shows the first sendBytes boxes; for example, a value of 5 shows boxes 0 to 4. Hidden
        /// boxes keep their text.
        /// </summary>
        protected void onValueChanged( object sender, EventArgs e )
        {
            for ( int i = 0; i < m_textBox.Length; i++ )
                m_textBox[ i ].Visible = i < decimal.ToInt32( sendBytes.Value );
        }

        /// <summary>
        /// Loads the selected catalog frame into the controls. The cast requires every catalog
        /// entry to be a CPic.Frame. It also runs with null arguments after any property-grid edit,
        /// so the boxes reflect the edited frame.
        /// </summary>
        protected void onSelectedFrameChanged( object sender, EventArgs e )
        {
            CFilter selectedFilter = getSelectedFilter();

            if (selectedFilter != null)
            {
                CPic.Frame frame = (CPic.Frame)selectedFilter;

                // The byte count is set first so the boxes filled below are already visible.
                sendBytes.Value = frame.send.Length;
                receiveBytes.Value = frame.receive;

                // All four radios share one group box, so each true assignment unchecks the others
                // and the last true one wins. For example, with toggle and init both true, V13to18
                // ends up as the only checked radio, and onClick then passes only V13to18 as true.
                nonToggle.Checked = !frame.toggle;
                toggle.Checked = frame.toggle;
                V13to18.Checked = frame.init;
                V18to13.Checked = frame.term;

                for (int j = 0; j < frame.send.Length; j++)
                    m_textBox[j].Text = frame.send[j].ToString("X2");

                propertyGrid.SelectedObject = selectedFilter;
                frames.Select();
            }
            else
            {
            	// Nothing is selected, so the size and voltage controls go back to their defaults
            	// and the grid is emptied.
            	sendBytes.Value = 0;
		        receiveBytes.Value = 0;

		        toggle.Checked = false;
		        nonToggle.Checked = true;
		        V13to18.Checked = false;
		        V18to13.Checked = false;
		        propertyGrid.SelectedObject = null;
            }
        }

        /// <summary>
        /// Rebuilds the list from the checked groups by ORing their flags; for example, EN50494 and
        /// AGC checked give 0x1100. The selected frame is read before Clear, because clearing drops
        /// the selection.
        /// </summary>
        protected void onSelectedFilterChanged( object sender, EventArgs e )
        {
            uint groupMask = 0;

            CFilter selectedFilter = getSelectedFilter();

            for ( int i = 0; i < m_group.Length; i++ )
                if ( filter.GetItemChecked( i ) )
                    groupMask |= m_group[ i ].Flag;

            m_groupMask = (int)groupMask;

            // remove the filter from the property grid if it's hidden
            if ( selectedFilter != null && ( selectedFilter.Flag & groupMask ) == 0 )
                propertyGrid.SelectedObject = null;

            frames.Items.Clear();

            for ( int id = 0; id < m_frame.Length; id++ )
            {
                if ( ( m_frame[ id ].Flag & groupMask ) != 0 )
                {
                    // With an empty grid, the first listed frame is selected, which fires
                    // onSelectedFrameChanged and fills the grid. Otherwise the previously selected
                    // frame is reselected if it is still listed.
                    int index = frames.Items.Add( m_frame[ id ] );

                    // preserve selection
                    if ( propertyGrid.SelectedObject == null && index == 0 )
                        frames.SetSelected( 0, true );
                    else if ( selectedFilter != null && propertyGrid.SelectedObject != null && m_frame[ id ] == selectedFilter )
                        frames.SetSelected( index, true );
                }
            }
        }

        /// <summary>
        /// Handles both buttons. Send builds or picks a frame and dispatches it; Compute CRC
        /// rewrites the last hex byte.
        /// </summary>
        protected void onClick( object sender, EventArgs e )
        {
            if ( sender == send )
            {
                CFilter frame = null;

                if ( !manual.Checked ) // frame selector
                {
                    receiveBuffer.Text = "";
                    CFilter filter = getSelectedFilter();

                    if ( filter == null )
                        return;

                    // The radio state is written into the catalog object itself, so it stays on
                    // that frame for later sends.
                    filter.setParams( toggle.Checked, V13to18.Checked, V18to13.Checked );
                    frame = filter;
                }
                else
                {
                	int receiveBufferLen;
            		byte[] sendBuffer;

                    if ( asciiMode.Checked )
                    {
                        int sendBufferLen = sendBufferASCII.TextLength;

                        if ( sendBufferLen == 0 )
                            return;

                        // Each character is cast straight to a byte, so characters above 0xFF keep
                        // only their low eight bits. The frame stays null here, so a CCustomFrame
                        // with no expected reply bytes is built below.
                        sendBuffer = new byte[sendBufferLen];

                        for ( int id = 0; id < sendBufferLen; id++ )
                            sendBuffer[id] = (byte)sendBufferASCII.Text[id];

                        sendBufferASCII.Text = "";

                        receiveBufferLen = 0;
                    }
                    else // hex
                    {
                        receiveBuffer.Text = "";
                		receiveBufferLen = decimal.ToInt32( receiveBytes.Value );

                        sendBuffer = SendBuffer;

                        // A null buffer means a box failed to parse, and SendBuffer has already
                        // written "Invalid Frame".
                        if (sendBuffer == null)
                           return;

                        // Looks for a known filter matching the typed bytes. When one is found it
                        // is shown in the grid, and otherwise a custom frame is made from the raw
                        // bytes.
                        frame = CProbeFilter.find( sendBuffer, false );
                    }

                    if ( frame == null )
                    {
                        frame = new CCustomFrame( sendBuffer, receiveBufferLen, toggle.Checked, V13to18.Checked, V18to13.Checked, 0 );
                    }
                    else
                    {
                        frame.setParams( toggle.Checked, V13to18.Checked, V18to13.Checked );
                        propertyGrid.SelectedObject = frame;
                        propertyGrid.Refresh();
                    }

                    // Frames built or found on this path are not hooked up by the constructor, so
                    // they are subscribed here to get their answers shown.
                    frame.Answer += onAnswer;
                }

                // In ASCII mode the frame joins the terminal session's queue instead of starting a
                // new request. Frame-selector mode cannot reach this, because leaving manual mode
                // unchecks ASCII.
                if ( asciiMode.Checked )
                {
                    m_terminalReq.queue.Enqueue( frame );
                    return;
                }

                CRequest request;

                // The exact type comparison sends subclasses down the generic branch, so the is
                // checks inside these branches always hold.
                if ( frame.GetType() == typeof( CFrameReadSector ) )
                {
                    request = new CRequest( CRequest.TYPE.DEVICE_READ_SECTOR );

                    request.Filter = frame;
                    
                    if ( frame is CFrameReadSector )
                    {
                        request.Filename = ((CFrameReadSector)frame).FilePath;
                        request.numOfSectors = ((CFrameReadSector)frame).NumberOfSectors;
                    }
                }
                else if(frame.GetType() == typeof(CFrameWriteSector))
                {
                    request = new CRequest(CRequest.TYPE.DEVICE_WRITE_SECTOR);

                    request.Filter = frame;

                    if (frame is CFrameWriteSector)
                    {
                        request.Filename = ((CFrameWriteSector)frame).FilePath;
                    }
                }
                else if ( frame.GetType() == typeof( CFrameClearSectors ) )
                {
                    // Clearing sectors is sent as a write-sector request with a fixed six-byte
                    // sectorData and the frame's sector count.
                    request = new CRequest(CRequest.TYPE.DEVICE_WRITE_SECTOR);

                    request.Filter = frame;
               		request.sectorData = new byte[] {
		            	0x00, 0xff, 0x00, 0x9F, 0x7F, 0x01
		            };

                    if ( frame is CFrameClearSectors )
                    {
                        request.numOfSectors = ((CFrameClearSectors) frame).NumberOfSectors;
                    }
                }
                else
                {
                    request = new CRequest( frame );
                }

                raise_Request( this, request );
            }
            else if ( sender == crc )
            {
                // The full buffer and its length go to checksum, and the result replaces the last
                // byte. At least two bytes are required; for example, with sendBytes at 4, box 3
                // receives the checksum.
                byte[] sendBuffer = SendBuffer;

                if ( sendBuffer != null )
                {
                    int len = sendBuffer.Length;

                    if ( len > 1 )
                        m_textBox[ len - 1 ].Text = CCrcFrame.checksum( sendBuffer, len ).ToString( "X2" );
                }
            }
        }

        /// <summary>
        /// Turning manual control off unchecks ASCII first, which fires onASCIICheckedChanged and
        /// breaks the terminal session before ASCII mode is disabled.
        /// </summary>
        protected void onCheckedChanged( object sender, EventArgs e )
        {
            bool manualCheck = manual.Checked;
            crc.Enabled = manualCheck;
            if (!manualCheck)
            	asciiMode.Checked = false;
            asciiMode.Enabled = manualCheck;
            groupFrameSizes.Enabled = manualCheck;

            
            for ( int i = 0; i < m_textBox.Length; i++ )
            {
            	m_textBox[i].ReadOnly = !manualCheck;
                // On entering manual mode, focus goes to the second box with its text selected.
                if ( i == 1 && manualCheck )
                {
                    m_textBox[ 1 ].Select();
                    m_textBox[ 1 ].Select( 0, 2 );
                }
            }

        }
        
        /// <summary>
        /// Swaps the hex boxes for the ASCII line. Switching on resumes the terminal session with
        /// Continue and raises it as a request each time; switching off breaks it.
        /// </summary>
        protected void onASCIICheckedChanged(object sender, EventArgs e)
        {
            groupFrameSizes.Enabled = !asciiMode.Checked;
            sendBuffer.Visible = !asciiMode.Checked;
            sendBufferASCII.Visible = asciiMode.Checked;

            if (asciiMode.Checked)
            {
                m_terminalReq.Continue();
                raise_Request(this, m_terminalReq);
                horizSplitContainer.SplitterDistance = 50;
            }
            else
            {
                m_terminalReq.Break();
            }
        }

        /// <summary>
        /// The argument-free reload redraws the boxes and radios from the edited frame.
        /// </summary>
        protected void onPropertyValueChanged( object sender, PropertyValueChangedEventArgs e )
        {
            onSelectedFrameChanged( null, null );
        }
     
        /// <summary>
        /// Enter in the ASCII line acts like the Send button and is marked handled so the box does
        /// not process the key further.
        /// </summary>
        protected void sendBufferASCII_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                onClick(send, null);
            }
        }

        /// <summary>
        /// Disposes the designer container when it exists; base.Dispose then handles the child
        /// controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
                components.Dispose();

            base.Dispose( disposing );
        }

        /// <summary>
        /// The top split holds the group filter and frame list on the left and the property grid on
        /// the right. The bottom holds the manual controls, the hex or ASCII input, the receive box
        /// and Send.
        /// </summary>
        private void InitializeComponent()
        {
            this.horizSplitContainer = new System.Windows.Forms.SplitContainer();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.framesLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.filter = new System.Windows.Forms.CheckedListBox();
            this.frames = new System.Windows.Forms.ListBox();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.receiveBuffer = new System.Windows.Forms.RichTextBox();
            this.sendBuffer = new System.Windows.Forms.FlowLayoutPanel();
            this.sendBufferASCII = new System.Windows.Forms.RichTextBox();
            this.send = new System.Windows.Forms.Button();
            this.manualCtrlPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.manual = new System.Windows.Forms.CheckBox();
            this.groupFrameSizes = new System.Windows.Forms.GroupBox();
            this.receiveBytes = new System.Windows.Forms.NumericUpDown();
            this.labelReceive = new System.Windows.Forms.Label();
            this.labelSend = new System.Windows.Forms.Label();
            this.sendBytes = new System.Windows.Forms.NumericUpDown();
            this.voltageGroupBox = new System.Windows.Forms.GroupBox();
            this.V18to13 = new System.Windows.Forms.RadioButton();
            this.V13to18 = new System.Windows.Forms.RadioButton();
            this.toggle = new System.Windows.Forms.RadioButton();
            this.nonToggle = new System.Windows.Forms.RadioButton();
            this.crc = new System.Windows.Forms.Button();
            this.asciiMode = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.horizSplitContainer)).BeginInit();
            this.horizSplitContainer.Panel1.SuspendLayout();
            this.horizSplitContainer.Panel2.SuspendLayout();
            this.horizSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.framesLayoutPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.manualCtrlPanel.SuspendLayout();
            this.groupFrameSizes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiveBytes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendBytes)).BeginInit();
            this.voltageGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // horizSplitContainer
            // 
            this.horizSplitContainer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.horizSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.horizSplitContainer.Location = new System.Drawing.Point(2, 2);
            this.horizSplitContainer.Name = "horizSplitContainer";
            this.horizSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.horizSplitContainer.Panel1.Controls.Add(this.splitContainer);
            this.horizSplitContainer.Panel1MinSize = 100;
            this.horizSplitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.horizSplitContainer.Panel2.Controls.Add(this.bottomPanel);
            this.horizSplitContainer.Panel2.Controls.Add(this.manualCtrlPanel);
            this.horizSplitContainer.Panel2MinSize = 120;
            this.horizSplitContainer.Size = new System.Drawing.Size(1137, 662);
            this.horizSplitContainer.SplitterDistance = 538;
            this.horizSplitContainer.TabIndex = 0;
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer.Panel1.Controls.Add(this.framesLayoutPanel);
            this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer.Panel2.Controls.Add(this.propertyGrid);
            this.splitContainer.Panel2.Padding = new System.Windows.Forms.Padding(2);
            this.splitContainer.Size = new System.Drawing.Size(1137, 538);
            this.splitContainer.SplitterDistance = 500;
            this.splitContainer.TabIndex = 0;
            // 
            // framesLayoutPanel
            // 
            this.framesLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.framesLayoutPanel.ColumnCount = 2;
            this.framesLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.framesLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.framesLayoutPanel.Controls.Add(this.filter, 0, 0);
            this.framesLayoutPanel.Controls.Add(this.frames, 1, 0);
            this.framesLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.framesLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.framesLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.framesLayoutPanel.Name = "framesLayoutPanel";
            this.framesLayoutPanel.RowCount = 1;
            this.framesLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.framesLayoutPanel.Size = new System.Drawing.Size(500, 538);
            this.framesLayoutPanel.TabIndex = 0;
            // 
            // filter
            // 
            this.filter.CheckOnClick = true;
            this.filter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filter.FormattingEnabled = true;
            this.filter.IntegralHeight = false;
            this.filter.Location = new System.Drawing.Point(3, 3);
            this.filter.Name = "filter";
            this.filter.Size = new System.Drawing.Size(194, 532);
            this.filter.TabIndex = 0;
            // 
            // frames
            // 
            this.frames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.frames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frames.FormattingEnabled = true;
            this.frames.IntegralHeight = false;
            this.frames.ItemHeight = 16;
            this.frames.Location = new System.Drawing.Point(203, 3);
            this.frames.Name = "frames";
            this.frames.Size = new System.Drawing.Size(294, 532);
            this.frames.TabIndex = 1;
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(2, 2);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(629, 534);
            this.propertyGrid.TabIndex = 2;
            // 
            // bottomPanel
            // 
            this.bottomPanel.AutoSize = true;
            this.bottomPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.bottomPanel.Controls.Add(this.receiveBuffer);
            this.bottomPanel.Controls.Add(this.sendBuffer);
            this.bottomPanel.Controls.Add(this.sendBufferASCII);
            this.bottomPanel.Controls.Add(this.send);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bottomPanel.Location = new System.Drawing.Point(0, 61);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Padding = new System.Windows.Forms.Padding(2);
            this.bottomPanel.Size = new System.Drawing.Size(1137, 59);
            this.bottomPanel.TabIndex = 3;
            // 
            // receiveBuffer
            // 
            this.receiveBuffer.BackColor = System.Drawing.SystemColors.Control;
            this.receiveBuffer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.receiveBuffer.Location = new System.Drawing.Point(2, 42);
            this.receiveBuffer.MinimumSize = new System.Drawing.Size(60, 16);
            this.receiveBuffer.Name = "receiveBuffer";
            this.receiveBuffer.ReadOnly = true;
            this.receiveBuffer.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.receiveBuffer.Size = new System.Drawing.Size(1062, 16);
            this.receiveBuffer.TabIndex = 4;
            this.receiveBuffer.Text = "";
            // 
            // sendBuffer
            // 
            this.sendBuffer.AutoSize = true;
            this.sendBuffer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.sendBuffer.Dock = System.Windows.Forms.DockStyle.Top;
            this.sendBuffer.Location = new System.Drawing.Point(2, 22);
            this.sendBuffer.MinimumSize = new System.Drawing.Size(60, 20);
            this.sendBuffer.Name = "sendBuffer";
            this.sendBuffer.Size = new System.Drawing.Size(1062, 20);
            this.sendBuffer.TabIndex = 5;
            // 
            // sendBufferASCII
            // 
            this.sendBufferASCII.Dock = System.Windows.Forms.DockStyle.Top;
            this.sendBufferASCII.Location = new System.Drawing.Point(2, 2);
            this.sendBufferASCII.MinimumSize = new System.Drawing.Size(60, 20);
            this.sendBufferASCII.Multiline = false;
            this.sendBufferASCII.Name = "sendBufferASCII";
            this.sendBufferASCII.Size = new System.Drawing.Size(1062, 20);
            this.sendBufferASCII.TabIndex = 6;
            this.sendBufferASCII.Text = "";
            this.sendBufferASCII.Visible = false;
            // 
            // send
            // 
            this.send.AutoSize = true;
            this.send.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.send.Dock = System.Windows.Forms.DockStyle.Right;
            this.send.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.send.Location = new System.Drawing.Point(1064, 2);
            this.send.Margin = new System.Windows.Forms.Padding(10);
            this.send.Name = "send";
            this.send.Padding = new System.Windows.Forms.Padding(5);
            this.send.Size = new System.Drawing.Size(71, 55);
            this.send.TabIndex = 6;
            this.send.Text = "Send";
            this.send.UseVisualStyleBackColor = true;
            // 
            // manualCtrlPanel
            // 
            this.manualCtrlPanel.AutoSize = true;
            this.manualCtrlPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.manualCtrlPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.manualCtrlPanel.Controls.Add(this.manual);
            this.manualCtrlPanel.Controls.Add(this.groupFrameSizes);
            this.manualCtrlPanel.Controls.Add(this.voltageGroupBox);
            this.manualCtrlPanel.Controls.Add(this.crc);
            this.manualCtrlPanel.Controls.Add(this.asciiMode);
            this.manualCtrlPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.manualCtrlPanel.Location = new System.Drawing.Point(0, 0);
            this.manualCtrlPanel.Name = "manualCtrlPanel";
            this.manualCtrlPanel.Size = new System.Drawing.Size(1137, 61);
            this.manualCtrlPanel.TabIndex = 1;
            // 
            // manual
            // 
            this.manual.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.manual.AutoSize = true;
            this.manual.Location = new System.Drawing.Point(6, 3);
            this.manual.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.manual.Name = "manual";
            this.manual.Size = new System.Drawing.Size(96, 51);
            this.manual.TabIndex = 0;
            this.manual.Text = "Manual control";
            this.manual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.manual.UseVisualStyleBackColor = true;
            // 
            // groupFrameSizes
            // 
            this.groupFrameSizes.AutoSize = true;
            this.groupFrameSizes.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupFrameSizes.Controls.Add(this.receiveBytes);
            this.groupFrameSizes.Controls.Add(this.labelReceive);
            this.groupFrameSizes.Controls.Add(this.labelSend);
            this.groupFrameSizes.Controls.Add(this.sendBytes);
            this.groupFrameSizes.Enabled = false;
            this.groupFrameSizes.Location = new System.Drawing.Point(111, 1);
            this.groupFrameSizes.Margin = new System.Windows.Forms.Padding(6, 1, 1, 1);
            this.groupFrameSizes.Name = "groupFrameSizes";
            this.groupFrameSizes.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.groupFrameSizes.Size = new System.Drawing.Size(224, 51);
            this.groupFrameSizes.TabIndex = 3;
            this.groupFrameSizes.TabStop = false;
            this.groupFrameSizes.Text = "Frames sizes";
            // 
            // receiveBytes
            // 
            this.receiveBytes.AutoSize = true;
            this.receiveBytes.Location = new System.Drawing.Point(168, 18);
            this.receiveBytes.Margin = new System.Windows.Forms.Padding(3, 0, 15, 0);
            this.receiveBytes.Name = "receiveBytes";
            this.receiveBytes.Size = new System.Drawing.Size(41, 20);
            this.receiveBytes.TabIndex = 7;
            // 
            // labelReceive
            // 
            this.labelReceive.AutoSize = true;
            this.labelReceive.Location = new System.Drawing.Point(115, 21);
            this.labelReceive.Margin = new System.Windows.Forms.Padding(3);
            this.labelReceive.Name = "labelReceive";
            this.labelReceive.Size = new System.Drawing.Size(47, 13);
            this.labelReceive.TabIndex = 1;
            this.labelReceive.Text = "Receive";
            // 
            // labelSend
            // 
            this.labelSend.AutoSize = true;
            this.labelSend.Location = new System.Drawing.Point(20, 21);
            this.labelSend.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.labelSend.Name = "labelSend";
            this.labelSend.Size = new System.Drawing.Size(32, 13);
            this.labelSend.TabIndex = 0;
            this.labelSend.Text = "Send";
            // 
            // sendBytes
            // 
            this.sendBytes.AutoSize = true;
            this.sendBytes.Location = new System.Drawing.Point(58, 18);
            this.sendBytes.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.sendBytes.Name = "sendBytes";
            this.sendBytes.Size = new System.Drawing.Size(42, 20);
            this.sendBytes.TabIndex = 3;
            // 
            // voltageGroupBox
            // 
            this.voltageGroupBox.AutoSize = true;
            this.voltageGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.voltageGroupBox.Controls.Add(this.V18to13);
            this.voltageGroupBox.Controls.Add(this.V13to18);
            this.voltageGroupBox.Controls.Add(this.toggle);
            this.voltageGroupBox.Controls.Add(this.nonToggle);
            this.voltageGroupBox.Location = new System.Drawing.Point(342, 1);
            this.voltageGroupBox.Margin = new System.Windows.Forms.Padding(6, 1, 1, 1);
            this.voltageGroupBox.Name = "voltageGroupBox";
            this.voltageGroupBox.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.voltageGroupBox.Size = new System.Drawing.Size(315, 55);
            this.voltageGroupBox.TabIndex = 1;
            this.voltageGroupBox.TabStop = false;
            this.voltageGroupBox.Text = "Voltage";
            // 
            // V18to13
            // 
            this.V18to13.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.V18to13.AutoSize = true;
            this.V18to13.Location = new System.Drawing.Point(159, 22);
            this.V18to13.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.V18to13.MinimumSize = new System.Drawing.Size(40, 20);
            this.V18to13.Name = "V18to13";
            this.V18to13.Size = new System.Drawing.Size(78, 20);
            this.V18to13.TabIndex = 2;
            this.V18to13.Text = "18V -> 13V";
            this.V18to13.UseVisualStyleBackColor = true;
            // 
            // V13to18
            // 
            this.V13to18.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.V13to18.AutoSize = true;
            this.V13to18.Location = new System.Drawing.Point(75, 22);
            this.V13to18.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.V13to18.MinimumSize = new System.Drawing.Size(40, 20);
            this.V13to18.Name = "V13to18";
            this.V13to18.Size = new System.Drawing.Size(78, 20);
            this.V13to18.TabIndex = 1;
            this.V13to18.Text = "13V -> 18V";
            this.V13to18.UseVisualStyleBackColor = true;
            // 
            // toggle
            // 
            this.toggle.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.toggle.AutoSize = true;
            this.toggle.Location = new System.Drawing.Point(12, 22);
            this.toggle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.toggle.MinimumSize = new System.Drawing.Size(40, 20);
            this.toggle.Name = "toggle";
            this.toggle.Size = new System.Drawing.Size(58, 20);
            this.toggle.TabIndex = 0;
            this.toggle.Text = "Toggle";
            this.toggle.UseVisualStyleBackColor = true;
            // 
            // nonToggle
            // 
            this.nonToggle.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.nonToggle.AutoSize = true;
            this.nonToggle.Location = new System.Drawing.Point(243, 22);
            this.nonToggle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.nonToggle.MinimumSize = new System.Drawing.Size(40, 20);
            this.nonToggle.Name = "nonToggle";
            this.nonToggle.Size = new System.Drawing.Size(69, 20);
            this.nonToggle.TabIndex = 3;
            this.nonToggle.TabStop = true;
            this.nonToggle.Text = "no toggle";
            this.nonToggle.UseVisualStyleBackColor = true;
            // 
            // crc
            // 
            this.crc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.crc.AutoSize = true;
            this.crc.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.crc.Enabled = false;
            this.crc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.crc.Location = new System.Drawing.Point(664, 24);
            this.crc.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.crc.MaximumSize = new System.Drawing.Size(150, 40);
            this.crc.Name = "crc";
            this.crc.Padding = new System.Windows.Forms.Padding(2);
            this.crc.Size = new System.Drawing.Size(107, 30);
            this.crc.TabIndex = 2;
            this.crc.Text = "Compute CRC";
            this.crc.UseVisualStyleBackColor = true;
            // 
            // asciiMode
            // 
            this.asciiMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.asciiMode.AutoSize = true;
            this.asciiMode.Location = new System.Drawing.Point(790, 32);
            this.asciiMode.Margin = new System.Windows.Forms.Padding(16, 3, 3, 8);
            this.asciiMode.Name = "asciiMode";
            this.asciiMode.Size = new System.Drawing.Size(82, 17);
            this.asciiMode.TabIndex = 4;
            this.asciiMode.Text = "ASCII mode";
            this.asciiMode.UseVisualStyleBackColor = true;
            // 
            // FrameGenPanel
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.horizSplitContainer);
            this.Name = "FrameGenPanel";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(1141, 666);
            this.horizSplitContainer.Panel1.ResumeLayout(false);
            this.horizSplitContainer.Panel2.ResumeLayout(false);
            this.horizSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.horizSplitContainer)).EndInit();
            this.horizSplitContainer.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.framesLayoutPanel.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.manualCtrlPanel.ResumeLayout(false);
            this.manualCtrlPanel.PerformLayout();
            this.groupFrameSizes.ResumeLayout(false);
            this.groupFrameSizes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiveBytes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendBytes)).EndInit();
            this.voltageGroupBox.ResumeLayout(false);
            this.voltageGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// ToString supplies the name the checked list displays, and Flag is ORed into the group
        /// mask.
        /// </summary>
        private class Group // wrapper for the filter flag
        {
            public string Name;
            public uint Flag;

            public Group( string name, uint flag )
            {
                Name = name;
                Flag = flag;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.TableLayoutPanel framesLayoutPanel;
        private System.Windows.Forms.CheckedListBox filter;
        private System.Windows.Forms.ListBox frames;
        private System.Windows.Forms.SplitContainer splitContainer;
        protected System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Button send;
        private System.Windows.Forms.FlowLayoutPanel manualCtrlPanel;
        private System.Windows.Forms.CheckBox manual;
        private System.Windows.Forms.GroupBox voltageGroupBox;
        private System.Windows.Forms.RadioButton toggle;
        private System.Windows.Forms.RadioButton V18to13;
        private System.Windows.Forms.RadioButton V13to18;
        private System.Windows.Forms.RadioButton nonToggle;
        private System.Windows.Forms.GroupBox groupFrameSizes;
        private System.Windows.Forms.Label labelSend;
        private System.Windows.Forms.NumericUpDown sendBytes;
        private System.Windows.Forms.Label labelReceive;
        private System.Windows.Forms.NumericUpDown receiveBytes;
        private System.Windows.Forms.Button crc;
        private System.Windows.Forms.FlowLayoutPanel sendBuffer;
        private System.Windows.Forms.RichTextBox sendBufferASCII;
        private System.Windows.Forms.RichTextBox receiveBuffer;
        private System.Windows.Forms.CheckBox asciiMode;
        private System.Windows.Forms.SplitContainer horizSplitContainer;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The OR of the checked groups' flags, kept as an int and saved by onClose.
        /// </summary>
        private int m_groupMask;
        private Group[] m_group;
        /// <summary>
        /// The fixed catalog. The list shows only a subset, but getSelectedFilter and onAnswer
        /// search this whole array by reference.
        /// </summary>
        private CFilter[] m_frame;
        /// <summary>
        /// The 32 hex boxes, where the index is the byte position in the frame.
        /// </summary>
        private TextBox[] m_textBox;

        /// <summary>
        /// One terminal session reused across ASCII toggles through Continue and Break.
        /// </summary>
        private CTerminalRequest m_terminalReq;

        /// <summary>
        /// Lets the answer handlers re-invoke themselves on the UI thread.
        /// </summary>
        private delegate void AnswerEventHandler(byte[] answer);

        /// <summary>
        /// Parses the first sendBytes boxes as hex; for example, "1F" becomes 0x1F. Any box that is
        /// empty or fails to parse writes "Invalid Frame" and yields null. A count of zero gives an
        /// empty array, not null.
        /// </summary>
        private byte[] SendBuffer
        {
            get
            {
                int sendBufferLen = decimal.ToInt32( sendBytes.Value );

                byte[] sendBuffer = new byte[sendBufferLen];
                int valInt;

                for ( int i = 0; i < sendBufferLen; i++ )
                {
                    if ( !int.TryParse( m_textBox[ i ].Text, System.Globalization.NumberStyles.AllowHexSpecifier, null, out valInt ) || ( valInt & ~0xff ) != 0 )
                    {
                        receiveBuffer.Text = "Invalid Frame";
                        return null;
                    }

                    sendBuffer[ i ] = (byte)valInt;
                }

                return sendBuffer;
            }
        }

        /// <summary>
        /// Every answer is shown in the receive box. The grid is refreshed only when the sender is
        /// a catalog frame, matched by reference.
        /// </summary>
        void onAnswer(object sender, byte[] answer )
        {
            onRichTextChanged(answer);

            for ( int i = 0; i < m_frame.Length; i++ )
            {
                if ( m_frame[i] == sender )
                {
                    onPropertyChanged( answer );
                    return;
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread through Invoke, then redraws the grid so the frame's displayed
        /// fields are re-read.
        /// </summary>
        void onPropertyChanged( byte[] answer )
        {
            if ( propertyGrid.InvokeRequired )
                propertyGrid.Invoke( new AnswerEventHandler( onPropertyChanged ), answer );
            else
                propertyGrid.Refresh();
        }

        /// <summary>
        /// In ASCII mode answers accumulate; in hex mode each answer replaces the text, and a null
        /// answer clears it.
        /// </summary>
        void onRichTextChanged( byte[] answer )
        {
            if ( receiveBuffer.InvokeRequired )
                receiveBuffer.Invoke( new AnswerEventHandler( onRichTextChanged ), answer );
            else if ( asciiMode.Checked )
                receiveBuffer.AppendText(CStringConverter.ToAscii(answer));
            else                
                receiveBuffer.Text = answer == null ? "" : CStringConverter.ToHex(answer, answer.Length);
        }

        /// <summary>
        /// Terminal data is appended in both modes, unlike onRichTextChanged, which replaces the
        /// text in hex mode. Thread marshalling uses the panel's own InvokeRequired.
        /// </summary>
        void onDataReceived(byte[] data)
        {
            if (InvokeRequired)
                Invoke(new AnswerEventHandler(onDataReceived), data);
            else if (asciiMode.Checked)
                receiveBuffer.AppendText(CStringConverter.ToAscii(data));
            else                
                receiveBuffer.AppendText(data == null ? "" : CStringConverter.ToHex(data, data.Length));
        }
    }
}

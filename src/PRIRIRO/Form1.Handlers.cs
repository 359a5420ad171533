/*
 * Handles the main form's menu, quick-button and dialog events and turns them into view changes or
 * CRequest objects passed to onRequest or posted to the worker's IPC queue. Many requests carry a
 * Done callback that runs later and may be called off the UI thread, so those callbacks first
 * re-enter themselves on the UI thread through Invoke. A device read, whether from a file or a
 * live device, ends in onDeviceLoaded, which selects the device or returns to the start view.
 * Factory reset takes two steps: a probe, then a dialog whose choice is sent as a new request.
 * Window size, position and link identifiers are saved on closing and restored on loading.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;


namespace PRIRIRO
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Picks the caption and icon that showMsg uses: info shows an Information box titled
        /// "Info", warn a Warning box titled "Warning".
        /// </summary>
        public enum MsgBoxType { info, warn };
        /// <summary>
        /// Delegate type showMsg uses to marshal itself onto the UI thread with Invoke.
        /// </summary>
        public delegate void delegateShowMsg(MsgBoxType t, String msg);

        /// <summary>
        /// Screens the form can show; handlers switch screens by assigning one of these to the View
        /// property.
        /// </summary>
        private enum VIEW
        {
            START,
            DEV_SELECT,
            DEV_CONFIG,
            DEV_STATUS,
            DEV_SELFTEST,
            DEV_UPDATE,
            UB_COMMAND,
            FRAME_GEN,
            PROGRAMMER,
            LOGGER
        }

        /// <summary>
        /// Shows the log window, opening it with the database and runtime firmware of the device
        /// being configured when there is one.
        /// </summary>
        private void onTaskReadLog()
        {
            // The logger panel is built on first use and kept afterwards; its Request event feeds
            // the same onRequest path as the menus, so it is subscribed only once.
            if (m_loggerPanel == null)
            {
                LoggerForm logger = new LoggerForm();
                logger.Dock = DockStyle.Fill;
                Controls.Add(logger);
                logger.Request += onRequest;
                m_loggerPanel = logger;
            }
            // Earlier log content is cleared on every open, so each read starts from an empty
            // panel.
            m_loggerPanel.clear();

            // Database and firmware are only passed while the configuration view is shown; from
            // any other view the logger opens without them.
            if (View == VIEW.DEV_CONFIG)
            {
                var device = m_tabDevCfg.getCurrentDevice();
                if (m_loggerPanel != null && device.currentDb != null)
                {
                    m_loggerPanel.onDatabaseFirmware(device.currentDb, device.RuntimeFw);
                }
            }
            // Called last, after clear and the optional database hand-off, so the window opens
            // with its contents already set.
            m_loggerPanel.openWnd();
        }

        /// <summary>
        /// Holds one view value together with a topic and a callback that takes a bool.
        /// </summary>
        private class ViewPanel
        {
            public VIEW View;
            public TOPIC Topic;
            public Action<bool> VisibleChanged;

            public ViewPanel(VIEW view, TOPIC topic, Action<bool> visibleChanged)
            {
                View = view;
                Topic = topic;
                VisibleChanged = visibleChanged;
            }
        }

        /// <summary>
        /// The ODU log button of the configuration view does what Task > Read log does.
        /// </summary>
        private void oduLogBtn_Click(object sender, EventArgs e)
        {
            // Shares the whole log path with the Task menu, including lazy creation of the logger
            // panel.
            onTaskReadLog();
        }

        /// <summary>
        /// Sends the frames of a .dsq file to the programmer's memory, one record per frame: its
        /// length byte, then its bytes.
        /// </summary>
        private void storeDsqFileInProgrammer(string filename)
        {
            // Starts empty and grows one record per frame; a frame of 4 bytes adds 5 bytes: the
            // value 4, then the 4 frame bytes.
            ByteBuffer data = new ByteBuffer(0);
            using (CDiseqcFile file = new CDiseqcFile(filename))
            {
                // readLine returns null at end of file, which ends the loop; an empty file yields
                // an empty buffer that is still sent.
                for (byte[] line = file.readLine(); line != null; line = file.readLine())
                {
                    data.PushBack((byte)line.Length);
                    // The length is stored as one byte, so the format holds frames of at most 255
                    // bytes.
                    data.PushBack(line);
                }
            }
            // The file is already closed by the using block when the request is built, so its
            // handle is not held while the request is processed.
            var req = new CRequest(CRequest.TYPE.PROGRAMMER_DSQ_UPDATE);
            req.sectorData = data;
            // the EEPROM address of the partition: the frame list starts at 0
            req.numOfSectors = 0;
            onRequest(this, req);
        }

        /// <summary>
        /// Loads a configuration file and handles the result exactly like a device read.
        /// </summary>
        private void onLoadFromFile(String filename)
        {
            // A null name leaves the remembered file name unchanged; the null is still passed to
            // load and its result goes to onDeviceLoaded.
            if(filename!=null)
            {
                m_dialog.Previous.name = filename;
            }
            var req = new CRequest(CRequest.TYPE.DEVICE_LOAD);
            req.Probe = m_version.load(filename);
            onDeviceLoaded(req);
        }

        /// <summary>
        /// Common end point for every device or file read: it receives the probe result and decides
        /// between selecting a device and returning to start.
        /// </summary>
        private void onDeviceLoaded(CRequest req)
        {
            // Invoke blocks until the re-entered call on the UI thread returns, and the return
            // below keeps the worker thread from touching controls.
            if(InvokeRequired)
            {
                Invoke(new Action<CRequest>(onDeviceLoaded), req);
                return;
            }

            // Probe and Devices may each be null; the null-conditional operators turn either case
            // into a null length, matched by case null below.
            var devices = req.Probe?.Devices;
            switch (devices?.Length)
            {
                // A single device is selected; a count of 2 or more matches no case and leaves the
                // view as it is.
                case 1:
                    {
                        // The database travels on the probe, not on the device, so it is copied
                        // onto the device before onDeviceSelected shows it.
                        devices[0].currentDb = req.Probe.currentDb; // combine current database with the device
                        onDeviceSelected(devices[0]);
                    }
                    break;
                case null:
                case 0:
                    {
                        View = VIEW.START;
                        // An answering probe with no usable device means the device replied but is
                        // not one this version handles; with no answer no message is shown.
                        if (req.Probe?.Answer == true)
                        {
                            showMsg(MsgBoxType.warn, "Connected device is not supported by this software version.");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs a probe whose only visible result is a confirmation box.
        /// </summary>
        private void onTestCommunication()
        {
            var req = new CRequest(CRequest.TYPE.DEVICE_PROBE);
            req.Done = onTestCommunicationPerformed;
            onRequest(this, req);
        }
        private void onTestCommunicationPerformed(CRequest req)
        {

            // Only a positive answer is reported; a missing or negative answer ends silently.
            // showMsg marshals to the UI thread itself, so this callback does not Invoke.
            if (req.Probe?.Answer == true)
            {
                showMsg(MsgBoxType.info, "Communication with device established");
            }
        }

        /// <summary>
        /// Second step of Task &gt; Device default: receives the probe result, asks which reset to
        /// use and sends it.
        /// </summary>
        private void onRequestDeviceDefaultPerformed(CRequest req)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<CRequest>(onRequestDeviceDefaultPerformed), req);
                return;
            }

            // The dialog is created before the answer check, and the using block disposes it on
            // the early return too.
            using (var dlg = new FactoryResetDlg())
            {
                // The reset goes on only for a CVersion.Probe that answered; anything else ends
                // here with no message.
                if (!(req.Probe is CVersion.Probe pr) || !pr.Answer)
                {
                    return;
                }
                // Exactly one device that isn't partially supported keeps the built-in reset
                // available; no device, several devices or a partially supported one forces the
                // built-in reset.
                if (
                    (pr.Devices is CDevice[] arr)
                    && (arr.Length == 1)
                    && (!arr[0].isPartialSupported())
                    )
                {
                    // For that single device, built-in reset is turned off when possibleUpdate is
                    // true, leaving only the file-based reset.
                    if(req.Probe.Devices[0].possibleUpdate())
                    {
                        dlg.disableBuiltIn();
                    }
                }
                else
                {
                    dlg.forceBuiltIn();
                }
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Built-in reset: the dialog choice is turned into a database id and a
                    // satellite setting sent as one request.
                    if (dlg.useBuiltInReset())
                    {
                        var r = new CLornerexResetDB();
                        // Each choice sets both fields; a choice not listed here leaves r with
                        // whatever values its constructor gives.
                        switch(dlg.getInput())
                        {
                            case FactoryResetInput.DB0_Quattro_Default: { r.DatabaseID = CLornerexResetDB.Database.DB_0_DEFAULT; r.Sat = CLornerexResetDB.SAT.DEFAULT; } break;
                            case FactoryResetInput.DB0_Quattro_A: { r.DatabaseID = CLornerexResetDB.Database.DB_0_DEFAULT; r.Sat = CLornerexResetDB.SAT.A; } break;
                            case FactoryResetInput.DB0_Quattro_B: { r.DatabaseID = CLornerexResetDB.Database.DB_0_DEFAULT; r.Sat = CLornerexResetDB.SAT.B; } break;
                            case FactoryResetInput.DB0_Quattro_C: { r.DatabaseID = CLornerexResetDB.Database.DB_0_DEFAULT; r.Sat = CLornerexResetDB.SAT.C; } break;
                            case FactoryResetInput.DB0_Quattro_D: { r.DatabaseID = CLornerexResetDB.Database.DB_0_DEFAULT; r.Sat = CLornerexResetDB.SAT.D; } break;
                            case FactoryResetInput.DB1_Wideband_Default: { r.DatabaseID = CLornerexResetDB.Database.DB_1_WIDEBAND; r.Sat = CLornerexResetDB.SAT.DEFAULT; } break;
                            case FactoryResetInput.DB1_Wideband_AB: { r.DatabaseID = CLornerexResetDB.Database.DB_1_WIDEBAND; r.Sat = CLornerexResetDB.SAT.AB; } break;
                            case FactoryResetInput.DB1_Wideband_CD: { r.DatabaseID = CLornerexResetDB.Database.DB_1_WIDEBAND; r.Sat = CLornerexResetDB.SAT.CD; } break;

                            case FactoryResetInput.DB2_Factory_Test: { r.DatabaseID = CLornerexResetDB.Database.DB_2_FACTORY_TEST; r.Sat = CLornerexResetDB.SAT.DEFAULT; } break;
                            case FactoryResetInput.DB3: { r.DatabaseID = CLornerexResetDB.Database.DB_3; r.Sat = CLornerexResetDB.SAT.DEFAULT; } break;
                        }

                        // The completion handler is attached before the request is sent, so the
                        // confirmation can run whenever it finishes.
                        var q = new CRequest(r);
                        q.Done = onSetDeviceDefaultPerformed;
                        onRequest(this, q);
                    }
                    else
                    {
                        // File-based reset: the factory configuration matching the probe is built
                        // and turned into a frame-sequence request.
                        var device = m_version.loadFactory(req.Probe);
                        if (device?.ToDsq(null) is CRequest dsq)
                        {
                            // The frames and a reset frame are sent as one list request, frames
                            // first and reset second.
                            var reset = new CRequest(new CFrameReset());
                            var list = new CRequest[] { dsq, reset };
                            // Done is set only on the second entry, the reset, so the follow-up
                            // question is tied to that entry and not to the frame upload.
                            list[1].Done = onSetDeviceDefaultPerformed;
                            onRequest(this, new CRequest(list));
                        }
                        else
                        {
                            // Shown when loadFactory returns null or ToDsq does not return a
                            // CRequest.
                            showMsg(MsgBoxType.warn, "Resetting the device to its factory defaults failed");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// After a reset, offers to read the device again; the read ends in onDeviceLoaded like
        /// Task &gt; Edit device.
        /// </summary>
        private void onSetDeviceDefaultPerformed(CRequest req)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<CRequest>(onSetDeviceDefaultPerformed), req);
                return;
            }
            // Runs on the UI thread so the yes/no box is owned by the form.
            if (MsgBox.askYesNo(this, "The device is back to its Factory Defaults\nWould you like to read its configuration ?"))
            {
                var r = new CRequest(CRequest.TYPE.DEVICE_LOAD);
                r.Done = onDeviceLoaded;
                onRequest(this, r);
            }
            // Keeps the form reachable until this point of the callback, after the question and
            // the request.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Routes each Task menu entry to a view change, a local action or a request whose
        /// completion goes to a handler in this file.
        /// </summary>
        private void onTaskItemClicked(CMenu.TASK task)
        {
            switch (task)
            {
                case CMenu.TASK.CREATE:
                    {
                        View = VIEW.DEV_SELECT;
                    }
                    break;
                case CMenu.TASK.EDIT_FILE:
                    {
                        // Cancelling the dialog passes null on to onLoadFromFile.
                        onLoadFromFile(m_dialog.open("Select Configuration File", "Configuration Files (*.txt, *bin, *dsq)|*.txt;*.bin;*.dsq"));
                    }
                    break;
                case CMenu.TASK.EDIT_DEVICE:
                    {
                        // Reading the device and reading the programmer both end in
                        // onDeviceLoaded, so their results are handled the same way.
                        var req = new CRequest(CRequest.TYPE.DEVICE_LOAD);
                        req.Done = onDeviceLoaded;
                        onRequest(this, req);
                    }
                    break;
                case CMenu.TASK.EDIT_PROGRAMMER:
                    {
                        var req = new CRequest(CRequest.TYPE.PROGRAMMER_LOAD);
                        req.Done = onDeviceLoaded;
                        onRequest(this, req);
                    }
                    break;
                case CMenu.TASK.TEST_COMMUNICATION:
                    {
                        onTestCommunication();
                    }
                    break;
                case CMenu.TASK.TEST_USERBAND:
                    {
                        View = VIEW.UB_COMMAND;
                    }
                    break;
                case CMenu.TASK.DEVICE_STATUS:
                    {
                        View = VIEW.DEV_STATUS;
                    }
                    break;
                case CMenu.TASK.DEVICE_DEFAULT:
                    {
                        // Only a probe is sent here; the reset choice waits until the probe
                        // answers in onRequestDeviceDefaultPerformed.
                        var req = new CRequest(CRequest.TYPE.DEVICE_PROBE);
                        req.Done = onRequestDeviceDefaultPerformed;
                        onRequest(this, req);
                    }
                    break;
                case CMenu.TASK.DEVICE_UPDATE:
                    {
                        onUpdateDevice();
                    }
                    break;
                case CMenu.TASK.DEVICE_DLNB:
                    {
                        onDlnbUpdate();
                    }
                    break;
                case CMenu.TASK.DEVICE_READ_LOG:
                    {
                        onTaskReadLog();
                    }
                    break;

                case CMenu.TASK.RESTART_PROGRAMMER:
                    {
                        var req = new CRequest(CRequest.TYPE.PROGRAMMER_REBOOT);
                        onRequest(this, req);
                    }
                    break;

                case CMenu.TASK.PROGRAMMER_DEFAULT:
                    {
                        m_tabProgrammer.setDefault();
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes each Help menu entry: simulated F1, the About box or registration.
        /// </summary>
        private void onHelpItemClicked(CMenu.HELP help)
        {
            switch (help)
            {
                case CMenu.HELP.F1:
                    // Sends a real F1 keystroke so the form's usual F1 help handling runs, not a
                    // separate help path.
                    SendKeys.Send("{F1}");
                    break;
                case CMenu.HELP.ABOUT:
                    {
                        var about = new About(m_resource, m_worker.Dll, m_worker.Firmware, m_worker.FirmwareBuildDate);
                        // Closing About with OK starts a firmware update from the file the
                        // resource object returns.
                        if(about.ShowDialog() == DialogResult.OK)
                        {
                            onRequest( this, new CFwUpdateRequest( m_resource.getFwFile()));
                        }
                    }
                    break;
                case CMenu.HELP.REGISTER:
                    {
                        var dlg = new RegisterDlg(Text, Icon);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // The key is only handed on when the dialog is confirmed; a cancel
                            // changes nothing.
                            m_worker.Version.setActivationKey(dlg.keyCode);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a Setup menu choice to the selected device and shows the device again; with no
        /// device selected nothing happens.
        /// </summary>
        private void onSetupItemClicked(CMenu.SETUP setup)
        {
            if (m_device != null)
            {
                switch (setup)
                {
                    // The plain Unicable entry sets the same mode and output as Unicable
                    // independent.
                    case CMenu.SETUP.UNICABLE:
                        {
                            m_device.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.INDEPENDENT);
                        }
                        break;

                    case CMenu.SETUP.UNICABLE_INDEPENDENT:
                        {
                            m_device.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.INDEPENDENT);
                        }
                        break;

                    case CMenu.SETUP.UNICABLE_SHARED:
                        {
                            m_device.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.SHARED);
                        }
                        break;

                    // The legacy entries under Unicable and Static have empty cases, so they
                    // change nothing but still redisplay the device.
                    case CMenu.SETUP.UNICABLE_LEGACY:
                        {
                        }
                        break;

                    // The plain Static entry sets the same mode and output as Static independent.
                    case CMenu.SETUP.STATIC:
                        {
                            m_device.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.INDEPENDENT);
                        }
                        break;

                    case CMenu.SETUP.STATIC_INDEPENDENT:
                        {
                            m_device.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.INDEPENDENT);
                        }
                        break;

                    case CMenu.SETUP.STATIC_SHARED:
                        {
                            m_device.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.SHARED);
                        }
                        break;

                    case CMenu.SETUP.STATIC_LEGACY:
                        {
                        }
                        break;

                    // The plain Quattro entry selects all four inputs, like Quattro ABCD.
                    case CMenu.SETUP.QUATTRO:
                        {
                            m_device.setInput(CDevConfig.INPUT.QUATTRO_ABCD);
                        }
                        break;

                    case CMenu.SETUP.QUATTRO_ABCD:
                        {
                            m_device.setInput(CDevConfig.INPUT.QUATTRO_ABCD);
                        }
                        break;


                    case CMenu.SETUP.QUATTRO_A:
                        {
                            m_device.setInput(CDevConfig.INPUT.QUATTRO_A);
                        }
                        break;

                    case CMenu.SETUP.QUATTRO_B:
                        {
                            m_device.setInput(CDevConfig.INPUT.QUATTRO_B);
                        }
                        break;

                    case CMenu.SETUP.QUATTRO_C:
                        {
                            m_device.setInput(CDevConfig.INPUT.QUATTRO_C);
                        }
                        break;

                    case CMenu.SETUP.QUATTRO_D:
                        {
                            m_device.setInput(CDevConfig.INPUT.QUATTRO_D);
                        }
                        break;

                    // The plain Wideband entry selects inputs A and B, like Wideband AB.
                    case CMenu.SETUP.WIDEBAND:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_AB);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_A:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_A);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_B:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_B);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_C:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_C);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_D:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_D);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_ABCD:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_ABCD);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_AB:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_AB);
                        }
                        break;

                    case CMenu.SETUP.WIDEBAND_CD:
                        {
                            m_device.setInput(CDevConfig.INPUT.WIDEBAND_CD);
                        }
                        break;

                    // Hybrid changes nothing but still redisplays the device.
                    case CMenu.SETUP.HYBRID:
                        {
                        }
                        break;

                    case CMenu.SETUP.LOF:
                        {
                            // The dialog starts from the device's current oscillator settings;
                            // they are only replaced when it closes with OK.
                            var dlg = new LocalOscillatorDlg(m_device.LOFConfiguration);
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                m_device.LOFConfiguration = dlg.m_lc;
                            }
                            else
                            {

                            }
                        }
                        break;

                    case CMenu.SETUP.INPUT_PORTS_MAP:
                        {
                            // Same pattern as the oscillator dialog: the device's input assignment
                            // is only replaced on OK.
                            var dlg = new InputAssignmentDlg(m_device.getInputConfig());
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                m_device.setInputConfig(dlg.getInputConfig());
                            }
                            else
                            {

                            }
                        }
                        break;
                    case CMenu.SETUP.LEGACY:
                        m_device.setLegacy();
                        break;
                    case CMenu.SETUP.REMAP:
                        m_device.setRemap();
                        break;
                    case CMenu.SETUP.DLNB:
                        m_device.setDlnb();
                        break;

                    case CMenu.SETUP.GAIN:
                        // The gain dialog gets the device itself and is shown with no owner form.
                        new Agc(m_device).ShowDialog();
                        break;
                }
                // Runs after every choice, including cancelled dialogs and the empty cases, so the
                // screen always reflects the device's current state.
                onDeviceSelected(m_device);
            }
        }

        /// <summary>
        /// Advanced mode is only handled while the configuration view is shown; there it reloads
        /// the selected device into the configuration tab.
        /// </summary>
        private void onViewItemClicked(CMenu.VIEW viewItem)
        {

            switch (viewItem)
            {
                case CMenu.VIEW.ADVANCED_MODE:
                    {
                        if (View == VIEW.DEV_CONFIG)
                        {
                            m_tabDevCfg.setConfig(m_device);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Routes each Debug menu entry: consoles, sniffer, debug views and file-based requests.
        /// </summary>
        private void onDebugItemClicked(CMenu.DEBUG debug)
        {

            switch (debug)
            {
                case CMenu.DEBUG.CONSOLE:
                    {
                        // Each click opens a new console and registers it with the worker, so
                        // several consoles can be open at once.
                        var console = new Log();
                        console.LogConsoleClosed += onLogConsoleClosed;
                        console.Show();
                        m_worker.console_add(console);
                    }
                    break;

                case CMenu.DEBUG.SNIFFER:
                    {
                        // Toggle: while a sniffer request is stored, the same item stops it with
                        // Break; a new one only starts once the field is null again.
                        if (m_snifferReq == null)
                        {
                            // Opens a console first, through the same handler, so the sniffed
                            // output has a window to appear in.
                            onDebugItemClicked(CMenu.DEBUG.CONSOLE);
                            m_snifferReq = new CRequest(CRequest.TYPE.SNIFFER_TASK, true);
                            m_snifferReq.Done = onDsqSnifferStopped;
                            onRequest(this, m_snifferReq);
                        }
                        else
                        {
                            m_snifferReq.Break();
                        }
                    }
                    break;

                case CMenu.DEBUG.PROGRAMMER:
                    {
                        View = VIEW.PROGRAMMER;
                    }
                    break;

                case CMenu.DEBUG.DSQ_FILE_SINGLE:
                    {
                        // Gang mode is set before the view switch, so the update tab is in the
                        // right mode when it appears.
                        m_tabDevUpdate.setGangMode(false);
                        View = VIEW.DEV_UPDATE;
                    }
                    break;

                case CMenu.DEBUG.DSQ_FILE_GANG:
                    {
                        m_tabDevUpdate.setGangMode(true);
                        View = VIEW.DEV_UPDATE;
                    }
                    break;

                case CMenu.DEBUG.STORE_DSQ_FILE:
                    {
                        // Only .dsq files are offered; a cancelled dialog sends nothing.
                        var filename = m_dialog.open("Select Configuration File", "Configuration Files (*dsq)|*.dsq");
                        if (filename != null)
                        {

                            storeDsqFileInProgrammer(filename);

                        }
                        else
                        {

                        }
                    }
                    break;

                case CMenu.DEBUG.SCRIPT_SUMMARY:
                    {
                        // Writes the script summary to the chosen text file; a cancel writes
                        // nothing.
                        var f = m_dialog.save("Script Summary file", new CFileDialog.EXT[] { CFileDialog.EXT.TXT });
                        if (f != null)
                        {
                            CScriptSummary.ToFile(f.name);
                        }
                        else
                        {

                        }
                    }
                    break;

                case CMenu.DEBUG.SCRIPT_FILE:
                    {
                        var req = new CRequest(CRequest.TYPE.SCRIPT);
                        // The name is stored on the request before the check, but the request is
                        // only sent when a file was chosen.
                        var filename = m_dialog.open("Script file", CFileDialog.EXT.TXT);
                        req.Filename = filename;
                        if (filename != null)
                        {
                            onRequest(this, req);
                        }
                        else
                        {
                        }
                    }
                    break;

                case CMenu.DEBUG.FRAME_GENERATOR:
                    {
                        View = VIEW.FRAME_GEN;
                    }
                    break;

                case CMenu.DEBUG.SELFTEST:
                    {
                        View = VIEW.DEV_SELFTEST;
                    }
                    break;

                case CMenu.DEBUG.DUMP_CONFIG:
                    {
                        // Asks the device to dump its configuration into the chosen .bin file.
                        var f = m_dialog.save("Dump file", new CFileDialog.EXT[] { CFileDialog.EXT.BIN });
                        if (f != null)
                        {
                            var req = new CRequest(CRequest.TYPE.DEVICE_DUMP);
                            req.Filename = f.name;
                            onRequest(this, req);
                        }
                        else
                        {

                        }
                    }
                    break;

                case CMenu.DEBUG.UPDATE_FOLDER:
                    {
                        // Called with a title only, the save dialog here returns a folder name,
                        // where the update files are generated.
                        var foldername = m_dialog.save("Select update folder location");
                        if (foldername != null)
                        {
                            m_version.generatUpdate(foldername);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Switches the programmer link and sets the menu item's check mark to match the outcome.
        /// </summary>
        private void onIfaceItemClicked(IFACE iface, ToolStripMenuItem item)
        {

            MqttSelectDevDlg mqttDlg = null;
            if (iface == IFACE.BLUETOOTH)
            {
                // A confirmed Bluetooth selection checks the item; a cancel unchecks it and posts
                // programmer detection, so the worker looks for a programmer again.
                using (var dlg = new SelectBleDlg(m_worker))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        item.Checked = true;
                    }
                    else
                    {
                        item.Checked = false;
                        var req = new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION);
                        m_worker.IPC.post(req);
                    }
                }
            }
            else if (iface == IFACE.MQTT)
            {
                // Same pattern as Bluetooth for the MQTT device selection.
                using (var dlg = new MqttSelectDevDlg(m_worker))
                {
                    mqttDlg = dlg;
                    if (mqttDlg.ShowDialog() == DialogResult.OK)
                    {
                        item.Checked = true;
                    }
                    else
                    {
                        item.Checked = false;
                        var req = new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION);
                        m_worker.IPC.post(req);
                    }
                }
            }
            else
            {
                // Any other interface drops the Bluetooth and MQTT links and asks for USB. The
                // item is checked without waiting for the result.
                var req = new CBTRequest(CRequest.BT_CMD.BT_DISCONNECT);
                req.conUSB = true;
                m_worker.IPC.post(req);
                var mqtt = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_DISCONNECT);
                mqtt.conUSB = true;
                m_worker.IPC.post(mqtt);

                item.Checked = true;
            }
        }

        /// <summary>
        /// Quick buttons reuse the menu handlers, so a button and its menu entry behave the same;
        /// the sender is matched by reference and any other sender is ignored.
        /// </summary>
        private void onQuickMenu(object sender, EventArgs e)
        {
            if (m_buttonCreateCfg == sender)
            {
                onTaskItemClicked(CMenu.TASK.CREATE);
                return;
            }
            if (m_buttonReadCfg == sender)
            {
                onTaskItemClicked(CMenu.TASK.EDIT_DEVICE);
                return;
            }
            if (m_btnFrameGen == sender)
            {
                onDebugItemClicked(CMenu.DEBUG.FRAME_GENERATOR);
                return;
            }
        }

        /// <summary>
        /// Public and callable from any thread; Invoke waits until the modal box is closed on the
        /// UI thread, so a worker caller blocks until the user dismisses it.
        /// </summary>
        public void showMsg( MsgBoxType t, String msg)
        {
            if (InvokeRequired)
            {
                Invoke(new delegateShowMsg(showMsg), t, msg);
                return;
            }

            if (t == MsgBoxType.info)
            {
                MessageBox.Show(this, msg, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (t == MsgBoxType.warn)
            {
                MessageBox.Show(this, msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Saves window and link settings before the form closes.
        /// </summary>
        private void onFormClosing(object sender, FormClosingEventArgs e)
        {

            // Size and position are only saved from a normal window, so a maximized or minimized
            // window does not overwrite the last normal bounds.
            if (WindowState == FormWindowState.Normal)
            {
                AppSettings.Default.ClientSize = this.ClientSize;
                AppSettings.Default.StartPosition = this.Location;
            }
            // The window state itself is always saved, so a maximized window reopens maximized.
            AppSettings.Default.WindowState = WindowState;
            AppSettings.Default.BleAdr = m_worker.BleAdr;
            AppSettings.Default.MqttDevUID = m_worker.MqttUID;
            AppSettings.Default.Save();
            // Called after the settings are saved, so the frame generator panel saves its own
            // state last.
            m_tabFrameGenPanel.onClose();
        }

        /// <summary>
        /// Restores the settings that onFormClosing saved, in the same groups: size and position,
        /// window state, then link identifiers.
        /// </summary>
        private void onLoad(object sender, EventArgs e)
        {
            this.ClientSize = AppSettings.Default.ClientSize;
            this.Location = AppSettings.Default.StartPosition;
            // Applied after size and position, so those stay the normal bounds behind a maximized
            // window.
            this.WindowState = AppSettings.Default.WindowState;
            m_worker.BleAdr = AppSettings.Default.BleAdr;
            m_worker.MqttUID = AppSettings.Default.MqttDevUID;
            // The frame generator panel restores its own state, matching its onClose call at
            // closing.
            m_tabFrameGenPanel.onLoad();
        }
    }
}

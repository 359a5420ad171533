/*
 * Runs programmer requests on its own worker thread. It takes each request chain from the CIPC
 * queue, builds one CProgress for the whole chain, and dispatches each request by type to a
 * handler. The handlers drive the programmer through CPic over USB or Bluetooth, or through
 * MqttManager when m_activeIface is MQTT. Results go back through the Detection and Progress
 * events, fields on the request, and follow-up requests posted back to the same queue. The
 * constructor must run before Start. Stop posts EXIT, and the loop releases the drivers before
 * raising Exit.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using MyCommLib;
using PRIRIRO;

public partial class CWorker  
{
	/// <summary>
	/// Raised by the handlers with one ProgrammerInfo per interface; PROGRAMMER_DETECTION also
	/// raises it with null when the USB driver fails to start after a connect event.
	/// </summary>
	public delegate void DetectionEventHandler(ProgrammerInfo pi);
	public event DetectionEventHandler Detection;

	/// <summary>
	/// Raised with the chain's shared CProgress before each request and on every progress notify,
	/// and with null once a chain has no further request.
	/// </summary>
	public delegate void ProgressEventHandler(CProgress progress);
	public event ProgressEventHandler Progress;

	/// <summary>
	/// Raised once, at the end of entryPoint's teardown.
	/// </summary>
	public delegate void ExitEventHandler();
	public event ExitEventHandler Exit;
	/// <summary>
	/// Address that PROGRAMMER_DETECTION_BT tries first; 0 means none, and BT_DISCONNECT resets it
	/// to 0.
	/// </summary>
	public ulong BleAdr;
	/// <summary>
	/// Set by MQTT_CONNECT (even when refused) and cleared by MQTT_DISCONNECT; when non-empty,
	/// MQTT_DETECTION queues a reconnect to it.
	/// </summary>
	public string MqttUID;
	private CIPC m_ipc;
	private CPic m_pic;
	private CResource m_resource;
	private Thread m_thread;

	[MarshalAs(UnmanagedType.U1)]
	private volatile bool m_stopped;

	/// <summary>
	/// Selects the route for device work: MQTT sends frames, probes, loads and log reads through
	/// MqttManager and makes PROGRAMMER_ENTER_PROG do nothing; updateUSBStatus claims USB only
	/// while this is OFF.
	/// </summary>
	private volatile IFACE m_activeIface;

	/// <summary>
	/// While true, PROGRAMMER_DETECTION does not queue another Bluetooth detection.
	/// </summary>
	[MarshalAs(UnmanagedType.U1)]
	private volatile bool m_btDetected;

	/// <summary>
	/// While true, PROGRAMMER_DETECTION does not queue another MQTT detection; MQTT_DETECTION and a
	/// refused MQTT_CONNECT clear it.
	/// </summary>
	[MarshalAs(UnmanagedType.U1)]
	private volatile bool m_mqttDetected;

	[MarshalAs(UnmanagedType.U1)]
	private volatile bool m_usbDetected;
	private uint m_numBleDevices;
	/// <summary>
	/// Firmware version from the last detection or Bluetooth connect; 0 means no USB programmer
	/// answered. It gates sendBreak (585 and up) and the button and standby settings (above 512).
	/// </summary>
	private ushort m_firmware;
	private string m_buildDate;
	private CVersion m_version;
	/// <summary>
	/// Rebuilt by init_progress for each new chain; handlers report through its Atom.
	/// </summary>
	private CProgress m_progress;
	private CConsole m_console;

	/// <summary>
	/// Progress counter whose step is clamped to Count. For example, new ProgressBar("x", 12, 10)
	/// stores step 10, so Percent is 100.
	/// </summary>
	public class ProgressBar
	{
		public string Text;
		public int Count;
		private int m_step;

		/// <summary>
		/// The step is capped at Count here, but a later change to Count does not re-clamp it.
		/// </summary>
		public ProgressBar(String text, int step, int count)
		{
			Text = text;
			Count = count;
			int num = step;
			int count2 = Count;
			int a;
			if (step <= count2)
			{
				a = num;
			}
			else
			{
				a = count2;
			}

			num = a;
			m_step = num;
		}

		public int Step
		{
			get
			{
				return m_step;
			}
			// Only the upper bound is enforced; a value above Count becomes Count, and a negative
			// value is stored as given.
			set
			{
				int count = Count;
				int a;
				if (value <= count)
				{
					a = value;
				}
				else
				{
					a = count;
				}

				value = a;
				m_step = value;
			}
		}

		/// <summary>
		/// Integer percentage that rounds down: step 3 of Count 8 gives 300 / 8 = 37. A Count of 0
		/// returns 0 instead of dividing by zero.
		/// </summary>
		public int Percent
		{
			get
			{
				int count = Count;
				if (count == 0)
				{
					return 0;
				}

				return m_step * 100 / count;
			}
		}
	}

	/// <summary>
	/// Creates the worker thread but does not start it. It also registers onBleConLost with
	/// BLEDriver, so a lost BLE link is turned into a queued disconnect request.
	/// </summary>
	public CWorker(CIPC ipc)
	{
		m_ipc = ipc;
		m_stopped = false;
		m_numBleDevices = 0u;
		m_pic = new CPic();
		m_resource = new CResource();
		m_version = CVersion.Instance();
		Thread val = (m_thread = new Thread(entryPoint));
		val.Name = "Worker";
		m_thread.SetApartmentState(ApartmentState.MTA);
		BLEDriver.registerConLostDelegate(onBleConLost);
		Module1.Sleep(20u);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Thread.Start throws if it is called a second time, so Start must be called only once.
	/// </summary>
	public void Start()
	{
		Console.WriteLine("[CWorker] Start");
		m_thread.Start();
	}

	/// <summary>
	/// Returns without waiting for the loop to finish. Completion shows as Stopped() returning true
	/// and as the Exit event.
	/// </summary>
	public void Stop()
	{
		Console.WriteLine("[CWorker] Stop");
		m_ipc.post(new CRequest(CRequest.TYPE.EXIT));
		console_add(null);
		m_pic.stop();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Stopped()
	{
		return m_stopped;
	}

	public CPic getPic()
	{
		return m_pic;
	}

	public CIPC IPC => m_ipc;

	public CResource Resource => m_resource;

	public uint Dll => m_pic.Dll;

	public ushort Firmware => m_firmware;

	public string FirmwareBuildDate => m_buildDate;

	public CVersion Version => m_version;

	/// <summary>
	/// Any previous console is disconnected before it is replaced, and the new one is passed to
	/// CPic as well; null just detaches.
	/// </summary>
	public void console_add(CConsole console)
	{
		CConsole console2 = m_console;
		if (console2 != null)
		{
			console2.disconnect();
		}

		m_console = console;
		m_pic.Console = console;
	}

	/// <summary>
	/// Detaches only when the given console is the current one, so removing an old console cannot
	/// drop a newer one.
	/// </summary>
	public void console_del(CConsole console)
	{
		if (console == m_console)
		{
			console_add(null);
		}
	}

	/// <summary>
	/// Main loop. Each pass runs one request, then moves to the next link of its chain. When
	/// nothing is pending it calls m_pic.onIdle and polls again.
	/// </summary>
	private unsafe void entryPoint()
	{
		CRequest cRequest = null;
		bool flag = true;
		while (true)
		{
			// A non-null request here is the next link of the chain being run, so the progress is
			// built only when a fresh chain is taken and all links share it.
			if (cRequest == null)
			{
				cRequest = m_ipc.Request;
				if (cRequest != null)
				{
					m_progress = init_progress(cRequest);
				}
				else
				{
					m_pic.onIdle();
				}

				if (cRequest == null)
				{
					continue;
				}
			}

			if (m_console != null && cRequest.ToString() != null)
			{
				CConsole console = m_console;
				console.writeline("Process request: " + cRequest.ToString());
			}

			Progress?.Invoke(m_progress);
			switch (cRequest.Type)
			{
				case CRequest.TYPE.EXIT:
					flag = false;
					break;
				case CRequest.TYPE.LIST:
					break;
				case CRequest.TYPE.PROGRAMMER_DETECTION:
					PROGRAMMER_DETECTION(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_DETECTION_BT:
					PROGRAMMER_DETECTION_BT(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_MQTT_CMD:
					PROGRAMMER_MQTT_CMD(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_BT_CMD:
					PROGRAMMER_BT_CMD(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_STATUS:
					PROGRAMMER_STATUS(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_TIMINGS:
					PROGRAMMER_TIMINGS(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_ENTER_PROG:
					PROGRAMMER_ENTER_PROG(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_LEAVE_PROG:
					m_pic.leaveProgMode();
					break;
				case CRequest.TYPE.PROGRAMMER_SEND_FRAME:
					PROGRAMMER_SEND_FRAME(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_LOAD:
					PROGRAMMER_LOAD(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_FW_UPDATE:
					PROGRAMMER_UPDATE(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_DSQ_UPDATE:
					PROGRAMMER_DSQ_UPDATE(cRequest);
					break;
				case CRequest.TYPE.PROGRAMMER_REBOOT:
					PROGRAMMER_REBOOT(cRequest);
					break;
				case CRequest.TYPE.DEVICE_RESET:
					DEVICE_RESET(cRequest);
					break;
				case CRequest.TYPE.DEVICE_SEND_FRAME:
					DEVICE_SEND_FRAME(cRequest);
					break;
				case CRequest.TYPE.DEVICE_PROBE:
					DEVICE_PROBE(cRequest, full: true);
					break;
				case CRequest.TYPE.DEVICE_FAST_PROBE:
					DEVICE_PROBE(cRequest, full: false);
					break;
				case CRequest.TYPE.DEVICE_LOAD:
					DEVICE_LOAD(cRequest);
					break;
				case CRequest.TYPE.DEVICE_DUMP:
					DEVICE_DUMP(cRequest);
					break;
				case CRequest.TYPE.DEVICE_READ_SECTOR:
					DEVICE_READ_SECTOR(cRequest);
					break;
				case CRequest.TYPE.DEVICE_WRITE_SECTOR:
					DEVICE_WRITE_SECTOR(cRequest);
					break;
				case CRequest.TYPE.SELFTEST_BURNIN:
					SELFTEST_BURNIN(cRequest);
					break;
				case CRequest.TYPE.SELFTEST_LTL:
					SELFTEST_LTL(cRequest);
					break;
				case CRequest.TYPE.SELFTEST_SPECTRUM:
					SELFTEST_SPECTRUM(cRequest);
					break;
				case CRequest.TYPE.SELFTEST_LOGGER:
					SELFTEST_READ_LOG(cRequest);
					break;
				case CRequest.TYPE.SELFTEST_CLEAR_LOGGER:
					SELFTEST_CLEAR_LOG(cRequest);
					break;
				case CRequest.TYPE.SCRIPT:
					SCRIPT(cRequest);
					break;
				case CRequest.TYPE.SNIFFER_TASK:
					SNIFFER_TASK(cRequest);
					break;
				case CRequest.TYPE.TERMINAL_TASK:
					TERMINAL_TASK(cRequest);
					break;
				default:
					Console.WriteLine("[CWorker] Invalid request {0}", cRequest.Type);
					break;
			}

			// The exit check comes before jump and Done, so the request that was running when exit
			// was requested gets no Done callback.
			if (m_ipc.isExit() || !flag)
			{
				break;
			}
			m_progress.jump();
			if (cRequest.Done != null)
			{
				cRequest.Done(cRequest);
			}

			// After a failure, the code walks down the chain and gives each link the failing code.
			// It stops at the first link whose ContinueOnError() is true, or at the last link, and
			// that link runs next. For example, in A→B→C where A fails with -3 and only C
			// continues on error, B is skipped and C runs with ResultCode -3.
			if (cRequest.ResultCode != 0 && cRequest.Next != null)
			{
				int resultCode = cRequest.ResultCode;
				if (cRequest.Next != null)
				{
					do
					{
						cRequest = cRequest.Next;
						cRequest.ResultCode = resultCode;
						if (cRequest.ContinueOnError())
						{
							break;
						}
					}
					while (cRequest.Next != null);
				}
			}
			else
			{
				cRequest = cRequest.Next;
			}

			if (cRequest == null)
			{
				Progress?.Invoke(null);
			}
		}
		// Teardown order: detach the console, close and release the USB driver, shut down
		// MQTT, end BLE, and only then set m_stopped and raise Exit, so a caller that polls
		// Stopped() sees true only once the drivers have been released.
		console_add(null);
		Console.WriteLine("[CWorker] Bye ...");
		m_pic.closeDriver(del: true);
		Module1.MqttShutdown(Module1.GetMqttClient());
		BLEDriver.term();
		m_stopped = true;
		this.Exit?.Invoke();
		GC.KeepAlive(this);
	}

	private void onIdle()
	{
		m_pic.onIdle();
	}

	/// <summary>
	/// Gives each request in the chain one progress entry, with a step budget chosen by type.
	/// Frame-sending requests use count_frames, the DSQ update uses its sector data length, other
	/// listed types use fixed counts, and unlisted types use 1. For example, a probe followed by a
	/// device load adds entries of 6 and 28.
	/// </summary>
	private CProgress init_progress(CRequest req)
	{
		CProgress cProgress = new CProgress();
		cProgress.Notify = onProgress;
		if (req != null)
		{
			do
			{
				switch (req.Type)
				{
					case CRequest.TYPE.PROGRAMMER_SEND_FRAME:
					{
						int step = count_frames(req.Filter);
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.PROGRAMMER_LOAD:
					{
						int step = 256;
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.PROGRAMMER_FW_UPDATE:
					{
						int step = 1000;
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.PROGRAMMER_DSQ_UPDATE:
					{
						int step = req.sectorData.Length;
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_RESET:
					{
						int step = 4;
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_SEND_FRAME:
					{
						int step = count_frames(req.Filter);
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_PROBE:
					case CRequest.TYPE.DEVICE_FAST_PROBE:
					{
						string text = req.ToString();
						int step = 6;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_LOAD:
					{
						string text = req.ToString();
						int step = 28;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_DUMP:
					{
						string text = req.ToString();
						int step = 28;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_READ_SECTOR:
					{
						string text = req.ToString();
						int step = 136;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.DEVICE_WRITE_SECTOR:
					{
						int step = count_frames(req.Filter);
						string text = req.ToString();
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.SELFTEST_BURNIN:
					{
						string text = req.ToString();
						int step = 262;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.SELFTEST_LTL:
					{
						string text = req.ToString();
						int step = 2054;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.SELFTEST_SPECTRUM:
					{
						string text = req.ToString();
						int step = 256;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.SELFTEST_LOGGER:
					{
						string text = req.ToString();
						int step = 256;
						cProgress.add(text, step);
						break;
					}
					case CRequest.TYPE.TERMINAL_TASK:
					{
						string text = req.ToString();
						int step = 256;
						cProgress.add(text, step);
						// Only a terminal task turns off the wait cursor for its chain's progress.
						cProgress.UseWaitCursor = false;
						break;
					}
					default:
					{
						string text = req.ToString();
						int step = 1;
						cProgress.add(text, step);
						break;
					}
				}

				req = req.Next;
			}
			while (req != null);
		}

		return cProgress;
	}

	/// <summary>
	/// Sums sleep + 1 over the frame list, which is the same amount DEVICE_SEND_FRAME advances per
	/// frame. For example, sleeps 0, 2 and 0 give 1 + 3 + 1 = 5. Each filter is cast to CPic.Frame.
	/// </summary>
	private int count_frames(CFilter filter)
	{
		int num = 0;
		if (filter != null)
		{
			do
			{
				num += (int)((CPic.Frame)filter).sleep + 1;
				filter = filter.Next;
			}
			while (filter != null);
		}

		return num;
	}

	/// <summary>
	/// Progress notifications are dropped once exit is pending.
	/// </summary>
	private void onProgress(CProgress.CAtom atom)
	{
		if (!m_ipc.isExit())
		{
			Progress?.Invoke(m_progress);
		}
	}

	/// <summary>
	/// For MQTT, the info comes from MqttManager's active UID (count 1, detected, named after the
	/// UID) or stays undetected when there is none. BLUETOOTH asks CPic with bt true; any other
	/// value, OFF included, asks with bt false.
	/// </summary>
	private ProgrammerInfo getInfo(IFACE i)
	{
		if (i == IFACE.MQTT)
		{
			ProgrammerInfo programmerInfo = new ProgrammerInfo(IFACE.MQTT);
			string activeUID = MqttManager.getActiveUID();
			if (activeUID != null)
			{
				programmerInfo.count = 1u;
				programmerInfo.detected = true;
				programmerInfo.devName = activeUID;
			}

			return programmerInfo;
		}

		if (i != IFACE.BLUETOOTH)
		{
			return m_pic.getInfo(bt: false);
		}

		return m_pic.getInfo(bt: true);
	}

	private void onBleDevicesFound(uint num)
	{
		m_numBleDevices = num;
	}

	/// <summary>
	/// Posts the request instead of acting here, so the worker loop handles the disconnect in order
	/// with other requests. conUSB makes that disconnect fall back to reporting USB status.
	/// </summary>
	private void onBleConLost()
	{
		CBTRequest cBTRequest = new CBTRequest(CRequest.BT_CMD.BT_DISCONNECT);
		cBTRequest.conUSB = true;
		m_ipc.post(cBTRequest);
	}

	/// <summary>
	/// Claims USB as the active interface only when no other interface is active, but always
	/// reports the USB info.
	/// </summary>
	private void updateUSBStatus()
	{
		ProgrammerInfo info = m_pic.getInfo(bt: false);
		if (info.detected && m_activeIface == IFACE.OFF)
		{
			m_activeIface = IFACE.USB;
		}

		this.Detection?.Invoke(info);
	}

	/// <summary>
	/// Called with a queued CProgDetectRequest or with null after a firmware update or reboot; null
	/// counts as a full re-detection. The USB driver is restarted and the firmware and build date
	/// are read. USB, then Bluetooth and MQTT results are reported, and the programmer's timings
	/// are raised to their minimums. Bluetooth and MQTT detections are queued unless this was a
	/// removal event.
	/// </summary>
	private void PROGRAMMER_DETECTION(CRequest req)
	{
		Module1.Sleep(200u);
		bool flag = true;
		if (req is CProgDetectRequest cProgDetectRequest)
		{
			// On a connect event the driver is restarted first; if that fails, Detection gets null
			// and then the Bluetooth info, and the method returns.
			if (cProgDetectRequest.usbEvent == USB_EVENT.CONNECTED)
			{
				m_pic.closeDriver(del: false);
				if (!m_pic.initDriver())
				{
					this.Detection?.Invoke(null);
					ProgrammerInfo info = m_pic.getInfo(bt: true);
					this.Detection?.Invoke(info);
					GC.KeepAlive(this);
					return;
				}
			}

			// A removal event turns flag false, which stops the Bluetooth and MQTT detections from
			// being queued at the end.
			flag = cProgDetectRequest.usbEvent != USB_EVENT.REMOVED;
		}

		m_pic.closeDriver(del: false);
		m_firmware = 0;
		ProgrammerInfo info2;
		if (m_pic.initDriver())
		{
			info2 = m_pic.getInfo(bt: false);
			m_firmware = info2.firmware;
			m_buildDate = info2.buildDate;
			if (m_firmware >= 585)
			{
				m_pic.sendBreak();
			}
		}
		else
		{
			// When the driver does not start, the USB info is an empty ProgrammerInfo, but
			// firmware and build date are still read through CPic.
			info2 = new ProgrammerInfo(IFACE.USB);
			m_firmware = m_pic.read_firmware();
			m_buildDate = m_pic.read_build();
		}

		ProgrammerInfo info3 = m_pic.getInfo(bt: true);
		this.Detection?.Invoke(info2);
		if (info3 != null && info3.detected)
		{
			this.Detection?.Invoke(info3);
		}
		// A live MQTT link is reported as the Bluetooth one is, and keeps the Bluetooth detection
		// below from taking over.
		ProgrammerInfo info4 = getInfo(IFACE.MQTT);
		if (info4.detected)
		{
			this.Detection?.Invoke(info4);
		}

		if (m_firmware != 0 && info2 != null)
		{
			m_usbDetected = true;
			uint[] array = m_pic.read_timings();
			if (array != null && array.Length >= 5)
			{
				uint num = array[0];
				// Entries 0, 1, 2 and 4 are raised to at least 15 and entry 3 to at least 150, and
				// the array is written back only when something changed. For example, [10, 20, 30,
				// 100, 15] is sent as [15, 20, 30, 150, 15].
				if (num < 15 || array[1] < 15 || array[2] < 15 || array[4] < 15 || array[3] < 150)
				{
					if (num < 15)
					{
						array[0] = 15u;
					}

					if (array[1] < 15)
					{
						array[1] = 15u;
					}

					if (array[2] < 15)
					{
						array[2] = 15u;
					}

					if (array[3] < 150)
					{
						array[3] = 150u;
					}

					if (array[4] < 15)
					{
						array[4] = 15u;
					}

					m_pic.send_timings(array);
				}
			}
		}

		if (flag && !m_btDetected && !info4.detected && BLEDriver.bleSupported())
		{
			m_ipc.post(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION_BT));
		}

		// MQTT detection is queued the same way: it reports MQTT (which offers it in the Interface
		// menu) and reconnects to the stored device id.
		if (flag && !m_mqttDetected)
		{
			m_ipc.post(new CMQTTRequest(CRequest.MQTT_CMD.MQTT_DETECTION));
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// The stored BleAdr is tried first; a successful open makes Bluetooth active and replaces the
	/// firmware and build date with the Bluetooth ones. Otherwise BLE starts a scan and the current
	/// Bluetooth info is reported.
	/// </summary>
	private void PROGRAMMER_DETECTION_BT(CRequest req)
	{
		if (!BLEDriver.bleSupported())
		{
			return;
		}

		ulong bleAdr = BleAdr;
		if (bleAdr > 0 && m_pic.openBluetooth(bleAdr))
		{
			m_activeIface = IFACE.BLUETOOTH;
			m_btDetected = true;
			ProgrammerInfo info = m_pic.getInfo(bt: true);
			m_firmware = info.firmware;
			m_buildDate = info.buildDate;
			this.Detection?.Invoke(info);
		}
		else if (BLEDriver.init(startScan: true))
		{
			ProgrammerInfo info2 = m_pic.getInfo(bt: true);
			this.Detection?.Invoke(info2);
		}
	}

	/// <summary>
	/// MQTT_DETECTION first reports MQTT as undetected and then queues an MQTT_CONNECT.
	/// MQTT_DISCONNECT clears the UID and the active interface, and when conUSB is set it reports
	/// the USB status again.
	/// </summary>
	private unsafe void PROGRAMMER_MQTT_CMD(CRequest req)
	{
		if (!(req is CMQTTRequest cMQTTRequest))
		{
			return;
		}

		switch (cMQTTRequest.cmd)
		{
			case CRequest.MQTT_CMD.MQTT_CONNECT_BROKER:
			{
				MqttManager.connect(cMQTTRequest.strParam);
				break;
			}
			case CRequest.MQTT_CMD.MQTT_DETECTION:
			{
				ProgrammerInfo programmerInfo = new ProgrammerInfo(IFACE.MQTT);
				m_mqttDetected = false;
				programmerInfo.detected = false;
				this.Detection?.Invoke(programmerInfo);
				if (MqttUID != null && MqttUID.Length != 0)
				{
					CMQTTRequest cMQTTRequest2 = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT);
					cMQTTRequest2.strParam = MqttUID;
					m_ipc.post(cMQTTRequest2);
				}

				break;
			}
			case CRequest.MQTT_CMD.MQTT_CONNECT:
			{
				// The UID is stored before setup, so a refused id is still kept and a later
				// detection tries it again.
				MqttUID = cMQTTRequest.strParam;
				if (MqttManager.setup(cMQTTRequest.strParam))
				{
					m_activeIface = IFACE.MQTT;
					m_mqttDetected = true;
					ProgrammerInfo info = getInfo(IFACE.MQTT);
					this.Detection?.Invoke(info);
				}
				else
				{
					// a refused id is reported too
					m_mqttDetected = false;
					this.Detection?.Invoke(getInfo(IFACE.MQTT));
				}

				break;
			}
			case CRequest.MQTT_CMD.MQTT_DISCONNECT:
			{
				Module1.MqttDisconnect(Module1.GetMqttClient());
				m_activeIface = IFACE.OFF;
				MqttUID = null;
				if (cMQTTRequest.conUSB)
				{
					updateUSBStatus();
				}

				break;
			}
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// BT_CONNECT stops the scan first; if the open fails, nothing changes and no event is raised.
	/// BT_DISCONNECT raises Detection only when closeBluetooth returns true, but it always clears
	/// BleAdr and the active interface.
	/// </summary>
	private unsafe void PROGRAMMER_BT_CMD(CRequest req)
	{
		if (!(req is CBTRequest cBTRequest))
		{
			return;
		}

		switch (cBTRequest.cmd)
		{
			case CRequest.BT_CMD.BT_SCAN_START:
				// Scanning is stopped and the device list cleared before the scan restarts, so the
				// new scan starts from an empty list.
				Module1.BleStopScan(Module1.GetBleScanner());
				Module1.BleClearDevices(Module1.GetBleScanner());
				Module1.BleStartScan(Module1.GetBleScanner());
				break;
			case CRequest.BT_CMD.BT_SCAN_STOP:
				Module1.BleStopScan(Module1.GetBleScanner());
				break;
			case CRequest.BT_CMD.BT_CONNECT:
			{
				Module1.BleStopScan(Module1.GetBleScanner());
				if (!m_pic.openBluetooth(cBTRequest.adr))
				{
					break;
				}

				m_activeIface = IFACE.BLUETOOTH;
				ProgrammerInfo info = m_pic.getInfo(bt: true);
				m_firmware = info.firmware;
				m_buildDate = info.buildDate;
				this.Detection?.Invoke(info);
				m_btDetected = true;
				break;
			}
			case CRequest.BT_CMD.BT_DISCONNECT:
				if (m_pic.closeBluetooth())
				{
					ProgrammerInfo info2 = m_pic.getInfo(bt: true);
					this.Detection?.Invoke(info2);
				}

				BleAdr = 0uL;
				m_activeIface = IFACE.OFF;
				if (cBTRequest.conUSB)
				{
					updateUSBStatus();
				}

				break;
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// When the request carries a Status, voltage, 22kHz and loop are written first; button
	/// function and standby are written only for firmware above 512. After a 500 ms wait the status
	/// is read back. Status is always replaced by the read, so a request with null Status is a pure
	/// read.
	/// </summary>
	private void PROGRAMMER_STATUS(CRequest req)
	{
		CPic.Status status = req.Status;
		if (status != null)
		{
			m_pic.send_cmd(status.sta_voltage, true);
			m_pic.send_cmd(req.Status.sta_22kHz ? CPic.CFG.CFG_SET_22kHz_ON : CPic.CFG.CFG_SET_22kHz_OFF, true);
			m_pic.send_cmd(req.Status.sta_loop ? CPic.CFG.CFG_SET_LNB_LOOP_ON : CPic.CFG.CFG_SET_LNB_LOOP_OFF, true);
			if (m_firmware > 512)
			{
				m_pic.setButtonFunction(req.Status.btnFunction);
				m_pic.setAutomaticStandby(req.Status.autoStandbyMin);
			}

			Module1.Sleep(500u);
		}

		req.Status = m_pic.read_status();
		GC.KeepAlive(this);
	}

	/// <summary>
	/// A null Timings array means read; otherwise the given array is written.
	/// </summary>
	private void PROGRAMMER_TIMINGS(CRequest req)
	{
		uint[] timings = req.Timings;
		if (timings == null)
		{
			req.Timings = m_pic.read_timings();
		}
		else
		{
			m_pic.send_timings(timings);
		}
	}

	/// <summary>
	/// Over MQTT nothing is done. Otherwise the device must be powered and pass checkLNBPower. The
	/// argument is 10 when any bit in 0xFF0000 of ProgFirmware is set and 8 otherwise, so 0x010203
	/// gives 10 and 0x00FFFF gives 8. On failure ResultCode is -3, which the loop passes down the
	/// chain.
	/// </summary>
	private void PROGRAMMER_ENTER_PROG(CRequest req)
	{
		uint num = 8u;
		if (m_activeIface != IFACE.MQTT)
		{
			if (m_pic.DevicePowered && m_pic.checkLNBPower(true))
			{
				if ((req.ProgFirmware & 0xFF0000) != 0)
				{
					num = 10u;
				}

				m_pic.enterProgMode(num);
				GC.KeepAlive(this);
				return;
			}

			Module1.ShowError("The programmer does not seem to be properly powered\nPlease check the power supply");
			req.ResultCode = -3;
			GC.KeepAlive(this);
		}
	}

	private void PROGRAMMER_LEAVE_PROG(CRequest req)
	{
		m_pic.leaveProgMode();
	}

	/// <summary>
	/// Collects the frame chain into at most 128 slots but counts every frame. It sums the send
	/// lengths of the first 128. When there are more than 128 frames or more than 7168 bytes, num
	/// becomes 0 and an empty array is passed to eeprom.write; for example, 130 frames. A pending
	/// exit stops the collection early, and the frames gathered so far are written.
	/// </summary>
	private void PROGRAMMER_SEND_FRAME(CRequest req)
	{
		CPic.CEeprom eeprom = m_pic.Eeprom;
		eeprom.Progress = m_progress.Atom;
		// The button function is set to ON_THE_GO before the EEPROM write, as in the DSQ update.
		m_pic.setButtonFunction(CPic.BtnFunction.ON_THE_GO);
		CPic.Frame[] array = new CPic.Frame[128];
		CFilter cFilter = req.Filter;
		int num = 0;
		int num2 = 0;
		if (cFilter != null)
		{
			while (!m_ipc.isExit())
			{
				if (num < 128)
				{
					array[num] = cFilter;
					num2 += array[num].send.Length;
				}

				num++;
				cFilter = cFilter.Next;
				if (cFilter == null)
				{
					break;
				}
			}

			if (num > 128 || num2 > 7168)
			{
				num = 0;
			}
		}

		Array.Resize(ref array, num);
		eeprom.write(array);
	}

	private void PROGRAMMER_LOAD(CRequest req)
	{
		CPic.CEeprom eeprom = m_pic.Eeprom;
		eeprom.Progress = m_progress.Atom;
		// Reads the probe filter from the EEPROM, parses it as a config and loads it into
		// CVersion; the result becomes the request's Probe.
		req.Probe = m_version.load(CRequestParser.Config(CProbeFilter.load(eeprom)));
	}

	/// <summary>
	/// Needs a CFwUpdateRequest and a successful enterBootloader. The bootloader is opened at most
	/// four times, with 200 ms after each failure. After the hex file is loaded, the programmer is
	/// detected again.
	/// </summary>
	private void PROGRAMMER_UPDATE(CRequest req)
	{
		if (!(req is CFwUpdateRequest cFwUpdateRequest) || !m_pic.enterBootloader())
		{
			GC.KeepAlive(this);
			return;
		}

		ParseLib parseLib = new ParseLib(m_progress.Atom);
		int num = 4;
		while (!parseLib.openBootloader())
		{
			Module1.Sleep(200u);
			num--;
			if (num == 0)
			{
				GC.KeepAlive(this);
				return;
			}
		}

		parseLib.loadHexfile(cFwUpdateRequest.m_data);
		parseLib.closeBootloader();
		PROGRAMMER_DETECTION(null);
	}

	private void PROGRAMMER_DSQ_UPDATE(CRequest req)
	{
		m_pic.Eeprom.Progress = m_progress.Atom;
		m_pic.setButtonFunction(CPic.BtnFunction.ON_THE_GO);
		// The sector count is cast to ushort, which keeps only its low 16 bits.
		m_pic.Eeprom.writePartition(req.sectorData, (ushort)req.numOfSectors);
	}

	/// <summary>
	/// The useXFrame() result is read before the reset, which decides how to reconnect. When true,
	/// the BLE scanner's address is saved and a Bluetooth disconnect runs inline. After 3 s a
	/// connect to the same address is queued. Otherwise, after 2 s the programmer is detected again
	/// over USB.
	/// </summary>
	private unsafe void PROGRAMMER_REBOOT(CRequest req)
	{
		bool num = m_pic.useXFrame();
		m_pic.reset_programmer();
		if (num)
		{
			ulong val = Module1.BleGetAddress(Module1.GetBleScanner());
			PROGRAMMER_BT_CMD(new CBTRequest(CRequest.BT_CMD.BT_DISCONNECT));
			Module1.Sleep(3000u);
			m_ipc.post(new CBTRequest(val));
		}
		else
		{
			Module1.Sleep(2000u);
			PROGRAMMER_DETECTION(null);
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// The reset frame's answer is parsed before waiting for the frame. A non-zero result falls
	/// back to m_pic.reset_device().
	/// </summary>
	private void DEVICE_RESET(CRequest req)
	{
		CFrameReset cFrameReset = new CFrameReset();
		int num = cFrameReset.onAnswer(m_pic.send_frame((CPic.Frame)cFrameReset, m_progress.Atom));
		m_pic.wait_frame((CPic.Frame)cFrameReset, m_progress.Atom);
		if (num != 0)
		{
			m_pic.reset_device();
		}
	}

	/// <summary>
	/// Over MQTT the whole chain goes out in one call, and its result is stored only when the
	/// request does not continue on error. Otherwise the frames are sent one by one. The progress
	/// step is num before the increment, so frames with sleeps 0 and 2 get steps 0 and 1 and finish
	/// at 4, the same as count_frames.
	/// </summary>
	private void DEVICE_SEND_FRAME(CRequest req)
	{
		CFilter cFilter = req.Filter;
		int num = 0;
		int num2 = 0;
		if (m_activeIface == IFACE.MQTT)
		{
			int num3 = MqttManager.sendFrames(cFilter);
			if (!req.ContinueOnError())
			{
				req.ResultCode = num3;
			}
		}
		else
		{
			if (cFilter == null)
			{
				return;
			}

			while (!m_ipc.isExit())
			{
				int num4 = num;
				num = num4 + 1;
				string text = cFilter.ToString();
				CProgress.CAtom atom = m_progress.Atom;
				if (atom != null)
				{
					atom.Text = text;
					atom.Step = (uint)num4;
				}

				this.Progress?.Invoke(m_progress);
				int num5 = cFilter.onAnswer(m_pic.send_frame((CPic.Frame)cFilter, m_progress.Atom));
				m_pic.wait_frame((CPic.Frame)cFilter, m_progress.Atom);
				if (num5 != 0)
				{
					// The second -3 answer restarts the chain from its first frame with flag 8192
					// added to every frame. The counter is not reset, so later -3 answers just
					// move on to the next frame without setting ResultCode.
					if (num5 == -3)
					{
						num2++;
						if (num2 == 2)
						{
							num = 0;
							cFilter = req.Filter;
							cFilter.addFlagForAll(8192u);
							continue;
						}
					}
					else if (!req.ContinueOnError())
					{
						req.ResultCode = num5;
						return;
					}
				}

				num = (int)cFilter.Sleep + num;
				cFilter = cFilter.Next;
				if (cFilter == null)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// full is passed to CVersion.probe; the MQTT route ignores it.
	/// </summary>
	private void DEVICE_PROBE(CRequest req, [MarshalAs(UnmanagedType.U1)] bool full)
	{
		if (m_activeIface == IFACE.MQTT)
		{
			req.Probe = MqttManager.getProbe();
		}
		else
		{
			req.Probe = m_version.probe(m_pic, m_progress.Atom, full);
		}
	}

	private void DEVICE_LOAD(CRequest req)
	{
		if (m_activeIface == IFACE.MQTT)
		{
			req.Probe = MqttManager.getDatabase();
		}
		else
		{
			req.Probe = m_version.load(m_pic, m_progress.Atom);
		}
	}

	private void DEVICE_DUMP(CRequest req)
	{
		byte[] array = m_version.dump(m_pic, m_progress.Atom);
		if (array != null)
		{
			// The file is created or overwritten only when the dump returned data.
			BinaryWriter binaryWriter = new BinaryWriter(File.Open(req.Filename, FileMode.Create));
			binaryWriter.Write(array);
			binaryWriter.Close();
		}
	}

	/// <summary>
	/// Reads numOfSectors sectors from the read frame's offset on (LZ reads) into the file. A
	/// failed read ends it with ResultCode -1; the sectors read until then are in the file.
	/// </summary>
	private void DEVICE_READ_SECTOR(CRequest req)
	{
		CNvramEnter cNvramEnter = req.Filter as CNvramEnter;
		// Without an NvramEnter filter or a filename nothing is read and ResultCode stays as it
		// was.
		if (cNvramEnter == null || req.Filename == null)
		{
			return;
		}

		CDeviceReader.Params cDeviceReader_Params = new CDeviceReader.Params();
		using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(req.Filename, FileMode.Create)))
		{
			for (uint num = 0u; num < req.numOfSectors; num++)
			{
				cDeviceReader_Params.Progress = Module1.SubProgress(m_progress.Atom, (int)num, (int)req.numOfSectors);
				// Each sector is read at offset + num * 4096 with its own slice of the progress;
				// for example, offset 65536 and sector 2 give 73728.
				byte[] array = CDeviceReader.ReadDeviceMemoryLZ(m_pic, cNvramEnter.Offset + (int)(num * 4096), 4096, cDeviceReader_Params);
				if (array == null)
				{
					req.ResultCode = -1;
					break;
				}

				binaryWriter.Write(array);
			}
		}
	}

	/// <summary>
	/// With sector data, the LZ data is put into the filter frames. The frames are then sent
	/// numOfSectors times, and the NvramEnter offset moves by 4096 after each send. Without sector
	/// data, a filename longer than 4 characters is read into sectorData. The data is compressed
	/// only if it is at most 4096 bytes, and the frames are sent once.
	/// </summary>
	private void DEVICE_WRITE_SECTOR(CRequest req)
	{
		CFilter cFilter = req.Filter;
		CNvramEnter cNvramEnter = cFilter as CNvramEnter;
		if (cNvramEnter != null)
		{
			_ = cNvramEnter.Offset;
			cNvramEnter.getMode();
		}

		byte[] sectorData = req.sectorData;
		if (sectorData != null)
		{
			CDeviceWriter.WriteDeviceMemoryLZ(req.Filter, sectorData);
			for (uint num = 0u; num < req.numOfSectors; num++)
			{
				DEVICE_SEND_FRAME(req);
				cNvramEnter.Offset += 4096;
			}
		}
		else if (req.Filename != null && req.Filename.Length > 4)
		{
			using (CBinaryFile cBinaryFile = new CBinaryFile(req.Filename))
			{
				byte[] array2 = (req.sectorData = cBinaryFile.read());
				if (array2 != null && array2.Length <= 4096)
				{
					byte[] array3 = Module1.CompressLZ(array2);
					if (array3 != null)
					{
						CDeviceWriter.WriteDeviceMemoryLZ(req.Filter, array3);
					}
				}

				// The progress is rebuilt from this request because the filter frames have
				// changed; the rebuilt one replaces m_progress for the rest of the chain.
				m_progress = init_progress(req);
				DEVICE_SEND_FRAME(req);
			}
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// For DMDU devices, two fixed 4096-byte regions are read and the second is appended to the
	/// first. If the first read fails nothing is passed on; if the second fails only the first
	/// region goes to setDmduProgData. Otherwise each burn-in block of the OS layout is read, and
	/// an UNSET OS reads nothing.
	/// </summary>
	private void SELFTEST_BURNIN(CRequest req)
	{
		CDeviceReader.Params cDeviceReader_Params = new CDeviceReader.Params();
		cDeviceReader_Params.BurnIn = req.BurnIn;
		CVersion.Probe probe = m_version.probe(m_pic, m_progress.Atom, full: false);
		if (probe.DMDU)
		{
			cDeviceReader_Params.Progress = Module1.SubProgress(m_progress.Atom, 0, 2);
			byte[] array = CDeviceReader.ReadDeviceMemoryLZ(m_pic, 2076672, 4096, cDeviceReader_Params);
			if (array != null)
			{
				cDeviceReader_Params.Progress = Module1.SubProgress(m_progress.Atom, 1, 2);
				byte[] array2 = CDeviceReader.ReadDeviceMemoryLZ(m_pic, 2080768, 4096, cDeviceReader_Params);
				if (array2 != null)
				{
					int num = array.Length;
					int num2 = array2.Length;
					Array.Resize(ref array, num2 + num);
					Array.Copy(array2, 0, array, num, num2);
				}

				cDeviceReader_Params.BurnIn.setDmduProgData(array);
			}

			GC.KeepAlive(this);
			return;
		}

		OS os = probe.Os;
		if (os == OS.UNSET)
		{
			GC.KeepAlive(this);
			return;
		}

		Block[] array3 = CMemory.Layout(os)[Block.TYPE.BURNIN];
		for (int i = 0; i < array3.Length; i++)
		{
			int num3 = 1 - (int)array3[i].Begin;
			// Block length is End - Begin + 1, capped at 4096: Begin 1000 and End 1999 give 1000,
			// and Begin 0 and End 8191 give 8192, capped to 4096.
			int num4 = (int)array3[i].End + num3;
			num4 = ((num4 <= 4096) ? num4 : 4096);
			cDeviceReader_Params.Progress = Module1.SubProgress(m_progress.Atom, i, array3.Length);
			int offset = (int)array3[i].Begin;
			CDeviceReader.BurnIn(m_pic, offset, num4, cDeviceReader_Params);
		}

		GC.KeepAlive(this);
	}

	private void SELFTEST_LTL(CRequest req)
	{
		CVersion.Probe probe = m_version.probe(m_pic, m_progress.Atom, full: false);
		OS os = probe.Os;
		// Requires a non-zero Os and at least one device. The LongTermLog callback is called with
		// null before any block is read, and the reads run between enterProgMode(4) and
		// leaveProgMode.
		if (os != 0 && probe.Devices.Length != 0)
		{
			Block[] array = CMemory.Layout(os)[Block.TYPE.LTL];
			CDeviceReader.Params cDeviceReader_Params = new CDeviceReader.Params();
			cDeviceReader_Params.LongTermLog = req.LongTermLog;
			cDeviceReader_Params.LTL = new CLongTermLog[array.Length];
			cDeviceReader_Params.LongTermLog(null);
			m_pic.enterProgMode(4u);
			cDeviceReader_Params.Index = 0;
			while (cDeviceReader_Params.Index < array.Length)
			{
				CLongTermLog cLongTermLog = new CLongTermLog();
				cDeviceReader_Params.LTL[cDeviceReader_Params.Index] = cLongTermLog;
				int num = 1 - (int)array[cDeviceReader_Params.Index].Begin;
				int num2 = (int)array[cDeviceReader_Params.Index].End + num;
				num2 = ((num2 <= 4096) ? num2 : 4096);
				cDeviceReader_Params.Progress = Module1.SubProgress(m_progress.Atom, cDeviceReader_Params.Index, array.Length);
				// The first device decides between the LZ reader and the plain reader for all
				// blocks.
				if (probe.Devices[0].supportLZ())
				{
					int offset = (int)array[cDeviceReader_Params.Index].Begin;
					CDeviceReader.LongTermLogLZ(m_pic, offset, num2, cDeviceReader_Params);
				}
				else
				{
					int offset = (int)array[cDeviceReader_Params.Index].Begin;
					CDeviceReader.LongTermLog(m_pic, offset, num2, cDeviceReader_Params);
				}

				cDeviceReader_Params.Index++;
			}

			m_pic.leaveProgMode();
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Uses the probe already on the request and does not probe itself. A fresh read clears the
	/// spectrum for the OS and picks a reader by OS and firmware. For example, ENTROPIC firmware 20
	/// uses the plain reader, 22 uses LZ with mask 3, and 23 uses LZ with mask 7.
	/// </summary>
	private void SELFTEST_SPECTRUM(CRequest req)
	{
		CVersion.Probe probe = req.Probe;
		if (probe == null || probe.Os == OS.UNSET)
		{
			return;
		}

		CDeviceReader.Params cDeviceReader_Params = new CDeviceReader.Params();
		cDeviceReader_Params.Spectrum = req.Spectrum;
		cDeviceReader_Params.Progress = m_progress.Atom;
		if (req.Spectrum.isReadAgain())
		{
			CDeviceReader.ReadSpectrumAgain(m_pic, cDeviceReader_Params);
		}
		else
		{
			req.Spectrum.clear(probe.Os);
			OS os = probe.Os;
			bool num = (os == OS.BROADCOM && probe.Firmware >= 1703936) || (os == OS.MXLLORNEREX && probe.Firmware >= 9) || (os == OS.ENTROPIC && probe.Firmware >= 21);
			if (num)
			{
				if ((os == OS.MXLLORNEREX && probe.Firmware >= 10) || (os == OS.ENTROPIC && probe.Firmware >= 23))
				{
					cDeviceReader_Params.compressMask = 7;
				}
				else
				{
					cDeviceReader_Params.compressMask = 3;
				}

				CDeviceReader.ReadSpectrumLZ(m_pic, cDeviceReader_Params);
			}
			else
			{
				CDeviceReader.ReadSpectrum(m_pic, cDeviceReader_Params);
			}
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// Runs a fast probe when the request has no devices. It then picks one log address by OS and
	/// firmware; for example, MXLLORNEREX firmware 18 reads 520192. An unsupported combination
	/// returns with sectorData unchanged. Over MQTT the address goes to readSector; otherwise one
	/// 4096-byte LZ read is made with mask 7.
	/// </summary>
	private void SELFTEST_READ_LOG(CRequest req)
	{
		if (req.Probe == null || req.Probe.Devices == null || req.Probe.Devices.Length == 0)
		{
			DEVICE_PROBE(req, full: false);
		}

		CVersion.Probe probe = req.Probe;
		if (probe == null || probe.Os == OS.UNSET)
		{
			return;
		}

		CDeviceReader.Params cDeviceReader_Params = new CDeviceReader.Params();
		cDeviceReader_Params.Progress = m_progress.Atom;
		cDeviceReader_Params.compressMask = 7;
		int num;
		OS os = probe.Os;
		if (os == OS.BROADCOM && probe.Firmware >= 654311424)
		{
			num = (probe.Firmware >= 654573568) ? 237568 : 520192;
		}
		else if (os == OS.MXLLORNEREX && probe.Firmware >= 18)
		{
			num = 520192;
		}
		else if (os == OS.ENTROPIC && probe.Firmware >= 263)
		{
			num = 94208;
		}
		else
		{
			return;
		}

		if (m_activeIface == IFACE.MQTT)
		{
			req.sectorData = MqttManager.readSector((uint)num);
		}
		else
		{
			req.sectorData = CDeviceReader.ReadDeviceMemoryLZ(m_pic, num, 4096, cDeviceReader_Params);
		}

		GC.KeepAlive(this);
	}

	private void SELFTEST_CLEAR_LOG(CRequest req)
	{
		CFrameClearLog cFrameClearLog = new CFrameClearLog();
		// The answer becomes the ResultCode directly; unlike DEVICE_RESET, there is no wait_frame.
		req.ResultCode = cFrameClearLog.onAnswer(m_pic.send_frame((CPic.Frame)cFrameClearLog, m_progress.Atom));
	}

	private void SCRIPT(CRequest req)
	{
		// Constructing the CScript is the whole action; the object is not kept.
		new CScript(req.Filename, m_pic, m_version);
	}

	/// <summary>
	/// Reads the USB buffer until ContinueOnError() is false or exit is pending. The break is sent
	/// in all cases, even when the loop never runs.
	/// </summary>
	private void SNIFFER_TASK(CRequest req)
	{
		m_pic.startSniffer(terminal: false);
		if (req.ContinueOnError())
		{
			while (!m_ipc.isExit())
			{
				m_pic.readUSBBuffer();
				if (!req.ContinueOnError())
				{
					break;
				}
			}
		}

		m_pic.sendBreak();
	}

	/// <summary>
	/// Sends the route frame, enters terminal mode with its compression and starts the sniffer.
	/// Each pass sends one queued frame, or, when the queue is empty, forwards terminal data.
	/// Teardown sends a break, leaves terminal mode, pings, and forwards any non-empty reply to
	/// byeByeMsg.
	/// </summary>
	private void TERMINAL_TASK(CRequest req)
	{
		if (!(req is CTerminalRequest cTerminalRequest))
		{
			return;
		}

		CFilter cFilter = null;
		CFilter filter = cTerminalRequest.Filter;
		byte[] array = new byte[0];
		byte[] array2;
		CFrameRouteUARTCmd cFrameRouteUARTCmd = filter as CFrameRouteUARTCmd;
		m_pic.send_frame(filter);
		m_pic.enterTerminalMode(cFrameRouteUARTCmd.Compression);
		m_pic.startSniffer(terminal: true);
		if (req.ContinueOnError())
		{
			while (!m_ipc.isExit())
			{
				if (cTerminalRequest.queue.TryDequeue(out cFilter))
				{
					array2 = m_pic.send_frame((CPic.Frame)cFilter);
					cFilter.onAnswer(array2);
				}
				else
				{
					array = m_pic.readTerminalBuffer();
					if (array != null)
					{
						cTerminalRequest.OnDataReceived(array);
					}
				}

				if (!req.ContinueOnError())
				{
					break;
				}
			}
		}

		m_pic.sendBreak();
		m_pic.leaveTerminalMode();
		m_pic.ping();
		array2 = m_pic.send_frame((CPic.Frame)cTerminalRequest.byeByeMsg);
		if (array2 != null && array2.Length > 0)
		{
			cTerminalRequest.OnDataReceived(array2);
		}
	}
}

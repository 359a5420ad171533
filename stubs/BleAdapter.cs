// Stand-in for the Bluetooth LE adapter and its library (Module1.bleInstance, bleInit, bleTerm,
// bleSupported, bleConnect, bleDisconnect, bleGetConnectedName, bleReadData, bleWriteData,
// blePurge, ble(Un)RegisterDelegate, ble(Un)RegisterConLostDelegate, bleDllLoaded,
// GetBleScanner, BleStartScan, BleStopScan, BleClearDevices, BleGetName, BleGetAddress): a scan
// finds the simulated programmer of stubs/ (SimProgrammer, the same one the USB stand-in serves),
// a connection carries its xFrames both ways, and loseConnection() drops the link the way a
// programmer going out of range does: the registered connection-lost delegates are called from
// the adapter's own thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

public class SimBleAdapter
{
	public static readonly SimBleAdapter Instance = new SimBleAdapter();

	private readonly object m_lock = new object();
	private readonly Dictionary<int, FoundDevsDelegate> m_foundDelegates = new Dictionary<int, FoundDevsDelegate>();
	private readonly Dictionary<int, ConLostDelegate> m_conLostDelegates = new Dictionary<int, ConLostDelegate>();
	private readonly List<KeyValuePair<string, ulong>> m_found = new List<KeyValuePair<string, ulong>>();
	private int m_nextToken = 1;
	private ulong m_connected;

	/// <summary>
	/// Drops the link to the connected programmer; false when none was connected.
	/// </summary>
	public bool loseConnection()
	{
		ConLostDelegate[] handlers;
		lock (m_lock)
		{
			if (m_connected == 0)
				return false;
			m_connected = 0;
			handlers = new List<ConLostDelegate>(m_conLostDelegates.Values).ToArray();
		}
		new Thread(() => { foreach (ConLostDelegate d in handlers) d(); }).Start();
		return true;
	}

	internal void startScan()
	{
		FoundDevsDelegate[] handlers;
		uint count;
		lock (m_lock)
		{
			// The programmer advertises while nobody is connected to it.
			var prog = SimProgrammer.Instance;
			if (m_connected == 0 && !m_found.Exists(d => d.Value == prog.BleAddress))
				m_found.Add(new KeyValuePair<string, ulong>(prog.Name, prog.BleAddress));
			count = (uint)m_found.Count;
			handlers = new List<FoundDevsDelegate>(m_foundDelegates.Values).ToArray();
		}
		foreach (FoundDevsDelegate d in handlers)
			d(count);
	}

	internal void clearDevices()
	{
		lock (m_lock) m_found.Clear();
	}

	internal string name(uint i)
	{
		lock (m_lock) return (i < m_found.Count) ? m_found[(int)i].Key : null;
	}

	internal ulong address(uint i)
	{
		lock (m_lock) return (i < m_found.Count) ? m_found[(int)i].Value : 0;
	}

	internal ulong connectedAddress()
	{
		lock (m_lock) return m_connected;
	}

	internal bool connect(ulong adr)
	{
		lock (m_lock)
		{
			if (adr == 0 || adr != SimProgrammer.Instance.BleAddress)
				return false;
			m_connected = adr;
		}
		SimProgrammer.Instance.Purge(IFACE.BLUETOOTH);
		return true;
	}

	internal void disconnect()
	{
		lock (m_lock) m_connected = 0;
	}

	internal string connectedName()
	{
		lock (m_lock) return (m_connected != 0) ? SimProgrammer.Instance.Name : null;
	}

	internal bool write(byte[] data)
	{
		if (connectedAddress() == 0)
			return false;
		return SimProgrammer.Instance.Write(IFACE.BLUETOOTH, data);
	}

	/// <summary>
	/// Waits up to timeout ms for len bytes; returns what came, -1 without a connection.
	/// </summary>
	internal int read(byte[] buf, int len, int timeout)
	{
		if (connectedAddress() == 0)
			return -1;
		Stopwatch sw = Stopwatch.StartNew();
		int n = 0;
		while (true)
		{
			byte[] part = new byte[len - n];
			int got = SimProgrammer.Instance.Read(IFACE.BLUETOOTH, part, len - n);
			if (got > 0)
			{
				Array.Copy(part, 0, buf, n, got);
				n += got;
			}
			if (n == len || sw.ElapsedMilliseconds >= timeout)
				return n;
			Thread.Sleep(1);
		}
	}

	internal int register(FoundDevsDelegate d)
	{
		lock (m_lock) { m_foundDelegates[m_nextToken] = d; return m_nextToken++; }
	}

	internal int register(ConLostDelegate d)
	{
		lock (m_lock) { m_conLostDelegates[m_nextToken] = d; return m_nextToken++; }
	}

	internal void unregister(int token)
	{
		lock (m_lock)
		{
			m_foundDelegates.Remove(token);
			m_conLostDelegates.Remove(token);
		}
	}
}

public static partial class Module1
{
	public static bool bleDllLoaded;

	public static SimBleAdapter bleInstance()
	{
		return SimBleAdapter.Instance;
	}

	public static bool bleSupported(SimBleAdapter ble)
	{
		return true;
	}

	public static bool bleInit(SimBleAdapter ble, bool startScan)
	{
		bleDllLoaded = true;
		if (startScan)
			ble.startScan();
		return true;
	}

	public static void bleTerm(SimBleAdapter ble)
	{
		ble.disconnect();
		bleDllLoaded = false;
	}

	public static bool bleConnect(SimBleAdapter ble, ulong adr)
	{
		return ble.connect(adr);
	}

	public static void bleDisconnect(SimBleAdapter ble)
	{
		ble.disconnect();
	}

	public static string bleGetConnectedName(SimBleAdapter ble)
	{
		return ble.connectedName();
	}

	public static unsafe int bleReadData(SimBleAdapter ble, byte* data, uint len, int timeout)
	{
		byte[] buf = new byte[len];
		int n = ble.read(buf, (int)len, timeout);
		for (int i = 0; i < n; i++)
			data[i] = buf[i];
		return n;
	}

	public static unsafe bool bleWriteData(SimBleAdapter ble, byte* data, uint len)
	{
		byte[] buf = new byte[len];
		for (int i = 0; i < len; i++)
			buf[i] = data[i];
		return ble.write(buf);
	}

	public static void blePurge(SimBleAdapter ble)
	{
		SimProgrammer.Instance.Purge(IFACE.BLUETOOTH);
	}

	public static int bleRegisterDelegate(SimBleAdapter ble, FoundDevsDelegate d)
	{
		return ble.register(d);
	}

	public static int bleRegisterConLostDelegate(SimBleAdapter ble, ConLostDelegate d)
	{
		return ble.register(d);
	}

	public static void bleUnregisterDelegate(SimBleAdapter ble, int token)
	{
		ble.unregister(token);
	}

	public static void bleUnregisterConLostDelegate(SimBleAdapter ble, int token)
	{
		ble.unregister(token);
	}

	public static SimBleAdapter GetBleScanner()
	{
		return SimBleAdapter.Instance;
	}

	public static void BleStartScan(SimBleAdapter scanner)
	{
		scanner.startScan();
	}

	/// <summary>
	/// The stand-in's scan reports what it finds when it starts; nothing is left running.
	/// </summary>
	public static void BleStopScan(SimBleAdapter scanner)
	{
	}

	public static void BleClearDevices(SimBleAdapter scanner)
	{
		scanner.clearDevices();
	}

	public static string BleGetName(SimBleAdapter scanner, uint i)
	{
		return scanner.name(i);
	}

	/// <summary>
	/// Address of the programmer connected now, 0 when none.
	/// </summary>
	public static ulong BleGetAddress(SimBleAdapter scanner)
	{
		return scanner.connectedAddress();
	}

	/// <summary>
	/// Address of the i-th device found by the scan.
	/// </summary>
	public static ulong BleGetAddress(SimBleAdapter scanner, uint i)
	{
		return scanner.address(i);
	}
}

// Stand-in for the MQTT link to a remote programmer: MqttManager and Module1.GetMqttClient /
// MqttDisconnect / MqttShutdown. There is no network: the "remote" programmer is the simulated
// programmer of stubs/ (the same one the USB and Bluetooth stand-ins reach), driven through the
// program's own CPic/CVersion/CDeviceReader as the remote gateway would. The broker is only
// remembered (it comes from the settings); a device id other than the simulated programmer's is
// refused.
using System;

public static class MqttManager
{
	private static string s_broker;
	private static string s_uid;
	private static CPic s_pic;
	internal static readonly object Client = new object();

	/// <summary>
	/// Id of the remote programmer currently connected, null when none.
	/// </summary>
	public static string getActiveUID()
	{
		return s_uid;
	}

	public static bool connect(string broker)
	{
		s_uid = null;
		s_broker = (broker != null && broker.Length != 0) ? broker : null;
		return s_broker != null;
	}

	public static bool setup(string uid)
	{
		s_uid = null;
		if (s_broker == null || uid != SimProgrammer.Instance.Name)
			return false;

		if (s_pic == null)
			s_pic = new CPic();
		if (!s_pic.initDriver())
			return false;
		s_pic.read_firmware();
		s_uid = uid;
		return true;
	}

	/// <summary>
	/// The remote side sends the chain frame by frame; 0 when every answer checked, else the first
	/// failing result (-1 with no connection).
	/// </summary>
	public static int sendFrames(CFilter filter)
	{
		if (s_uid == null)
			return -1;
		for (; filter != null; filter = filter.Next)
		{
			int res = filter.onAnswer(s_pic.send_frame((CPic.Frame)filter, null));
			s_pic.wait_frame((CPic.Frame)filter, null);
			if (res != 0)
				return res;
		}
		return 0;
	}

	public static CVersion.Probe getProbe()
	{
		return (s_uid == null) ? null : CVersion.Instance().probe(s_pic, null, true);
	}

	public static CVersion.Probe getDatabase()
	{
		return (s_uid == null) ? null : CVersion.Instance().load(s_pic, null);
	}

	public static byte[] readSector(uint address)
	{
		if (s_uid == null)
			return null;
		return CDeviceReader.ReadDeviceMemoryLZ(s_pic, (int)address, 4096, new CDeviceReader.Params());
	}

	internal static void disconnect(bool shutdown)
	{
		s_uid = null;
		if (shutdown)
			s_broker = null;
	}
}

public static partial class Module1
{
	/// <summary>
	/// The client handle of the MQTT library; the stand-in has a single client.
	/// </summary>
	public static object GetMqttClient()
	{
		return MqttManager.Client;
	}

	public static void MqttDisconnect(object client)
	{
		MqttManager.disconnect(false);
	}

	public static void MqttShutdown(object client)
	{
		MqttManager.disconnect(true);
	}
}

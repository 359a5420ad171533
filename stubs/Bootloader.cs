// Stand-in for the programmer's bootloader (the native ParseLib library behind
// Module1.ParseLib_instance / ParseLib_openBootloader / ParseLib_closeBootloader /
// ParseLib_bootloaderVersion / ParseLib_loadHexfile). It opens only while the simulated programmer
// of stubs/ is in bootloader mode (CPic.enterBootloader), takes an Intel HEX image into its flash,
// and on close the programmer restarts with the firmware version stored in the image: the
// little-endian word at VERSION_ADDRESS.
using System;
using System.Globalization;

public class SimBootloader
{
	public const ushort VERSION = 0x0104;
	public const uint FLASH_SIZE = 0x20000;
	public const uint VERSION_ADDRESS = FLASH_SIZE - 2;

	internal static readonly SimBootloader Instance = new SimBootloader();

	private byte[] m_flash;
	private bool m_open;
	private bool m_written;

	internal bool open()
	{
		if (!SimProgrammer.Instance.InBootloader)
			return false;
		m_open = true;
		m_written = false;
		m_flash = new byte[FLASH_SIZE];
		for (int i = 0; i < m_flash.Length; i++)
			m_flash[i] = 0xFF;
		return true;
	}

	/// <summary>
	/// Data records (00) go to their address, extended segment (02) and linear (04) records set the
	/// upper address, the end record (01) finishes. A line that is not a record, a wrong checksum or
	/// an address outside the flash refuses the image.
	/// </summary>
	internal bool load(byte[] image, ParseLib.ProgressDelegate progress)
	{
		if (!m_open)
			return false;
		string[] lines = System.Text.Encoding.ASCII.GetString(image).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		uint upper = 0;
		for (int n = 0; n < lines.Length; n++)
		{
			string line = lines[n].Trim();
			if (line.Length < 11 || line[0] != ':' || (line.Length & 1) == 0)
				return false;
			byte[] rec = new byte[(line.Length - 1) / 2];
			byte sum = 0;
			for (int i = 0; i < rec.Length; i++)
			{
				if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rec[i]))
					return false;
				sum += rec[i];
			}
			// length, address (2), type, data, checksum: all bytes add up to 0
			if (sum != 0 || rec.Length != rec[0] + 5)
				return false;
			uint address = upper + (uint)((rec[1] << 8) | rec[2]);
			switch (rec[3])
			{
				case 0x00:
					if (address + rec[0] > FLASH_SIZE)
						return false;
					Array.Copy(rec, 4, m_flash, address, rec[0]);
					m_written = true;
					break;
				case 0x01:
					progress(1000);
					return true;
				case 0x02:
					upper = (uint)((rec[4] << 8) | rec[5]) << 4;
					break;
				case 0x04:
					upper = (uint)((rec[4] << 8) | rec[5]) << 16;
					break;
			}
			progress((n + 1) * 1000 / lines.Length);
		}
		// no end record
		return false;
	}

	internal void close()
	{
		if (!m_open)
			return;
		m_open = false;
		// A bootloader left without an image keeps the old firmware.
		if (m_written)
			SimProgrammer.Instance.Firmware = (ushort)(m_flash[VERSION_ADDRESS] | (m_flash[VERSION_ADDRESS + 1] << 8));
		SimProgrammer.Instance.InBootloader = false;
	}
}

public static partial class Module1
{
	public static object ParseLib_instance()
	{
		return SimBootloader.Instance;
	}

	public static bool ParseLib_openBootloader(object instance)
	{
		return ((SimBootloader)instance).open();
	}

	public static void ParseLib_closeBootloader(object instance)
	{
		((SimBootloader)instance).close();
	}

	public static ushort ParseLib_bootloaderVersion(object instance)
	{
		return SimBootloader.VERSION;
	}

	internal static unsafe bool ParseLib_loadHexfile(object instance, byte* data, int len, ParseLib.ProgressDelegate progress)
	{
		byte[] image = new byte[len];
		for (int i = 0; i < len; i++)
			image[i] = data[i];
		return ((SimBootloader)instance).load(image, progress);
	}
}

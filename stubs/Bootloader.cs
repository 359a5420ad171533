// Stand-in for the programmer's bootloader (the native ParseLib library behind
// Module1.ParseLib_instance / ParseLib_openBootloader / ParseLib_closeBootloader /
// ParseLib_bootloaderVersion / ParseLib_writeFlash). It opens only while the simulated programmer
// of stubs/ is in bootloader mode (CPic.enterBootloader), takes the flash image record by record,
// and on close the programmer restarts with the firmware version stored in the image: the
// little-endian word at VERSION_ADDRESS.
using System;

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

	internal bool write(uint address, byte[] data)
	{
		if (!m_open || address + data.Length > FLASH_SIZE)
			return false;
		Array.Copy(data, 0, m_flash, address, data.Length);
		m_written = true;
		return true;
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

	public static unsafe bool ParseLib_writeFlash(object instance, uint address, byte* data, int len)
	{
		byte[] bytes = new byte[len];
		for (int i = 0; i < len; i++)
			bytes[i] = data[i];
		return ((SimBootloader)instance).write(address, bytes);
	}
}

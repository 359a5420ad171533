public enum STANDARD : byte
{
	EN50607 = 1,
	EN50494 = 2,
	/// <summary>
	/// Combined value 3 equals EN50607 | EN50494 numerically.
	/// </summary>
	EN50XXX = 3, // 1 or 2 ...
};

/// <summary>
/// Values are single bits, so they can be combined as flags.
/// </summary>
public enum OS : byte
{
	UNKNOWN = 0,
	MAXLINEAR = 1,
	MXLLORNEREX = 2,
	ENTROPIC = 4,
	BROADCOM = 8,
	// Other names the code uses for the same chip families. The frame support tables list them
	// in the order MaxLinear, Entropic, MxL-Lornerex, Broadcom (WINDOWS, MAC, LINUX,
	// WINDOWS_ALDANOR_MINI); the memory layouts and sector CRCs name them IOS, UCODE, POWERLINUX.
	UNSET = UNKNOWN,
	WINDOWS = MAXLINEAR,
	CHIP_ONE = MAXLINEAR,
	PRODUCTION = MAXLINEAR,
	MAC = ENTROPIC,
	CHIP_MCDI = ENTROPIC,
	SERVICE = ENTROPIC,
	MAIN = ENTROPIC,
	IOS = ENTROPIC,
	LINUX = MXLLORNEREX,
	CHIP_TRITON = MXLLORNEREX,
	FACTORY_DIAG = MXLLORNEREX,
	EXT = MXLLORNEREX,
	UCODE = MXLLORNEREX,
	WINDOWS_ALDANOR_MINI = BROADCOM,
	CHIP_TWO = BROADCOM,
	NVRAM_WRITE = BROADCOM,
	BOOT = BROADCOM,
	POWERLINUX = BROADCOM,
}

public enum BAND : byte
{
	LOW = 0,
	HIGH = 1
}

public enum POLARIZATION : byte
{
	/// <summary>
	/// Polarization and position values occupy separate bits and can be OR-ed: HORIZONTAL | C gives
	/// 0x0A.
	/// </summary>
	VERTICAL = 0x00,	// Linear
	HORIZONTAL = 0x02	// Linear
}

public enum POSITION : byte
{
	A = 0x00,
	B = 0x04,
	C = 0x08,	// EN50607
	D = 0x0C	// EN50607
}

public enum SWITCH : int
{
	OFF = 0,
	ON = 1
}

public enum COMPRESSION
{
	COMPRESSION_NONE,
	COMPRESSION_RLE,
	// the compressed write the device offers is RLE
	GZIP = COMPRESSION_RLE
}

public enum USB_EVENT
{
	CONNECTED,
	REMOVED
}

public enum ChannelCmd
{
	SELECTION_CHANGE,
	AddRemove
}

/// <summary>
/// First byte of a DiSEqC NVRAM frame: UC addresses the unicable device, ALL any device.
/// </summary>
public static class ADDRESS
{
	public const byte UC = 0x7F;
	public const byte ALL = 0x00;
}

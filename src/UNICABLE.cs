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

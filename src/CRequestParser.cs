using System.Collections.Generic;

/// <summary>
/// Reads what a loaded frame chain (a .dsq or .lnb file, the programmer's EEPROM) would do to a
/// device.
/// </summary>
public class CRequestParser
{
	/// <summary>
	/// The configuration image a chain writes: the data of the write frames that follow an
	/// "Enter Personalisation Area (Write)" frame (mode 0, plain; mode 4, RLE) up to its confirm.
	/// Null when the chain writes no image of the database size.
	/// </summary>
	public static byte[] Config(CRequest req)
	{
		for (CRequest it = req; it != null; it = it.Next)
		{
			for (CFilter f = it.Filter; f != null; f = f.Next)
			{
				CNvramEnter enter = f as CNvramEnter;
				if (enter == null || (enter.getMode() != 0 && enter.getMode() != 4))
				{
					continue;
				}
				List<byte> data = new List<byte>();
				CFilter w = f.Next;
				while (w != null && !(w is CNvramConfirm))
				{
					w.getWriteData(data);
					w = w.Next;
				}
				byte[] db = data.ToArray();
				if (enter.getMode() == 4)
				{
					db = CRle.decode(db);
				}
				return (db != null && db.Length == CDBLornerex.Size) ? db : null;
			}
		}
		return null;
	}

	/// <summary>
	/// The dLNB frames of a loaded .lnb chain as one frame request, or null when it has none.
	/// </summary>
	public static CRequest Dlnb(CRequest req)
	{
		for (CRequest it = req; it != null; it = it.Next)
		{
			if (it.Filter != null && (it.Filter.Flag & (uint)CFilter.FLAG.DLNB) != 0)
			{
				return new CRequest(it.Filter);
			}
		}
		return null;
	}
}

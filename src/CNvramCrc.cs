/*
 * A frame that asks for the CRC of one flash sector, or of the whole flash when the sector is
 * 0xFF. The Sector setter clamps the value, stores it in send[2] and picks a timeout. check_answer
 * runs the base check and then decodes either a 32-bit or a 16-bit CRC into m_crc, which CRC and
 * Hex expose.
 */
using System;
using System.ComponentModel;
using NXPCollection;

class CNvramCrc : CCrcFrame
{
	public new static Int32 SECTOR_MIN = 0x00;
	public new static Int32 SECTOR_MAX = 0xFE;
	public new static Int32 WHOLE_FLASH = 0xFF;

	protected UInt32 m_crc;

	public CNvramCrc() : base("Get Flash CRC", 0xA8, 5)
	{
		m_flag = 0x10000; // constructor
		Sector = 0x00; 
	} // ctor

	public new static CNvramCrc fromArray(Byte[] data)
	{
		CNvramCrc frame = new CNvramCrc();
		return (frame.probe(data, 2, 3)) ? frame : null;
	} // fromArray


	[Category("Properties")]
	public new Int32 Sector
	{
		get { return this.m_frame.send[3-1]; }
		set 
		{ 
			// 255 passes through unchanged to select the whole flash. Any other value is clamped
			// to 0..254, so -3 becomes 0 and 300 becomes 254.
			if (value != 255) { value = (value < 0) ? 0 : value;
								value = (value > 254) ? 254 : value;
			}
			// Sectors above 127, including 255, get the longer timeout.
			if (value > 127) this.m_frame.timeout100ms = 20; //2s timeout
			else this.m_frame.timeout100ms = 10; //1sec timeout

			this.m_frame.send[3 - 1] = (Byte)value;
			setDataBuffer(null);
		} // set
	} // Sector


	[Browsable(false)]
	public new UInt32 CRC
	{
		get { return m_crc; }
	} // CRC

	[Category("Response")]
	[DisplayName("CRC")]
	[Description("Value in hex")]
	public new String Hex
	{
		get { return m_crc.ToString("X"); }
	} // Hex

	protected override Int32 check_answer(Byte[] answer)
	{
		// While flag bit 0x4000 is set, the reply is not checked and m_crc keeps its previous
		// value.
		if ((m_flag & 0x4000) != 0) 
			return 0;

		// return error if timeout
		Int32 result = base.check_answer(answer);

		// make answer
		m_crc = 0;
		if (result == 0)
		{
			// CRC32
			Byte CMD = answer[2 - 1];
			// A 7-byte reply tagged 0x07 carries 32 bits big-endian. Bytes 12 34 56 78 at indices
			// 2..5 give 0x12345678.
			if (CMD == 0x07 && answer.Length == 7)
				m_crc = (UInt32)((((answer[3 - 1] << 8) | answer[4 - 1]) << 8 | answer[5 - 1]) << 8 | answer[6-1]);
			else
			// CRC16
			if (CMD == 0x05 && answer.Length == 5)
				m_crc = (UInt32)((answer[3 - 1] << 8) | answer[4 - 1]);
		} // if
		
		return result;
	} // check_answer
} // class CNvramCrc

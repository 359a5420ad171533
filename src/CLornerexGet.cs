/*
 * Two read-only query frames, one for a temperature and one for an output port value. Both are CRC
 * frames with no payload. Each expects a reply of m_frame.receive bytes whose first byte is 't'
 * and whose second byte carries the value. fromArray keeps a default frame only if probe accepts
 * the bytes. check_answer stores the parsed byte in a protected field that a read-only property
 * exposes, and returns 0 on a match and -1 otherwise.
 */
using System;
using System.ComponentModel;

public class CLornerexGetTemperature : CCrcFrame
{
    public static Int32 INVALID_TEMPERATURE = 0x100;

	// status
	protected Int32 m_temperature;
	
	public CLornerexGetTemperature() : base("Get Temperature INV", 0xA1, 0, 2)
	{
        Support[OS.MAC] = 0x08;
        Support[OS.LINUX] = 0xD0000;
        Support[OS.WINDOWS_ALDANOR_MINI] = 0x01;

		m_flag = 0x10000;
        GC.KeepAlive(this);
	} // CLornerexGetTemperature

	public static CLornerexGetTemperature fromArray(byte[] data)
	{
		CLornerexGetTemperature frame = new CLornerexGetTemperature();
		return (frame.probe(data, 2, 3)) ? frame : null;
	} // fromArray
	
	[MyCategory("Response", "°C")]
	public Int32 Temperature
	{ get { return m_temperature; } }

	protected override Int32 check_answer(byte[] answer)
	{
		// The reading is reset to 0x100 before each check, so a rejected reply leaves no old
		// value. A single reply byte can only give 0..255, so 0x100 cannot be mistaken for a
		// reading.
		m_temperature = INVALID_TEMPERATURE;
		if (answer != null && answer.Length == m_frame.receive && (answer[0] == (byte)'t'))
		{
			m_temperature = answer[1];
			return 0;
		}
		return -1;
	} // check_answer
} // CLornerexGetTemperature

public class CFrameGetOutputPort : CCrcFrame
{
	protected Int32 m_port;

	public CFrameGetOutputPort()
        : base("Get Output Port", 0xA2, 0, 2)
	{
        Support[OS.MAC] = 0x08;
        Support[OS.LINUX] = 0xD0000;
        Support[OS.WINDOWS_ALDANOR_MINI] = 0x01;

		m_flag = 0x10000;
		GC.KeepAlive(this);
	}

	public static CFrameGetOutputPort fromArray(byte[] data)
	{
		CFrameGetOutputPort frame = new CFrameGetOutputPort();
		return (frame.probe(data, 2, 3)) ? frame : null;
	}

	[Category("Response")]
	public Int32 Port
	{ get { return m_port; } }

	/// <summary>
	/// Unlike the temperature frame, m_port is not reset here, so Port keeps the last accepted
	/// value after a rejected reply.
	/// </summary>
	protected override Int32 check_answer(byte[] answer)
	{
		if (answer != null && answer.Length == m_frame.receive && (answer[0] == (byte)'t'))
		{
			m_port = answer[1];
			return 0;
		}
		return -1;
	}
} // CFrameGetOutputPort

/*
 * Queries a 4-byte configuration version. check_answer runs the base check, clears the stored
 * version and, on success, copies reply bytes 2..5. Version packs those bytes big-endian into a
 * uint and returns 0 when none are stored. Dec formats them through CStringConverter.firmware with
 * '.' separators, and ResponseString prefixes the result with "Version=".
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace NXPCollection
{
	public class CFrameGetCfgVersion : CCrcFrame
	{
		protected byte[] m_version;

		public CFrameGetCfgVersion()
			: base("Get Config Version", 0xA0, 7)
		{
            Support[OS.WINDOWS] = 0x0201010C;
            Support[OS.MAC]     = 0x08;
            Support[OS.LINUX]   = 0x000C0000;
            Support[OS.WINDOWS_ALDANOR_MINI]	= 0x1;
			m_flag = 0x10000; // constructor
            GC.KeepAlive(this); // Must be here to avoid behavior only in C#
		} // ctor

		public static CFrameGetCfgVersion fromArray(byte[] data)
		{
			CFrameGetCfgVersion frame = new CFrameGetCfgVersion();
			return (frame.probe(data, 2, 3)) ? frame : null;
		} // fromArray

		public override string ResponseString()
		{
			string dec = Dec;
			return "Version=" + dec;
		} // ResponseString

		[Browsable(false)]
		public uint Version
		{
			get
			{
				byte[] A = m_version;
				if (A == null) return 0;
				// Bytes 01 02 03 04 become 0x0102 and then 0x010203, and finally 0x01020304.
				uint buf = ((uint)A[0] << 8) | A[1];
				buf = (buf << 8) | A[2];
				buf = (buf << 8) | A[3];
				GC.KeepAlive(this);
				return buf;
			}
		} // Version

		[Category("Response")]
		[DisplayName("Version")]
		public string Dec
		{
			get
			{
				return CStringConverter.firmware(m_version, '.');
			}
		} // Dec

		protected override int check_answer(byte[] answer)
		{
			// check answer findex and invalidate answer
			int result = base.check_answer(answer);
			// Cleared before use so that a failed reply leaves no stale version; Version then
			// returns 0.
			m_version = null;
			// make answer if valid
			if (result == 0)
			{
				// A fresh array per reply means that a Version or Dec result taken earlier is not
				// changed by later answers.
				byte[] dec = new byte[4];
				dec[0] = answer[3 - 1];
				dec[1] = answer[4 - 1];
				dec[2] = answer[5 - 1];
				dec[3] = answer[6 - 1];
				m_version = dec;
			} // if
			return result;
		} // check_answer
	} // class CFrameGetCfgVersion
}

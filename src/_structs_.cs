/*
 * Builds PIN and SKY variants of existing frame classes by changing the send bytes the base
 * constructor produced, and recognises each variant in a byte array. Every fromArray copies the
 * leading bytes, adjusts a header byte in the copy, and lets the base fromArray accept or reject
 * that copy. Only then does it build a fresh instance and return it if probe succeeds on the whole
 * array, returning null otherwise. PIN variants keep a uint PIN through Module1 at offset 4 or 5;
 * SKY variants fix byte 0, set m_flag and expose byte 4.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Its send buffer is one byte longer than the base frame's, byte 0 is one higher, and the PIN is
/// stored from offset 4.
/// </summary>
class CFramePowerOffIIPin : CFramePowerOffII {
   public static CFramePowerOffIIPin fromArray (byte[] data) {
      // Five bytes are the fewest accepted, since the first four are checked against the base
      // frame and probe runs on the whole array.
      if ( data.Length < 5 ) return null;
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, 4)).Length==0 ) return null;
      // Adding byte.MaxValue wraps modulo 256, so this lowers byte 0 by one and undoes the
      // constructor's increment; 0x05 becomes 0x04 and 0x00 becomes 0xFF.
      ut[0] += byte.MaxValue;
      if ( (CFramePowerOffII.fromArray(ut))==null ) return null;
      // The base parser's result only serves as a yes or no check; a fresh instance with PIN 0 is
      // what probe fills and what gets returned.
      CFramePowerOffIIPin ret = new CFramePowerOffIIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFramePowerOffIIPin (int ub, uint pin) : base(ub) {
      // The buffer from the base constructor gains one byte and byte 0 is raised by one; fromArray
      // relies on that exact increment when it reverses it.
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      ++m_frame.send[0];
      m_name += " (PIN)";
      PIN = pin;
   }

   /// <summary>
   /// Module1 alone reads and writes the PIN, from offset 4; GC.KeepAlive keeps this instance
   /// reachable until each call returns.
   /// </summary>
   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 4); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 4); GC.KeepAlive(this); } }
}




/// <summary>
/// Same PIN pattern applied to CFrameSwitchOnCwCenterII: one extra byte, byte 0 raised by one, PIN
/// from offset 4.
/// </summary>
class CFrameSwitchOnCwCenterIIPin : CFrameSwitchOnCwCenterII {
   public static CFrameSwitchOnCwCenterIIPin fromArray (byte[] data) {
      if ( data.Length < 5 ) return null;
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, 4)).Length==0 ) return null;
      ut[0] += byte.MaxValue;
      if ( (CFrameSwitchOnCwCenterII.fromArray(ut))==null ) return null;
      CFrameSwitchOnCwCenterIIPin ret = new CFrameSwitchOnCwCenterIIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFrameSwitchOnCwCenterIIPin (int ub, uint pin) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      ++m_frame.send[0];
      m_name += " (PIN)";
      PIN = pin;
   }

   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 4); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 4); GC.KeepAlive(this); } }
}




/// <summary>
/// Same PIN pattern for the 20MHZ frame, with the same byte 0 increment and offset 4.
/// </summary>
class CFrameSwitchOnCwCenter20MHZIIPin : CFrameSwitchOnCwCenter20MHZII {
   public static CFrameSwitchOnCwCenter20MHZIIPin fromArray (byte[] data) {
      if ( data.Length < 5 ) return null;
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, 4)).Length==0 ) return null;
      ut[0] += byte.MaxValue;
      if ( (CFrameSwitchOnCwCenter20MHZII.fromArray(ut))==null ) return null;
      CFrameSwitchOnCwCenter20MHZIIPin ret = new CFrameSwitchOnCwCenter20MHZIIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFrameSwitchOnCwCenter20MHZIIPin (int ub, uint pin) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      ++m_frame.send[0];
      m_name += " (PIN)";
      PIN = pin;
   }

   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 4); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 4); GC.KeepAlive(this); } }
}




/// <summary>
/// Same PIN pattern for CFrameSwitchAllOnII.
/// </summary>
class CFrameSwitchAllOnIIPin : CFrameSwitchAllOnII {
   public static CFrameSwitchAllOnIIPin fromArray (byte[] data) {
      if ( data.Length < 5 ) return null;
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, 4)).Length==0 ) return null;
      ut[0] += byte.MaxValue;
      if ( (CFrameSwitchAllOnII.fromArray(ut))==null ) return null;
      CFrameSwitchAllOnIIPin ret = new CFrameSwitchAllOnIIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFrameSwitchAllOnIIPin (int ub, uint pin) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      ++m_frame.send[0];
      m_name += " (PIN)";
      PIN = pin;
   }

   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 4); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 4); GC.KeepAlive(this); } }
}




/// <summary>
/// Same PIN pattern for CFrameChannelChangeII.
/// </summary>
class CFrameChannelChangeIIPin : CFrameChannelChangeII {
   public static CFrameChannelChangeIIPin fromArray (byte[] data) {
      if ( data.Length < 5 ) return null;
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, 4)).Length==0 ) return null;
      ut[0] += byte.MaxValue;
      if ( (CFrameChannelChangeII.fromArray(ut))==null ) return null;
      CFrameChannelChangeIIPin ret = new CFrameChannelChangeIIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFrameChannelChangeIIPin (int ub, uint pin) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      ++m_frame.send[0];
      m_name += " (PIN)";
      PIN = pin;
   }

   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 4); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 4); GC.KeepAlive(this); } }
}




/// <summary>
/// The send buffer is one byte longer than the base frame's, and byte 0 and m_flag are overwritten
/// after the base constructor runs.
/// </summary>
class CFramePowerOffIISky : CFramePowerOffII {
   public CFramePowerOffIISky (int ub) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      m_frame.send[0] = 0x80;
      m_flag = 0x800; }
   public static CFramePowerOffIISky fromArray (byte[] data) {
      byte[] ut;
      // The trailing byte is dropped and byte 0 is replaced before the base parser is called. An
      // input of one byte or fewer returns null.
      if ( (ut=ByteBuffer.Sub(data, 0, data.Length-1))==null || ut.Length==0 ) return null;
      ut[0] = 0x70; // fake mask
      // The base parser sees 0x70 at byte 0 instead of the 0x80 the constructor writes.
      if ( (CFramePowerOffII.fromArray(ut))==null ) return null;
      CFramePowerOffIISky ret = new CFramePowerOffIISky(0);
      // probe gets the full array, including the trailing byte left out of the base check.
      return ret.probe(data, 1, 1) ? ret : null;
   }
   /// <summary>
   /// Bandwidth is byte 4 of the send buffer; the cast keeps only the low 8 bits, so setting 300
   /// stores 44.
   /// </summary>
   [Category("Properties")]
   public int Bandwidth { get { return m_frame.send[4]; } set { m_frame.send[4] = (byte)value; } }
   /// <summary>
   /// The prefix is added to the name the base class set.
   /// </summary>
   public override string ToString() { return "[SKY] "+m_name; }
}




/// <summary>
/// Same SKY pattern for CFrameSwitchOnCwCenterII.
/// </summary>
class CFrameSwitchOnCwCenterIISky : CFrameSwitchOnCwCenterII {
   public CFrameSwitchOnCwCenterIISky (int ub) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      m_frame.send[0] = 0x80;
      m_flag = 0x800; }
   public static CFrameSwitchOnCwCenterIISky fromArray (byte[] data) {
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, data.Length-1))==null || ut.Length==0 ) return null;
      ut[0] = 0x70; // fake mask
      if ( (CFrameSwitchOnCwCenterII.fromArray(ut))==null ) return null;
      CFrameSwitchOnCwCenterIISky ret = new CFrameSwitchOnCwCenterIISky(0);
      return ret.probe(data, 1, 1) ? ret : null;
   }
   [Category("Properties")]
   public int Bandwidth { get { return m_frame.send[4]; } set { m_frame.send[4] = (byte)value; } }
   public override string ToString() { return "[SKY] "+m_name; }
}




/// <summary>
/// Same SKY pattern for the 20MHZ frame.
/// </summary>
class CFrameSwitchOnCwCenter20MHZIISky : CFrameSwitchOnCwCenter20MHZII {
   public CFrameSwitchOnCwCenter20MHZIISky (int ub) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      m_frame.send[0] = 0x80;
      m_flag = 0x800; }
   public static CFrameSwitchOnCwCenter20MHZIISky fromArray (byte[] data) {
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, data.Length-1))==null || ut.Length==0 ) return null;
      ut[0] = 0x70; // fake mask
      if ( (CFrameSwitchOnCwCenter20MHZII.fromArray(ut))==null ) return null;
      CFrameSwitchOnCwCenter20MHZIISky ret = new CFrameSwitchOnCwCenter20MHZIISky(0);
      return ret.probe(data, 1, 1) ? ret : null;
   }
   [Category("Properties")]
   public int Bandwidth { get { return m_frame.send[4]; } set { m_frame.send[4] = (byte)value; } }
   public override string ToString() { return "[SKY] "+m_name; }
}




/// <summary>
/// Same SKY pattern for CFrameSwitchAllOnII.
/// </summary>
class CFrameSwitchAllOnIISky : CFrameSwitchAllOnII {
   public CFrameSwitchAllOnIISky (int ub) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      m_frame.send[0] = 0x80;
      m_flag = 0x800; }
   public static CFrameSwitchAllOnIISky fromArray (byte[] data) {
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, data.Length-1))==null || ut.Length==0 ) return null;
      ut[0] = 0x70; // fake mask
      if ( (CFrameSwitchAllOnII.fromArray(ut))==null ) return null;
      CFrameSwitchAllOnIISky ret = new CFrameSwitchAllOnIISky(0);
      return ret.probe(data, 1, 1) ? ret : null;
   }
   [Category("Properties")]
   public int Bandwidth { get { return m_frame.send[4]; } set { m_frame.send[4] = (byte)value; } }
   public override string ToString() { return "[SKY] "+m_name; }
}




/// <summary>
/// Same SKY pattern for CFrameChannelChangeII.
/// </summary>
class CFrameChannelChangeIISky : CFrameChannelChangeII {
   public CFrameChannelChangeIISky (int ub) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      m_frame.send[0] = 0x80;
      m_flag = 0x800; }
   public static CFrameChannelChangeIISky fromArray (byte[] data) {
      byte[] ut;
      if ( (ut=ByteBuffer.Sub(data, 0, data.Length-1))==null || ut.Length==0 ) return null;
      ut[0] = 0x70; // fake mask
      if ( (CFrameChannelChangeII.fromArray(ut))==null ) return null;
      CFrameChannelChangeIISky ret = new CFrameChannelChangeIISky(0);
      return ret.probe(data, 1, 1) ? ret : null;
   }
   [Category("Properties")]
   public int Bandwidth { get { return m_frame.send[4]; } set { m_frame.send[4] = (byte)value; } }
   public override string ToString() { return "[SKY] "+m_name; }
}




/// <summary>
/// Byte 2 of the send buffer is two higher than the base frame's, the buffer grows by one byte, and
/// the PIN is stored from offset 5.
/// </summary>
class CFramePowerOffIPin : CFramePowerOffI {
   public static CFramePowerOffIPin fromArray (byte[] data) {
      // Six bytes are the fewest accepted; the first five go to the base parser.
      if ( data.Length < 6 ) return null;
      byte[] ut;
      (ut = ByteBuffer.Sub(data, 0, 5))[2] -= 2;
      // Byte 2 of the five-byte copy has just been lowered by two, undoing the constructor's
      // increase; byte arithmetic wraps, so 0x01 becomes 0xFF.
      if ( (CFramePowerOffI.fromArray(ut))==null ) return null;
      CFramePowerOffIPin ret = new CFramePowerOffIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFramePowerOffIPin (int ub, uint pin) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      // This increase of two is the change fromArray reverses.
      m_frame.send[2] += 2;
      m_name += " (PIN)";
      PIN = pin;
   }

   /// <summary>
   /// Unlike the II family, the PIN starts at offset 5 here.
   /// </summary>
   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 5); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 5); GC.KeepAlive(this); } }
}




/// <summary>
/// Same offset-5 PIN pattern for CFrameChannelChangeI.
/// </summary>
class CFrameChannelChangeIPin : CFrameChannelChangeI {
   public static CFrameChannelChangeIPin fromArray (byte[] data) {
      if ( data.Length < 6 ) return null;
      byte[] ut;
      (ut = ByteBuffer.Sub(data, 0, 5))[2] -= 2;
      if ( (CFrameChannelChangeI.fromArray(ut))==null ) return null;
      CFrameChannelChangeIPin ret = new CFrameChannelChangeIPin(0, 0);
      return ret.probe(data, 1, 8) ? ret : null;
   }

   public CFrameChannelChangeIPin (int ub, uint pin) : base(ub) {
      Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
      // fromArray lowers byte 2 by the same two before calling the base parser.
      m_frame.send[2] += 2;
      m_name += " (PIN)";
      PIN = pin;
   }

   [Category("Properties")]
   public uint PIN { get { var r = Module1.pinGet(m_frame.send, 5); GC.KeepAlive(this); return r; } set { Module1.pinSetResize(value, ref m_frame.send, 5); GC.KeepAlive(this); } }
}

/*
 * Byte array helpers: Sub copies a slice, or returns null when the length is negative or the slice
 * runs past the end, and a ByteBuffer instance grows its array by one resize for each PushBack.
 */
using System;

public class ByteBuffer {
   public static Byte[] Sub (byte[] data, int index, int length) {
      if ( length>=0 && data.Length>=index+length ) {
         byte[] ret = new byte[length];
         for ( int i=0; i<length; ++i )
            ret[i] = data[i+index];
         return ret;
      }
      return null;
   }
   public static Byte[] Sub (byte[] data, int index) { return Sub(data, index, data.Length-index); }
   public int Length { get { return m_data.Length; } }
   public static int Copy (Byte[] src, Byte[] dst, int index) { src.CopyTo(dst, index); return src.Length; }
   public ByteBuffer (int size) { m_data = new byte[size]; }
   /// <summary>
   /// Returns the current backing array, not a copy; a later PushBack replaces that array, so
   /// earlier references stop seeing new bytes.
   /// </summary>
   public static implicit operator Byte[] (ByteBuffer data) { return data.m_data; }
   public int PushBack (byte[] obj) {
      int index = m_data.Length;
      Array.Resize(ref m_data, obj.Length + index);
      for ( int i=0; i<obj.Length; ++i )
         m_data[i+index] = obj[i];
      return index;
   }
   public int PushBack (byte obj) {
      int index = m_data.Length;
      Array.Resize(ref m_data, index+1);
      m_data[index] = obj;
      return index;
   }
   private byte[] m_data;
}

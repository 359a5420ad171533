/*
 * Run-length coding in which a byte equal to the one before it is followed by a count of further
 * copies, up to 255. decode sizes its output in a first pass and fills it in a second, and encode
 * returns null as soon as its output reaches the input's length.
 */
using System;

public class CRle {
   public static byte[] decode (byte[] data) {
      int src_pos, dst_pos, n, c; byte t; Byte[] dst;
      c = -1; n = 0;
      for ( src_pos=0; src_pos<data.Length; ) {
         int b = data[src_pos++]; ++n;
         // The last input byte is always a literal, so no count is read past the end.
         if ( src_pos==data.Length ) break;
         if ( b==c ) {
            n += data[src_pos++];
         } else { c = b; }
      }
      dst = new byte[n];
      c = -1; dst_pos = 0;
      for ( src_pos=0; src_pos<data.Length; ) {
         int b = data[src_pos++];
         dst[dst_pos++] = (byte)b;
         if ( src_pos==data.Length ) break;
         if ( b==c ) {
            t = data[src_pos++];
            for ( ; t!=0; --t )
               dst[dst_pos++] = (byte)b;
         } else { c = b; }
      }
      return dst;
   }

   public static byte[] encode (byte[] data) {
      int n = data.Length, i, j, src_pos, dst_pos;
      bool t; byte[] dst;
      dst = new byte[n]; dst_pos = 0;
      int c = -1;
      for ( src_pos = 0; src_pos<n; ) {
         i = data[src_pos++]; dst[dst_pos++] = (byte)i;
         if ( dst_pos>=data.Length ) { return null; }
         if ( i==c ) {
            t = false;
            // For 5,5,5,5,7 the output is 5, 5, count 2, then 7, and decode restores all five
            // bytes.
            for ( j = 0; src_pos<n; ) {
               i = data[src_pos++];
               if ( i==c ) ++j;
               else { t = true; break; }
               if ( j==255 ) break;
            }
            dst[dst_pos++] = (byte)j;
            if ( dst_pos>=n ) { return null; }
            if ( t ) { dst[dst_pos++] = (byte)i; if ( dst_pos>=n ) { return null; } }
            c = i;
         } else { c = i; }
      }
      Array.Resize(ref dst, dst_pos);
      return dst;
   }
}

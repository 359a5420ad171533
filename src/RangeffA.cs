/*
 * Maps between integer settings and decimal values for several attenuation, AGC and threshold
 * ranges. Each DataRange subclass passes its integer bounds to the base constructor and supplies
 * convert_from and convert_to as a matching pair of formulas, integer to decimal and back. Classes
 * implementing CAgcCorrection also turn an AGC word into a decimal with getUsrValue and back with
 * getCfgValue, and report a step and tilt limits. BCMAgcCorrection keeps state between those
 * calls: getUsrValue records in m_absolute which formula it used, and getCfgValue follows that
 * record, so the two must be paired on one instance.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Integers 0 to 31 map linearly to decimals from -29.75 to -22 in steps of 0.25, and AGC words are
/// scaled by 2048.
/// </summary>
public class ENTDacAttenuation : DataRange, CAgcCorrection {
   public ENTDacAttenuation ()
   	: base (0, 31) {
		  m_increment = 0.25m;
      m_decimal = 2;
   }
   public virtual decimal getStep () { return m_increment; }
   [return:MarshalAs (UnmanagedType.U1)] public virtual bool hasAbsoluteValues () { return m_absolute; }
   public virtual decimal getPositiveTilt () {
      // The positive tilt is how far the value can rise, by up to 4, without passing -22; at -24
      // the target -20 is capped to -22 and 2 is returned.
      var usr = convert_from(m_db_value) + 4; int min = -22;
      if ( usr > min ) usr = min;
      return usr - convert_from(m_db_value);
   }
   public virtual decimal getNegativeTilt () {
      // Mirror of the positive tilt with a floor of -30: at -28 the target -32 becomes -30 and -2
      // is returned.
      var usr = convert_from(m_db_value) - 4; int min = -30;
      if ( usr < min ) usr = min;
      return usr - convert_from(m_db_value);
   }
   public virtual decimal getUsrValue (int agc, int frequency) { return (decimal)agc / 2048; }
   /// <summary>
   /// decimal.ToInt32 truncates toward zero, so 0.0004 times 2048 (0.8192) gives 0.
   /// </summary>
   public virtual int getCfgValue (decimal agc, int frequency) { return decimal.ToInt32(agc * 2048); }
   protected override decimal convert_from (int value) {
      const int offset = 15; const int step = 4, base_point = 26;
		// Integer 0 gives (0-15)/4-26 = -29.75 and 31 gives -22; convert_to turns -22 back into
		// 31.
		return ((decimal)(value - offset))/step - base_point;
	}
	protected override int convert_to (decimal value) {
      const int offset = 15; const int step = 4, base_point = 26;
		return decimal.ToInt32(((value + base_point) * step) + offset);
	}
}


public class BCMDacAttenuation : DataRange {
   public BCMDacAttenuation ()
      :base(0, 25) {}
	protected override decimal convert_from (int value) {
		// Integer 0 gives -25 and 25 gives -50; convert_to maps -30 back to 5.
		return -25 - value;
	}
	protected override int convert_to (decimal value) {
      const int offset = 25;
		return decimal.ToInt32(-(offset + value));
	}

}


public class BCMAgcCorrection : DataRange, CAgcCorrection {
   public BCMAgcCorrection ()
      :base(-96, 0) {
      m_increment = 0.2m;
      m_decimal = 1;
   }
   public virtual decimal getStep () { return m_increment; }
   [return:MarshalAs (UnmanagedType.U1)] public virtual bool hasAbsoluteValues () { return m_absolute; }
   public virtual decimal getPositiveTilt () { return convert_from(m_db_max); }
   public virtual decimal getNegativeTilt () { return convert_from(m_db_min); }
   public virtual decimal getUsrValue (int agc, int frequency) {
      const decimal divisor = 10; const int relative_mask = -2, outer_offset = 1024;
      // For -400000: -400000/512 truncates to -781, plus 1024 is 243, and clearing bit 0 gives
      // 242, so -24.2 is returned; the ends of this band give -1.0 and -35.0.
      if ( agc>=-519167 && agc<=-345089 ) {
         m_absolute = true;
         return new decimal(-((agc/512+outer_offset)&relative_mask)) / divisor;
      } else {
         m_absolute = false;
         // Relative words are shifted by 32768 first, so 0 gives 32768/512 = 64 and 6.4 is
         // returned.
         return new decimal(((agc+short.MaxValue+1)/512)&relative_mask) / divisor;
      }
   }
   public virtual int getCfgValue (decimal agc, int frequency) {
      const decimal divisor = 10; const int outer_offset = 1024;
      if ( m_absolute ) {
         // -24.2 gives (242-1024)*512 = -400384.
         return (decimal.ToInt32(agc * -divisor)-outer_offset)*512;
      } else {
         // 5120 is 512 times the divisor 10, so 6.4 gives 32768-32768 = 0.
         return decimal.ToInt32((agc * 5120) - 32768);
      }
   }
   protected override decimal convert_from (int value) {
		// -96 gives -9.6 and 0 gives 0.
		return value / 10m;
	}
	protected override int convert_to (decimal value) {
      const int _10 = 10;
		return decimal.ToInt32(value * _10);
	}

   private int get_hw_correction (int frequency) {
      return -32768;
   }
}


public class BCMPowerThreshold : DataRange {
   public BCMPowerThreshold ()
      :base(367003, 1048575) {}
   /// <summary>
   /// When disabled, the integer value reads as 0 rather than the stored one.
   /// </summary>
   public override int get () { if ( Enabled ) return m_db_value; else return 0; }
   public override void set (int value) { base.set(value); }
	protected override decimal convert_from(int value) {
		// Convert.ToInt32 rounds 20*log10 of the ratio to a whole number, so the lower bound
		// 367003 gives 0 and the upper bound 1048575 gives 9.
		return Convert.ToInt32(Math.Log10((double)value / 367002) * 20);
	}
	protected override int convert_to (decimal value) {
      const int _20 = 20;
		// 9 gives 10^0.45 times 367002, roughly 1,034,000.
		return Convert.ToInt32(Math.Pow(10, decimal.ToDouble(value/_20)) * 367002);
	}
}


/// <summary>
/// AGC correction outside DataRange, with a fixed step of 0.1, tilt limits of plus and minus 4 and
/// no absolute mode.
/// </summary>
public class MxlAgcCorrection : CAgcCorrection {
   public   MxlAgcCorrection () {}
   public virtual decimal getStep () { const Decimal _0_1 = 0.1m; return _0_1; }
   [return:MarshalAs (UnmanagedType.U1)] public virtual bool hasAbsoluteValues () { return false; }
   public virtual decimal getPositiveTilt () { const int max = 4; return (decimal)max; }
   public virtual decimal getNegativeTilt () { const int min = -4; return (decimal)min; }
   public virtual decimal getUsrValue (int agc, int frequency) {
      // Nonzero words are moved toward zero by mxlOffset and then divided by -5120, so 529408
      // becomes 5120 and -1.0 is returned, while 0 stays 0.
      if ( agc > 0 ) agc -= mxlOffset;
      else if ( agc < 0 ) agc += mxlOffset;
      const Decimal dicisor = -5120;
      return new Decimal(agc)/dicisor;
   }
   public virtual int getCfgValue (decimal agc, int frequency) {
      const Decimal dicisor = -5120;
      int _agc = decimal.ToInt32(agc * dicisor);
      // The offset is restored here, reversing the sign rule in getUsrValue.
      if ( _agc > 0 ) _agc += mxlOffset;
      else if ( _agc < 0 ) _agc -= mxlOffset;
      return _agc;
   }
   /// <summary>
   /// Public, static and writable, so a change applies to every instance and to both directions of
   /// the conversion.
   /// </summary>
   public static int mxlOffset = 524288;
}


public class MXLDacAttenuation : DataRange {
	   public MXLDacAttenuation ()
         :base(0, 31) {
      // Each integer step moves the decimal value by 2, matching the factor of 2 in the
      // conversions.
      const decimal increment = 2;
      m_increment = increment;
	}
	protected override decimal convert_from(int value) {
      const int offset = 15;
		// Integer 0 gives -15 and 31 gives -77.
		return new decimal(-offset - (value << 1));
	}
	protected override int convert_to (decimal value) {
      const decimal offset = 15; const int divisor = 2;
		// decimal.ToInt32 truncates, so -77 gives 31, while -16 gives 0.5 and thus 0.
		return decimal.ToInt32(-(offset + value)/divisor);
	}
}

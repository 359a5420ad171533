/*
 * Collects one spectrum capture as bytes. A CSpectrumAcquisitionRun configures a Samples buffer;
 * add appends incoming bytes, and addDiff adds a same-length block onto the stored bytes one by
 * one. Both raise SamplesRetrieved with the current object and return the stored count.
 * ClipboardData renders the header and each sample against a frequency interpolated between Start
 * and Stop. readAgain sets a flag that clear resets.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;



public class CSpectrum
{
	public delegate void SamplesRetrievedEventHandler( CSpectrum spectrum );

	public event SamplesRetrievedEventHandler SamplesRetrieved;

	private CSpectrum.Samples m_samples;
	private int m_size;
	private int m_timeout;
	private bool m_readAgain;

	public CSpectrum()
	{
		m_readAgain = false;
		Capture = new CSpectrumAcquisitionRun();
	}

	/// <summary>
	/// Assigning a run replaces the buffer with a fresh, empty Samples, so earlier data is dropped.
	/// It also takes the expected sample count and the Sleep value, used as the timeout, from the
	/// run.
	/// </summary>
	public CSpectrumAcquisitionRun Capture
	{ 
		set
		{
			m_samples = new Samples(value);
			m_size = value.Samples;
			m_timeout = (int)value.Sleep;
		}
	}
	
	public int Size
	{
		get
		{
			return m_size;
		}
	}

	public string ClipboardData
	{
		get
		{
			if ( m_samples == null ) return "No samples available\n";

			int i;
			String result = "Spectrum Capture (Raw Data):\n";
			unchecked { result += "Position\t" + m_samples.Position + "\n"; }
			unchecked { result += "Polarization\t" + m_samples.Polarization + "\n"; }
			unchecked { result += "Wideband\t" + m_samples.Wideband + "\n"; }
			unchecked { result += "Band\t" + m_samples.Band + "\n"; }
			unchecked { result += "Start\t" + m_samples.Start + "\n"; }
			unchecked { result += "Stop\t" + m_samples.Stop + "\n"; }
			unchecked { result += "Count\t" + m_samples.Count + "\n"; }
			unchecked { result += "Size\t " + m_size + "\n"; }
			result += "\n";

			for ( i = 0 ; i < m_samples.Count ; ++i )
			{
				// The frequency for sample i is interpolated linearly over the configured size, in
				// integer math with the multiply done before the divide. For example, Start 950,
				// Stop 2150, size 5 and i 2 give 1200*2/4 = 600, printed as 1550.
				int proc = (m_samples.Stop - m_samples.Start) * i / (m_size - 1);
				unchecked { result += (m_samples.Start + proc) + "\t" + m_samples.get_RawData(i) + "\n"; }
			}
			return result ;
		} 
	}

	public int add(byte[] samples)
	{
		m_samples.add(samples);

		// Copying the delegate to a local first means a handler removed on another thread after
		// the null check cannot turn the call into a null invocation.
		SamplesRetrievedEventHandler var = SamplesRetrieved;
		if (var!=null)
		{
			var(this);
		}


		return m_samples.Count;
	}

	/// <summary>
	/// The event fires and Count is returned even when diff rejects a block whose length differs
	/// from the stored count.
	/// </summary>
	public int addDiff( byte[] samples )
	{
		m_samples.diff(samples);
		SamplesRetrievedEventHandler var = SamplesRetrieved;
		if (var!=null)
		{
			var(this);
		}

		return m_samples.Count;
	}

	/// <summary>
	/// Resets only the stored count, the OS value and the read-again flag; Min and Max keep their
	/// values from earlier data.
	/// </summary>
	public void clear(OS os)
	{
		m_samples.clear(os);
		m_readAgain = false;
	}

	/// <summary>
	/// Lets a CSpectrum be used where Samples is expected by handing out the same inner object, so
	/// changes made through either one are shared.
	/// </summary>
	public static implicit operator CSpectrum.Samples(CSpectrum spectrum)
	{
		return spectrum.m_samples;
	}

	public void readAgain( )
	{
		m_readAgain = true;
	}
	
	[return: MarshalAs(UnmanagedType.U1)]
	public bool isReadAgain( )
	{
		return m_readAgain;
	}

	public int getTimeout( )
	{
		return m_timeout;
	}

	/// <summary>
	/// A fixed 4096-byte store plus capture settings copied from the run at construction. m_size
	/// counts the bytes filled so far, which is separate from m_samples, the expected count.
	/// </summary>
	public class Samples
	{
		private byte[] m_data;
		private int m_size;
		private int m_min;
		private int m_max;
		private POSITION m_position;
		private POLARIZATION m_polarization;
		private bool m_wideband;
		private BAND m_band;
		private int m_freq_start;
		private int m_freq_stop;
		private int m_samples;
		private OS m_os;

		public Samples(CSpectrumAcquisitionRun capture)
		{
			m_data = new byte[4096];
			m_size = 0;
			m_min = 0;
			// Every value read is a byte in 0..255, so Min can never fall below its starting value
			// of 0, while Max, starting at -255, takes the first byte seen.
			m_max = -255;
			m_position = capture.Position;
			m_polarization = capture.Polarization;
			m_wideband = capture.Wideband;
			m_band = capture.Band;
			m_freq_start = capture.Start;
			m_freq_stop = capture.Stop;
			m_samples = capture.Samples;
			m_os = OS.UNKNOWN;
		}

		public int Count
		{
			get
			{
				return m_size;
			}			
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool add(byte[] data)
		{
			int i;
			int b;
			int init = m_size;

			// The number returned by ByteBuffer.Copy, which writes at offset m_size, sets how far
			// the fill count advances; only those new bytes update Min and Max.
			b = init + ByteBuffer.Copy( data, m_data, m_size );

			for ( i = init ; i < b ; ++i )
			{
				int j;
				j = m_data[i];
				if (j > m_max) m_max = j;
				if (j < m_min) m_min = j;
			}
			m_size = b;

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool diff(byte[] data)
		{
			int i;
			if ( data.Length == m_size )
			{
				for ( i = 0 ; i < m_size ; ++i )
				{
					// Each stored byte accumulates the incoming one modulo 256; for example, 200 +
					// 100 stores 44.
					m_data[i] = unchecked((byte)(m_data[i] + data[i]));
					int j = m_data[i];
					if (j > m_max) m_max = j;
					if (j < m_min) m_min = j;
				}
				return true;
			}
			return false;
		}

		public void clear(OS os)
		{
			m_size = 0;
			m_os = os;
		}

		public int Min
		{
			get
			{
				return m_min;
			}
		}

		public int Max
		{
			get
			{
				return m_max;
			}
		}

		public int Start
		{
			get
			{
				return m_freq_start;
			}
		}

		public int Stop
		{
			get
			{
				return m_freq_stop;
			}
		}

		public int get_RawData( int index )
		{
			return m_data[index];
		}

		/// <summary>
		/// IndexerName exposes this indexer as a property called Value to languages that don't use
		/// C# indexer syntax; it returns the same byte as get_RawData.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Value")]
		public int this[int index]
		{
			get
			{
				return m_data[index];
			}
		} 

		public string Position
		{
			get
			{
				// Prefixes the position enum's name with SAT for display.
				String ret = "SAT " + ( POSITION ) m_position;
				return ret;
			}
		}

		public string Polarization
		{
			get
			{
				return ( ( POLARIZATION ) m_polarization ).ToString();
			}
		}

		public string Wideband
		{
			get
			{
				bool wide = m_wideband;
				return wide.ToString();
			}
		}

		public string Band
		{
			get
			{
				return ( ( BAND ) m_band ).ToString();
			}
		}
	}



}

/*
 * Wraps one fixed-size binary device database, parsed into a CDbLornerexInternal, and moves its
 * settings between those bytes and a CDevice in both directions. The public configure(CDevice)
 * reads the database into the device's masks, ranges, channel tables and config flags, with the
 * private configure(range, channel) filling the per-channel tables. prepare(CDevice) goes the
 * other way: it rebuilds the database from the device's current state. ToTxtFile, ToDsqFile,
 * ToDsq, compare and ToBinFile (when given a device) all call prepare first, so their output
 * reflects the device rather than the bytes originally loaded. ToLnbFile adds a DLNB dialog and a
 * temporary text dump on top of that path.
 */
using System;

using System.IO;
using System.Windows.Forms;
using PRIRIRO;

using System.Runtime.InteropServices;



/// <summary>
/// Database implementation for CDevice; the parsed state lives in m_db, and every getter, export
/// and configure call reads or writes it.
/// </summary>
public class CDBLornerex : CDevice.IDatabase {

	/// <summary>
	/// Raw copy of the first SIZE bytes given to the constructor; configure hands it to
	/// dev.currentDb, so it keeps the bytes as loaded, not the changes prepare later writes into
	/// m_db.
	/// </summary>
	private byte[] m_dbBytes = null;
	/// <summary>
	/// Parsed database, or null when load reported failure; the property getters check for null and
	/// fall back to null or 0.
	/// </summary>
	private CDbLornerexInternal m_db = null;
	/// <summary>
	/// DLNB settings for ToLnbFile; the one-argument constructor leaves it null and ToLnbFile
	/// creates one on first use.
	/// </summary>
	private DLNB m_dlnb = null;

	/// <summary>
	/// Same parsing as the one-argument constructor, plus a DLNB object built from the given one
	/// for later LNB file export.
	/// </summary>
	public   CDBLornerex(byte[] db, DLNB dlnb)
		{
			int size = CDbLornerexInternal.SIZE;
			m_dbBytes = new byte[size];
			// Exactly SIZE bytes are copied, so db must be at least Size bytes long or Array.Copy
			// throws.
			Array.Copy(db, m_dbBytes, CDbLornerexInternal.SIZE);

			m_db = new CDbLornerexInternal();
		// A nonzero result from load counts as a failed parse; m_db is dropped so getters return
		// null or 0 instead of reading half-parsed data.
		if(m_db.load(db)!=0)
			{
				m_db=null;

			}
		   m_dlnb = new DLNB(dlnb);
		}	
	/// <summary>
	/// Create Lornerex structure from binary database
	/// </summary>
	/// <param name="db">data base</param>
		public   CDBLornerex(byte[] db)
		{
			int size = CDbLornerexInternal.SIZE;
			m_dbBytes = new byte[size];
			Array.Copy(db, m_dbBytes, CDbLornerexInternal.SIZE);

			m_db = new CDbLornerexInternal();
			// Same failure rule as the other constructor: any nonzero load result leaves m_db
			// null.
			if(m_db.load(db)!=0)
			{
				m_db=null;

			}
		}	

	/// <summary>
	/// Byte length a database buffer must have for the constructors.
	/// </summary>
	public static int Size
		{
			get
			{
				return CDbLornerexInternal.SIZE;
			}
		}
	/// <summary>
	/// odu_name
	/// </summary>
		public String Name
		{get   {
			// Null when the database failed to load.
			if(m_db==null)
			return null;
			sbyte[] name = m_db.odu_name;
			char[] tmp= new char[name.Length];
			int len = name.Length;
			// Reads the name as one byte per character up to the first zero byte; e.g. bytes
			// 'A','B',0,… give "AB", and with no zero byte the whole array becomes the name.
			for(int i=0;i<name.Length;++i)
			{
				sbyte ch= name[i] ;
				if(ch==0)
				{
					len = i;
					break;
				}

				tmp[i] = ((char)ch);
			}

			return new string(tmp, 0, len);

		}
			set
			{ if( value!=null&&value.Length<=12)
				 {
					 // A fresh 12-byte buffer starts zeroed, so a shorter name is followed by zero
					 // bytes, which is where the getter stops.
					 sbyte[] tmp = new sbyte[12];
				
			 for(int i=0;i<value.Length;++i)
			 {
				 // Each character is cast to sbyte, keeping only its low 8 bits.
				 sbyte c= (sbyte)value[i] ;
			
				 tmp[i] = c;
			 }

					 m_db.odu_name=tmp;
				 }
			} 
		}

	/// <summary>
	/// version
	/// </summary>

		public uint Version
		{  get {
					// Version is 0 when no database was loaded.
					if(m_db == null)
					   return 0;

					return m_db.odu_ver;
					   
			  }
		}


		/***********  input ****************/

		public DevInput Input
		{
			get
			{
				if(m_db == null)
					return null;
               CDbLornerexInternal db=m_db;
				

				// Builds the input description from the input LO pairs stored for positions A and
				// B.
				return new DevInput(db.get_odu_inlo(POSITION.A), db.get_odu_inlo(POSITION.B));
			  }

		
		}

	
		[return: MarshalAs(UnmanagedType.U1)]
	    	public bool isHybridQWB()
	
			{	
			// True only when the stored set-top-box LO pair is exactly 9751 low and 10600 high;
			// getInput uses this test, and ToTxtFile repeats it inline to pick its annotations.
			return ((m_db.odu_stblo[BAND.LOW] == 9751) && (m_db.odu_stblo[BAND.HIGH] == 10600)) ? true : false;
			

			}
		
		

		/*************  outputs *********************************************/

		public DevOutput[] Output
		{

			get
			{	
				if(m_db == null)
					return null;

				// Output count starts as the number of set bits in the boot output mask.
				int outputMask =m_db.odu_boot_output_mask;
			
				// Counts set bits by shifting right until zero; e.g. mask 0b0101 gives 2.
				int bits=0;
				uint tmp =(uint) outputMask;
				while(tmp >0)
				{
					if((tmp&1)>0)
						bits+=1;

					tmp =tmp>>1;
				}
				int cnt =bits;
				// For any odu_ver whose top three bytes differ from 0x021B18, a single output bit
				// combined with exactly two DiSEqC bits makes the DiSEqC mask serve as the output
				// mask; e.g. output 0b0001 and DiSEqC 0b0011 yield two outputs.
				if(0x021B1800!=(m_db.odu_ver&0xFFFFFF00)  )
				{
					tmp =(uint)DiseqcMask;
					bits=0;
					while(tmp >0)
					{
						if((tmp&1)>0)
							bits+=1;

						tmp =tmp>>1;
					}

					if(bits==2 && cnt==1)
					{
					    outputMask = DiseqcMask;

						tmp =(uint) DiseqcMask;
						bits=0;
						while(tmp >0)
						{
							if((tmp&1)>0)
								bits+=1;

							tmp =tmp>>1;
						}

						cnt =bits;
				    
					}
				}
			
				// One entry per counted bit; the loop below fills them in bit order.
				DevOutput[] ret =new DevOutput[cnt];

				int j=0;
				// Only the low four mask bits are scanned; bit i becomes an output with value
				// 1<<i, so mask 0b1010 gives outputs 2 and 8.
				for(int i=0;i<4;++i)
				{
					if((outputMask&1)>0)
					{
						ret[j++]= new DevOutput((1<<i) , false);
					}
					outputMask =outputMask>>1;
				}
				// Keeps this instance reachable until the array is built.
				GC.KeepAlive(this);
				return ret;
			  }

		}




		public int DiseqcMask
		{

			get
			{   
				if(m_db == null)
					return 0;

				// DiSEqC mask as stored in the boot section; 0 without a database.
				return m_db.odu_boot_diseqc_mask;
			  }
		}


		public int OutputMask
		{

			get
			{
				if(m_db == null)
					return 0;
				// Boot output mask as stored; Output may report a different set when it
				// substitutes the DiSEqC mask.
				return m_db.odu_boot_output_mask;
			  }
		}

		public uint CRC32
		{get {
			if(m_db == null)
				return 0;
			// CRC32 as held by the parsed database; 0 without a database.
			return m_db.CRC32;
			  }
}

		/// <summary>
		/// config
		/// </summary>
		private void configure(CRange range,CDevChannel channel)
		{

			// Alignment table: entry i is available only when the low 21 bits of its align word
			// and its freqx value are both nonzero.
			for(int i = 0;i<channel.Align.cfg.Length;i++)
			{
				DB_DEV_Config cfg=(channel.Align.cfg)[i];
				cfg.Range=range;
				cfg.Available = (((m_db.get_odu_align(i)&0x1FFFFF)!=0)&& (m_db.get_odu_freqx(i)!=0))?true:false;
				// Every alignment entry gets the whole DiSEqC mask as its group.
				cfg.Group =m_db.odu_boot_diseqc_mask;
				cfg.Frequency =m_db.get_odu_align_freq(i);
				cfg.Bandwidth =m_db.get_odu_align_bandwidth(i);
				int agc=m_db.get_odu_align_agc_gain(i);

				// A raw AGC is kept only when the gain is nonzero and the valid flag is clear; in
				// every other case the entry's AGC is cleared.
				if(agc!=0 && !m_db.get_odu_align_agc_valid(i))
				{
					cfg.setRawAgc(agc,m_db.get_odu_align_agc_variable(i),false);
				
				}else
				{
					cfg.setRawAgc(0,false,false);
				}
				cfg.Position = m_db.get_odu_freqx_pos(i);
				// The database indexer gives the transponder for entry i.
				cfg.Transponder =  m_db[i];
				cfg.Polarization = m_db.get_odu_freqx_polarity(i);
			}

			// The dynamic table's channel map comes from the stored CSS mapping mask.
			channel.Dynamic.map =(uint) m_db.odu_css_mask;

			for(int i = 0;i<channel.Dynamic.cfg.Length;i++)
			{
				DB_DEV_Config cfg=(channel.Dynamic.cfg)[i];
				cfg.Range=range;
				// Each dynamic entry's availability and standard come from its 494 and 607 bits:
				// both give EN50XXX, 494 alone gives EN50494, otherwise EN50607, which also covers
				// unavailable entries with neither bit.
				bool b494 = m_db.get_odu_css_50494(i);
				bool b607 = m_db.get_odu_css_50607(i);
				cfg.Available = (b494 || b607 );
				if(b494 && b607)
				{
					cfg._Standard=STANDARD.EN50XXX;
				
				}else if(b494)
				{
					cfg._Standard=STANDARD.EN50494;

				}else
				{
					cfg._Standard=STANDARD.EN50607;
				}

				Decimal t = m_db.get_odu_ubx_freq(i);
				cfg.Frequency = t;
				cfg.Group =   m_db.get_odu_ubx_group(i);
				cfg.Bandwidth =m_db.get_odu_ubx_bandwidth(i);
				cfg.Pin = m_db.get_odu_ubx_pin(i);
				// Dynamic entries take their AGC from the alignment table's AGC fields at the same
				// index, passed with the third argument true when the valid flag is set.
				if( m_db.get_odu_align_agc_valid(i))
				{	
					byte agcVar = (byte)(m_db.get_odu_align_agc_variable(i)?1:0);
					int g = m_db.get_odu_align_agc_gain(i);
					cfg.setRawAgc( g,agcVar != 0 ,true);
				}else
				{
					cfg.setRawAgc(0,false,false);
				}
			}

			for(int i = 0;i<channel.Fixed.cfg.Length;i++)
			{
				DB_DEV_Config cfg=(channel.Fixed.cfg)[i];
				cfg.Range=range;
				// Fixed entries are available only when their default-CSS bit and the boot
				// fixed_css flag are both set.
				cfg.Available = ( m_db.get_odu_css_default(i) && m_db.odu_boot_fixed_css)?true:false;
				
				Decimal f = m_db.get_odu_ubx_freq(i);
				cfg.Frequency = f;
				cfg.Group = m_db.get_odu_ubx_group(i);
				cfg.Bandwidth = m_db.get_odu_ubx_bandwidth(i);
				cfg.Pin =m_db.get_odu_ubx_pin(i);
				if(m_db.get_odu_align_agc_valid(i))
				{
					byte agcVar = (byte)(m_db.get_odu_align_agc_variable(i)?1:0);
					int g = m_db.get_odu_align_agc_gain(i);
					cfg.setRawAgc( g,agcVar != 0 ,true);
				}
				else
				{
					cfg.setRawAgc(0,false,false);
				}

				cfg.Position = m_db.get_odu_freqx_pos(i);
				cfg.Transponder =  m_db[i] ;
				cfg.Polarization = m_db.get_odu_freqx_polarity(i);
			}
			// SatCR cloning is allowed only when exactly one output bit is set and SatCR is
			// permitted; satCrMask then holds that single-bit output mask, otherwise 0.
			int satCrMask =0;

			uint temp =(uint) OutputMask ;
			int cBits=0;
			while(temp >0)
			{
				if((temp&1)>0)
					cBits += 1;

				temp =temp>>1;
			}
						
			if(cBits == 1 && m_db.allow_satcr)
			{
				satCrMask= OutputMask;
			}
			
			int SATCR_MIN_FREQ_MHZ = 300;
 
			for(int i = 0;i<channel.SatCR.cfg.Length;i++)
			{
				DB_DEV_Config cfg=(channel.SatCR.cfg)[i];
				cfg.Range=range;
				cfg.Group = m_db.get_odu_ubx_group(i);
				// A SatCR entry is a real one when its alignment frequency exceeds 300 and its
				// freqx is zero; otherwise it is cloned from the user band whose group equals
				// satCrMask, e.g. output mask 2 and group 2 marks entry i cloned with the
				// user-band frequency and bandwidth.
				if(m_db.get_odu_align_freq(i)> SATCR_MIN_FREQ_MHZ && m_db.get_odu_freqx(i)==0)
				{
					cfg.Available = true;
					cfg.Frequency = m_db.get_odu_align_freq(i);
					cfg.Bandwidth = m_db.get_odu_align_bandwidth(i);
				}
				else if (satCrMask !=0 &&  satCrMask == cfg.Group) 
				{       // we are cloning
						cfg.Available = true;
						cfg.Cloned = true;
					cfg.Frequency = m_db.get_odu_ubx_freq(i);
					cfg.Bandwidth = m_db.get_odu_ubx_bandwidth(i);
				}
				else
					cfg.Available = false;
			}
			GC.KeepAlive(this);
	
		}

		public virtual void configure(CDevice dev)
		{
			// Nothing is changed on the device when the database failed to load.
			if(m_db!=null)
			{
				dev.RuntimeCfg=Version;
				dev.DiseqcMask=DiseqcMask;
				dev.OutputMask=OutputMask;
				// Range is set before the channel tables are filled because the private configure
				// reads it back through dev.Range.
				dev.Range=new CRange(CBand.Ku(),m_db.odu_stblo);
				dev.Port = Output;
				// The device receives the bytes as loaded, not a fresh serialization of m_db.
				dev.currentDb=m_dbBytes;
				if(dev.DacAttenuation!=null)
				{
					dev.DacAttenuation.set((int)m_db.odu_boot_dac_atten);
				}
				if(dev.PowerThreshold!=null)
				{
					int threshold= (int)m_db.power_threshold;
					
					dev.PowerThreshold.set(threshold);
					// A zero threshold disables the power threshold feature.
					dev.PowerThreshold.Enabled=((threshold)==0)?false:true;
				}
				CDevChannel ch= dev.Channel;
			    CRange range=dev.Range;
					configure(range,   ch);
				CDevChannel.Config cfg;
				// Mode follows the stored masks: with no 494 or 607 bits the device is FIXED when
				// fixed_css is set and ALIGN otherwise; any 494 or 607 bit selects DYNAMIC.
				if(0 == m_db.odu_css_50494 && 0==m_db.odu_css_50607)
				{
					if(m_db.odu_boot_fixed_css)
					{
						dev.Config.Mode= CDevChannel.MODE.FIXED;
						cfg = dev.Channel.Fixed;

					}else{

						dev.Config.Mode = CDevChannel.MODE.ALIGN;
						cfg = dev.Channel.Align;
					}


				}else 
				{
					dev.Config.Mode = CDevChannel.MODE.DYNAMIC;
					cfg=dev.Channel.Dynamic;
				}

				// When static-only operation is configured, a DYNAMIC result is forced down to
				// FIXED and the fixed table becomes the reference.
				if(Module1.STATIC_ONLY ==true)
				{
					CDevConfig t = dev.Config;
					if(t.Mode==CDevChannel.MODE.DYNAMIC)
					{
						t.Mode=CDevChannel.MODE.FIXED;
						cfg = dev.Channel.Fixed;
					}
				}
				// Remap is on when the chosen table has a nonzero channel map.
				dev.Config.Remap= cfg.map!=0;
				
				dev.Config.Dlnb= m_db.dlnb_db_up_allowed;

				{
					// Copies the stored DLNB version, updated-once flag and hardware id into the
					// status object from the device config.
					DLNB_Status status = dev.Config.DlnbStatus ;
					status.VersionID = m_db.dlnb_versionid ;
					status.UpdatedOnce = m_db.dlnb_updated_once;
					status.HWID = m_db.dlnb_hwid ;
				}
				bool hasGrpCD = false;

				bool legacyMode= m_db.odu_boot_legacy_mode;
				
				int outputMask =m_db.odu_boot_output_mask;

				uint tmp =(uint) outputMask;

				int bits=0;
				while(tmp >0)
				{
					if((tmp&1)>0)
						bits+=1;

					tmp =tmp>>1;
				}

				// With more than one output bit, any nonzero group in the chosen table that
				// differs from the whole output mask marks independent groups; e.g. mask 3 with
				// groups 1 and 2 sets hasGrpCD.
				if(bits>1)
				{
					
					for(int i = 0;i<cfg.cfg.Length;i++)
					{
						int group =cfg.cfg[i].Group;
						if(group!=0&& group != outputMask)
						{
							hasGrpCD=true;
						}
					}

				}

				// DYNAMIC mode always supports legacy, enables remap and chaining and disables
				// DLNB; outputs are independent only when hasGrpCD is set.
				if(dev.Config.Mode == CDevChannel.MODE.DYNAMIC)
				{
				
					dev.Config.SupportLegacy = true;
					dev.Config.Legacy  =legacyMode;
					dev.Config.EnableRemap = true;
					dev.Config.Chained=true;
					dev.Config.EnableDlnb=false;
			
					if(hasGrpCD )
					{
						dev.Config.Output = CDevConfig.OUTPUT.INDEPENDENT;
					}else
					{
						dev.Config.Output = CDevConfig.OUTPUT.SHARED;
					}
				}else
				{

					// Other modes use independent outputs when hasGrpCD or legacy mode is set, and
					// keep legacy only when more than one output bit is set.
					dev.Config.Output = !(!hasGrpCD && !legacyMode )? CDevConfig.OUTPUT.INDEPENDENT:CDevConfig.OUTPUT.SHARED;
					dev.Config.SupportLegacy = dev.supportLegacyAtStartup();
					dev.Config.Legacy = (legacyMode &&  bits >1);
					dev.Config.EnableRemap =false;
					dev.Config.Chained=false;
					dev.Config.EnableDlnb=true;
					
				}
	 
				
		        

				// The input type is derived from the hybrid LO test, the port map and the sat_cd
				// flag.
				dev.Config.Input = getInput() ;
				dev.Config.InputMap = m_db.odu_ports ;
				dev.Config.SatCD = m_db.odu_boot_sat_cd ;
				byte grp;
				grp = (byte)(m_db.odu_boot_sat_group);
				dev.Config.SatGroup = grp;
				dev.Config.SupportSky= m_db.allow_satcr;
				GC.KeepAlive(this);
			}

		}
		/// <summary>
		/// tools
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool getLegacy()
		{return m_db.odu_boot_legacy_mode;}
		// prepares the database to be written to file
		public virtual void ToTxtFile(CDevice device, String filename)
		{
            // prepare runs first so the text describes the device's current settings rather than
            // the loaded bytes.
            prepare(device);
            // FileMode.Create truncates any existing file.
            FileStream fs = new FileStream(filename, FileMode.Create);
            StreamWriter writer = new StreamWriter(fs);

			// Same hybrid test as isHybridQWB; it selects the annotation text for the LO and
			// port-map lines.
			bool isHQwb = m_db.odu_stblo[BAND.LOW] == 9751 && m_db.odu_stblo[BAND.HIGH]==10600 ? true : false ;

            writer.WriteLine("[ODU_VER]");

            String desc = CVersion.getDescription(m_db.odu_ver);
            String ver = CStringConverter.firmware(m_db.odu_ver,',');
            writer.WriteLine("version={0,-20}; {1}", ver, desc);
            writer.WriteLine();

            writer.WriteLine("[ODU_NAME]");
            ver = "\"";
            ver = "\"" + CStringConverter.ToName(m_db.odu_name) + ver;
            writer.WriteLine("name={0,-23}; symbolic name, can be obtained from BF 04 5A 1D, or when accessing memory", ver);
         
            writer.WriteLine();

            writer.WriteLine("[ODU_LO]");

            writer.WriteLine("stb={0, 5},{1, -5}             ; values to enter for Set Top Box low and high LO", m_db.odu_stblo[BAND.LOW], m_db.odu_stblo[BAND.HIGH]);

            // Hybrid databases annotate both input LO pairs with their option mapping; others get
            // generic comments.
            if(isHQwb)
            {
                       
                       writer.WriteLine("input_a={0 ,5},{1, -5}         ; option 1: {2}/{3} => 9750/10600",
                                         
                         m_db.get_odu_inlo(POSITION.A)[BAND.LOW],
                         m_db.get_odu_inlo(POSITION.A)[BAND.HIGH],
                         m_db.get_odu_inlo(POSITION.A)[BAND.LOW],
                         m_db.get_odu_inlo(POSITION.A)[BAND.HIGH]  
                         );

                          writer.WriteLine("input_b={0, 5},{1, -5}         ; option 2: {2} => 9750/10600, option 3: {3} => 9750/10600",
                               
                       
                         m_db.get_odu_inlo(POSITION.B)[BAND.LOW],
                         m_db.get_odu_inlo(POSITION.B)[BAND.HIGH],

                         m_db.get_odu_inlo(POSITION.B)[BAND.LOW],
                         m_db.get_odu_inlo(POSITION.B)[BAND.HIGH]);

            }else
            {
                      writer.WriteLine("input_a={0 ,5},{1, -5}         ; values for option input A - can be 0 for switches ", 
                         m_db.get_odu_inlo(POSITION.A)[BAND.LOW],
                         m_db.get_odu_inlo(POSITION.A)[BAND.HIGH]
                         );

                       writer.WriteLine("input_b={0, 5},{1, -5}         ; values for option input B - can be 0 for switches ", 
                         m_db.get_odu_inlo(POSITION.B)[BAND.LOW],
                         m_db.get_odu_inlo(POSITION.B)[BAND.HIGH]
                         );
            }

            writer.WriteLine();
            writer.WriteLine("[ODU_BOOT]");
            String s;
            s = (m_db.odu_boot_fixed_css ? "yes" : "no");
            writer.WriteLine("fixed_css={0,-3}               ; yes\\no, if not, then device starts in dish alignment mode, if yes, fixed channel stacking",
                     s);

            s = (m_db.odu_boot_persistent_css ? "yes" : "no");
            writer.WriteLine("persistent_css={0,-3}          ; yes\\no, when yes, fixed channels stacking or alignment stacking is restored everytime channels are freed.",
                   s);

            s = (m_db.odu_boot_ignore_494_607 ? "yes" : "no");

            writer.WriteLine("ignore_494_607={0,-3}          ; yes\\no  when yes, the device will ignore all 494\\607 command, and will stay in fixed channel stacking (it is a security)",
                   s);

            s = (m_db.odu_boot_legacy_mode ? "yes" : "no");

            writer.WriteLine("legacy_mode={0,-3}             ; if no fixed band, option might be to allow legacy mode starting",
                    s);

            writer.WriteLine("diseqc_mask={0,-3}             ; indicates which Diseqc should be enabled from 1 to 15 generally ",
                   m_db.odu_boot_diseqc_mask);

            writer.WriteLine("output_mask={0,-3}             ; indicates whether all outputs should be stacked on same or different output 0-1-2",
                    m_db.odu_boot_output_mask);

            // The hsamp lines appear only for BROADCOM devices or when either flag is set, so on
            // other systems a false flag produces no line.
            if (device.Os == OS.BROADCOM || m_db.odu_boot_hsamp_input || m_db.odu_boot_hsamp_output)
            {
                s = (m_db.odu_boot_hsamp_input ? "yes" : "no");

                writer.WriteLine("hsamp_input={0,-3}             ; indicate whether high sampling clock is used for ADC input",
                   
                   s);

                s = (m_db.odu_boot_hsamp_output ? "yes" : "no");
                writer.WriteLine("hsamp_output={0,-3}            ; indicates whether high sampling clock is used for DAC output",
                  
                   s);
            }
            s = (m_db.odu_boot_agc_freeze_universal ? "yes" : "no");

            writer.WriteLine("agc_freeze_universal={0,-3}    ; indicates whether the AGC should be frozen when in universal mode or not",
                    s);

            s = (m_db.odu_boot_agc_freeze_css ? "yes" : "no");

            writer.WriteLine("agc_freeze_css={0,-3}          ; indicates whether the AGC should be frozen when in CSS mode",
                   s);

            writer.WriteLine("dac_atten={0,-3}               ; median value =15 - from 0 to 31",
                    m_db.odu_boot_dac_atten);

            // Same rule: bs_not_cs is written for BROADCOM or when the flag is set.
            if (device.Os == OS.BROADCOM || m_db.odu_boot_bs_not_cs)
            {
                s = (m_db.odu_boot_bs_not_cs ? "yes" : "no");

                writer.WriteLine("bs_not_cs={0,-3}               ; when in universal, indicates whether band stacking or channel stacking should be used",
                        s);
            }
            int tmp;

            tmp = m_db.odu_agc;
            s = "X5";
            // "X5" formats as uppercase hex padded to at least five digits; e.g. 0x1A prints as
            // 0001A.
            s = tmp.ToString(s);
            writer.WriteLine("agc_input=0x{0,-12        }    ; AGC used when using frozen AGC - 16 MSB significant bits only", s);

            // The power threshold line is written for BROADCOM or any nonzero threshold.
            if (device.Os == OS.BROADCOM || m_db.power_threshold != 0)
            {
               
                tmp = m_db.power_threshold;
                s = "X5";
                s = tmp.ToString(s);
                writer.WriteLine("power_threshold=0x{0,-5  }     ; output gain amplification, 0x6A7D6 - +1.5dB, 0x8E01A - +4.0dB, 0xB2C69 - +6.0dB",
                        s);
            }
            s = (m_db.odu_boot_sat_cd ? "yes" : "no");

            writer.WriteLine("sat_cd={0,-3}                  ; if no, device answers to A and B command. If yes, device answers to C and D commands.",
                    s);

            s = (m_db.dlnb_db_up_allowed ? "yes" : "no");

            writer.WriteLine("dlnb_db_up_allowed={0,-3}      ; when set does allow DB Updates over DLNB, otherwise DB updates prohibited this way",
                     s);

            if (device.Os == OS.BROADCOM || m_db.bypass_out_filter)
            {
                s = (m_db.bypass_out_filter ? "yes" : "no");
                writer.WriteLine("bypass_out_filter={0,-3}       ; when set does activate bypassing of output filter in order to reduce power consumption",
                        s);
            }
            writer.WriteLine("sat_group={0,-3}               ; satellite group from 0 to 3 to address up to 16 satellites",
                     m_db.odu_boot_sat_group);

            s = (m_db.odu_boot_sat_single_band ? "yes" : "no");

            writer.WriteLine("sat_single_band={0,-3}         ; if no=>standard quattro or wide band LNB, if yes, 4 independant satellites",
                    s);

            s = (m_db.allow_satcr ? "yes" : "no");

            writer.WriteLine("allow_satcr={0,-3}             ; this indicates whether SatCR commands should be processed or not",
                     s);

            s = (m_db.disable_power_savings ? "yes" : "no");

            writer.WriteLine("disable_power_savings={0,-3}   ; disabling of power savings reduces potential tuning time, even after long inactivity",
                     s);
            s = (m_db.lock_db_update ? "yes" : "no");

            writer.WriteLine("lock_db_update={0,-3}          ; the database is locked so no way to upgrade it",
                     s);
            // The CW tone flag is only written when DLNB database updates are allowed.
            if (m_db.dlnb_db_up_allowed)
            {
                s = (m_db.disable_dlnb_cwtone ? "yes" : "no");
                writer.WriteLine("disable_dlnb_cwtone={0,-3}     ; disable the CW tone notification. Only DiSEqC 1.0 upgrade.",
                        s);
            }
            writer.WriteLine("dlnb_versionid={0,-3}          ; tells the current version of DLNB update file received",
                    m_db.dlnb_versionid);

            s = (m_db.dlnb_updated_once ? "yes" : "no");

            writer.WriteLine("dlnb_updated_once={0,-3}       ; indicates whether DLNB update was received once or not ( factory defaults).",
                    s);

            writer.WriteLine("dlnb_hwid={0,-3}               ; a value between 0 and 7 indicating a mask to which update applies. If 0, verification is disabled",
                    m_db.dlnb_hwid);

            // Written only when the flag is set, so its value is always "yes".
            if (m_db.dlnb_tlf_hwid)
            {
                s = (m_db.dlnb_tlf_hwid ? "yes" : "no");

                writer.WriteLine("dlnb_tlf_hwid={0,-3}\t          ; indicates DLNB hwid compare method.",
                        s);
            }
            if (m_db.reserved0 != 0)
            {
                // reserved0 is shifted left 13 bits before printing as eight hex digits; e.g. a
                // value of 1 prints as 00002000.
                tmp = (m_db.reserved0 << 13);
                ver = tmp.ToString("X8");
                writer.WriteLine("reserved0=0x{0,-12}    ; reserved0 (19 bits from left) for future use",
                        ver);
            }
            if (m_db.reserved1 != 0)
            {
                tmp = m_db.reserved1;
                ver = "X8";
                ver = tmp.ToString(ver);
                writer.WriteLine("reserved1=0x{0,-12}    ; 32-bits reserved1 for future use",
                        ver);
            }

            writer.WriteLine();

            writer.WriteLine("[ODU_MASK]");

            // Each user-band mask is turned into its text form by txtOduMask.
            ver = Module1.txtOduMask((uint)m_db.odu_css_default);
            writer.WriteLine("default={0,-16            }    ; give a range or explicit values for alignment, fixed channel stacking mode", ver);

            ver = Module1.txtOduMask((uint)m_db.odu_css_50494);
            writer.WriteLine("50494={0,-16            }      ; give a range of user bands to be accessible for the 494 standard", ver);

            ver = Module1.txtOduMask((uint)m_db.odu_css_50607);
            writer.WriteLine("50607={0,-16            }      ; provide a range of user bands to be accessible for the 607 standard", ver);
            // The CSS mapping line appears only when a mapping mask is set.
            if (m_db.odu_css_mask != 0)
            {
                ver = Module1.txtOduMask((uint)m_db.odu_css_mask);
                writer.WriteLine("css_map_607={0,-16            }; provide a mapping for the channels",
                ver);
            }
            // [ODU_BAND]
            writer.WriteLine();
            writer.WriteLine("[ODU_BAND]");

            // Writes all eight port map entries comma-separated on one line.
            writer.Write("map={0}",
                   m_db.odu_ports[0]);

            for (int i = 1; i < 8; ++i)
            {
                writer.Write(",{0}",
                   m_db.odu_ports[i]);
            }
            // Hybrid databases annotate the first four entries as quattro inputs and the last four
            // as "p-p" pairs.
            if (isHQwb)
            {
                writer.Write("         ; {0},{1},{2},{3} quattro inputs A, ",
                        m_db.odu_ports[0], m_db.odu_ports[1], m_db.odu_ports[2], m_db.odu_ports[3]);



                for (int i = 4; i < 8; ++i)
                {
                    writer.Write(" {0}-{1}",
                        m_db.odu_ports[i], m_db.odu_ports[i]);
                    if (i < 7)
                        writer.Write(",");
                }


                writer.WriteLine(" wide band inputs");
            }
            else {

                writer.WriteLine("         ; map all the inputs to each of the ports");

            }

            writer.WriteLine();

            writer.WriteLine("[ODU_UB_CSS]                ; provide the list of user bands for fixed stacking, 50494, 50607 stacking mode");

            // All 32 user-band slots are scanned; only slots with a nonzero ubx value get a line,
            // and its annotation depends on device.Os and the device's bandwidth range.
            for (int i = 0; i < 32; ++i)
            {
                if (m_db.get_odu_ubx(i) != 0)
                {
                    String sss = Module1.txtOduUbCss(m_db, i);

                    writer.Write( "UB{0,-2}={1,-20}   ; freq(MHz)", (i + 1), sss);

                    if (device.Os == OS.ENTROPIC)
                        writer.Write(", group(2 to 6)");

                    if (device.Os == OS.BROADCOM)
                        writer.Write(", group(1 to 15)");

                    if (device.Os == OS.MXLLORNEREX)
                        writer.Write(", group(1)");


                    ver = " MHz), pin(dec)";
                    sss = ", bw(" + device.Range.BandwidthMin + " to " + device.Range.BandwidthMax + ver;
                    writer.Write(sss);


                    if (device.Os == OS.ENTROPIC)
                        writer.Write(", agc boost(-8192=-4dB, 0=0dB, 8192=+4dB)");


                    writer.WriteLine();
                }

            }

            writer.WriteLine();

            writer.WriteLine("[ODU_UB_ALIGN]              ; provide the list of user bands for alignment");
            for (int i = 0; i < 32; ++i)
            {
                // Alignment slots are listed when the low 21 bits of their align word are nonzero,
                // the same test configure uses.
                if ((m_db.get_odu_align(i) & 0x1FFFFF) != 0)
                {
                    String sss = Module1.txtOduUbAlign(m_db, i);

                    writer.WriteLine("UB{0,-2}={1,-16}       ; frequency(MHz) , AGC(0-automatic, >0 : fixed gain), bandwidth(MHz)",
                        (i + 1), sss);
                }

            }
            writer.WriteLine();
            writer.WriteLine("[ODU_FIXED_FREQ]");

            for (int i = 0; i < 32; ++i)
            {
                // A fixed-frequency line is written when the slot is in the default CSS mask or
                // has a nonzero freqx value.
                if (m_db.get_odu_css_default(i) || m_db.get_odu_freqx(i) != 0)
                {
                    String sss = Module1.txtOduFixedFreq(m_db, i);
                    writer.WriteLine("FREQ{0,-2}={1,-16}     ; satellite option, frequency, polarity : from option, polarity and bands are derived the IF", (i + 1), sss);
                }

            }
            writer.WriteLine();

            // Closing the writer flushes the text and closes the underlying file stream.
            writer.Close();
            GC.KeepAlive(this);

        }


		/// <summary>
		/// With a device the database is first rebuilt from it; with null the database is written
		/// as it stands.
		/// </summary>
		public virtual void ToBinFile(CDevice device,String filename)
		{

			if(device!=null){
				prepare(device);

				// Creates or truncates the file and writes the serialized database.
				BinaryWriter  fs =new BinaryWriter(File.Open(filename,FileMode.Create));
				fs.Write(m_db.serialize()); 
				fs.Close();
			}
			else
			{
				BinaryWriter  fs =new BinaryWriter(File.Open(filename,FileMode.Create));
				fs.Write(m_db.serialize()); 
				fs.Close();
			}

		}




		public virtual void ToDsqFile(CDevice device,String filename)
		{
			// Rebuilds the database, then serializes and GZIP-compresses it into a request.
			prepare(device);

			CRequest req=CDeviceWriter.Config(COMPRESSION.GZIP, m_db.serialize());

			if(req!=null)
			{
				CFilter pp= req.Filter;
				// Each filter in the request's linked chain contributes one line holding its send
				// buffer; a null request writes no file.
				StreamWriter fp = new StreamWriter(filename);
				while(pp!=null)

				{
					fp.WriteLine( pp.SendBuffer);

					pp=pp.Next;
				}

				fp.Close();
			}

		}

		public virtual void ToLnbFile(CDevice device, String filename)
		{

			// The text form is written to a temporary path from createTempFileName and deleted after the update
			// file is built. A null path or a cancelled DLNB dialog aborts without writing
			// anything.
			String  strFile = Module1.createTempFileName();
			if (strFile == null)
			{
				GC.KeepAlive(this);
				return;
			}

			CfgFileData cfgData = new CfgFileData();

			// The DLNB object is created once and kept, so values entered in the dialog carry over
			// to the next call.
			if(m_dlnb==null){
				
				m_dlnb= new DLNB();
			}

			if(!DLNBDlg.ShowModalDialog(m_dlnb))
			{
				GC.KeepAlive(this);	
				return;
			}

			// Writing the text dump also runs prepare, so the serialize call that follows captures
			// the device's current state.
			ToTxtFile(device,  strFile);
			cfgData.data = m_db.serialize();
			m_dlnb.os = device.Os;
			// The device's signal level is stored with the DLNB settings before the update file is
			// generated.
			float signalLevelX10 = device.signalLevel();
			m_dlnb.signalLevel = signalLevelX10;

			// Builds the update file at the requested path from the DLNB settings and the
			// serialized database.
			ParseLib.genDlnbFile( filename,m_dlnb, cfgData.data );

			// Removes the temporary text dump once the update file has been generated.
			if (strFile != null)
			{
				String  ver = strFile;

				if(ver !=null){

					File.Delete(strFile);

				}

			}
			GC.KeepAlive(this);	



		}
		public virtual CRequest ToDsq(CDevice device, String name)
		{

			// The name is applied after prepare and, through the Name setter, only if it has at
			// most 12 characters.
			prepare(device);

			if(name != null)
			  Name = name;
			return CDeviceWriter.Config(COMPRESSION.GZIP, m_db.serialize());
	}
		/// <summary>
		/// transform to bytes
		/// </summary>
		public virtual int[] ToArray()
		{
			// Uses the explicit conversion from the parsed database to an int array.
			return (int[])m_db;
		}

		/// <summary>
		/// compares 2 databases
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool compare(CDevice device,   int[] refDB)
		{
			// Rebuilds the database from the device first, so refDB is compared against the
			// device's current state.
			prepare(device);
			return IntBuffer.Compare(refDB, (int[])m_db);
		}


		/// <summary>
		/// get user bands from database
		/// 
		/// </summary>
		/// <param name="standart">0 - 50494
		///  1 - 50607
		///  2 - default css
		/// </param>
		public decimal[] getUserbandsFreqs(int standart, byte port)
		{
			// Filler value for slots that the band mask excludes.
			int Def_Userband_Freq ;
			Def_Userband_Freq=0;
			uint i,cnt=0,bandMask=0xFFFFFFFF,userbands =0;

			// The group defaults to user band 0's group.
			int grp = m_db.get_odu_ubx_group(0);

			// For port 1 the group becomes the first one that differs from band 0's; if all 32
			// bands share a group it stays unchanged.
			if(port == 1)
			{
				i=0;
				do{
					if(grp !=m_db.get_odu_ubx_group((int)i))
					{
						grp =m_db.get_odu_ubx_group((int)i);
						break;
					}
				}while(++i<32);

				
			}

			// standart picks the user-band mask; 1 also applies the CSS mapping when set, 3 takes
			// all bands with the fixed mask 0x7FFCA08 and alignment frequencies, and any other
			// value leaves userbands 0 so every slot stays 0.
			switch(standart)
			{
			case 0: userbands= (uint)m_db.odu_css_50494;
					break;
			case 1:
				userbands = (uint)m_db.odu_css_50607;
				if(m_db.odu_css_mask != 0)
				    bandMask = (uint)m_db.odu_css_mask;
				break;
			case 2:
				userbands = (uint)m_db.odu_css_default;	
				break;
			case 3:
				userbands=0xFFFFFFFF;
				bandMask = 0x7FFCA08;
				break;
			}
			// The result always has 32 slots; slots not filled stay 0.
			decimal[] ret =new decimal[32];

			cnt =0;
			i=0;
			do{
				// Only bands in the chosen group advance cnt; a band fills slot cnt when its bit
				// is in userbands and bit cnt is in bandMask. E.g. standard 0, mask 0b101 and one
				// group: slot 0 gets band 0, slot 1 stays 0, slot 2 gets band 2.
				if(grp == m_db.get_odu_ubx_group((int)i))
				{	if(((1<<(int)i)&userbands)!=0 &&((1<<(int)cnt)&bandMask)!=0 )
					{
						ret[cnt] = m_db.get_odu_ubx_freq((int)i);
						if(standart == 3)
							ret[cnt] = m_db.get_odu_align_freq((int)i);
					}
					else if(bandMask != 0xFFFFFFFF)
					    ret[cnt]=Def_Userband_Freq;


					cnt++;
		
				}
		
			}while(++i<32);


			
			return ret;



		}
	
/// <summary>
/// Rebuilds the database from the device: header fields first, then the CSS masks and per-slot
/// tables are cleared and refilled from the Align, SatCR, Dynamic and Fixed tables in that order,
/// so later tables overwrite fields at the same index.
/// </summary>
private  void prepare(CDevice dev)
	{       int SATCR_MIN_FREQ_MHZ = 300;
			int i;
		CDevChannel ch= dev.Channel;
		DB_DEV_Config cfg;
			// The current channel config supplies the CSS map when remap is on.
			CDevChannel.Config config=dev.CurrentChannelConfig;

			uint runtime = dev.RuntimeCfg;
			m_db.odu_ver = runtime;
			m_db.odu_boot_legacy_mode = dev.Config.Legacy ;
			m_db.odu_boot_diseqc_mask = dev.DiseqcMask ;
			m_db.odu_boot_output_mask = dev.OutputMask ;
			m_db.odu_stblo = dev.Range.Lo ;





			// The CSS mapping is cleared and set again only when remap is on and a current config
			// exists.
			m_db.odu_css_mask = 0;
			m_db.dlnb_db_up_allowed = dev.Config.Dlnb ;
			{
			DLNB_Status status = dev.Config.DlnbStatus ;
			m_db.dlnb_versionid = status.VersionID ;
			m_db.dlnb_updated_once = status.UpdatedOnce ;
			m_db.dlnb_hwid = status.HWID ;
			}
			m_db.odu_boot_dac_atten = dev.DacAttenuation!=null ? dev.DacAttenuation.get() : 0;
			m_db.power_threshold = dev.PowerThreshold!=null ? dev.PowerThreshold.get() : 0 ;
			if(dev.Config.Remap && (object)config != null){
				m_db.odu_css_mask=(int)config.map;

			}
			if(dev.Config.Input!=0)		//update only if explicitly requesting update
			{
				DevInput inlo=dev.LOFs ;
				Module1.writeInput(m_db, dev.Config, inlo);
			}
			// All three user-band masks and the per-slot align, ubx and freqx words are zeroed so
			// that entries no longer available leave nothing behind.
			m_db.odu_css_default = 0;
			m_db.odu_css_50494 = 0;
			m_db.odu_css_50607 = 0;

			{
				for (i = 0; i < ch.Align.cfg.Length; ++i)
				{
                    m_db.set_odu_align(i, 0);
				}


				for (i = 0; i < ch.Dynamic.cfg.Length; ++i)
				{
					m_db.set_odu_ubx(i, 0);

				}

				for (i = 0; i < ch.Fixed.cfg.Length; ++i)
				{
					m_db.set_odu_freqx(i, 0);
				}

			}
			 for (i = 0; i < ch.Align.cfg.Length; ++i)
			 {
				 cfg = ch.Align.cfg[i];
				 if(cfg.Available == false)
					 continue;
				
					// An alignment entry sets its default-CSS bit only when the persistent_css
					// flag, taken from the database as loaded, is set.
					m_db.set_odu_css_default(i , m_db.odu_boot_persistent_css?true : false);
				    m_db.set_odu_align_freq(i, cfg.Frequency );
					    
				   // A raw AGC is written only when the entry's AGC is not marked valid, mirroring
				   // how configure reads alignment AGC back.
				   if(!cfg.AgcValid( ))
				   {
					   m_db.set_odu_align_agc_gain(i,  cfg.rawAGC() );
					   m_db.set_odu_align_agc_variable(i,false);
				   }
					
					m_db.set_odu_align_bandwidth(i,  cfg.Bandwidth );
				
					// The band LO for the entry is taken from dev.Range indexed by its
					// transponder.
					m_db.set_odu_freqx(i, cfg.Position, cfg.Polarization,
					   dev.Range[(int)cfg.Transponder],   cfg.Transponder );


			 }
			// SatCR frequencies and bandwidths are written only when SatCR support is on; they
			// overwrite the alignment values at the same index.
			if(dev.Config.SupportSky){

				for (i = 0; i < ch.SatCR.cfg.Length; ++i)
					{
					
					cfg =(ch.SatCR.cfg)[i];

				  // Cloned SatCR entries are skipped because they mirror user bands instead of
				  // holding their own alignment slot.
				  if(cfg.Available == false || cfg.Cloned == true)
					 continue;
			
				  m_db.set_odu_align_freq(i, cfg.Frequency );
					m_db.set_odu_align_bandwidth(i,  cfg.Bandwidth );
					
				}
			}
		


			for (i = 0; i < ch.Dynamic.cfg.Length; ++i)
			{   
				cfg = ch.Dynamic.cfg[i];

				// Dynamic entries are written only in DYNAMIC mode.
				if(cfg.Available==false || dev.Config.Mode!=CDevChannel.MODE.DYNAMIC)
					  continue;
					
				// Bit 1 of the standard value sets the 494 flag and bit 0 sets the 607 flag.
				m_db.set_odu_css_50494(i ,(((byte)cfg._Standard &2)>>1)!=0 ? true : false );
				m_db.set_odu_css_50607(i ,(((byte)cfg._Standard &1)!=0) ? true:false);
				m_db.set_odu_ubx_freq(i, cfg.Frequency);
				m_db.set_odu_ubx_group(i,cfg.Group);
				m_db.set_odu_ubx_bandwidth(i, cfg.Bandwidth);
				m_db.set_odu_ubx_pin(i, cfg.Pin);
				if (cfg.AgcValid())
				{
					m_db.set_odu_align_agc_value(i, cfg.rawAGC());
									
					// The variable-AGC flag is set only when AgcBit20 is set and the slot's
					// alignment frequency is not exactly 300.
					if(!cfg.AgcBit20() || m_db.get_odu_align_freq(i) == SATCR_MIN_FREQ_MHZ)
						m_db.set_odu_align_agc_variable(i, false);
					else
						m_db.set_odu_align_agc_variable(i,true);
				}

			}

			for (i = 0; i < ch.Fixed.cfg.Length; ++i)
			{
				cfg = ch.Fixed.cfg[i];

				if(cfg.Available==false)
					continue;
				   

				// Every available fixed entry sets its default-CSS bit; its user-band fields are
				// written only outside DYNAMIC mode, so in DYNAMIC mode the dynamic table's values
				// at that index are kept.
				m_db.set_odu_css_default(i , true);
				if(dev.Config.Mode != CDevChannel.MODE.DYNAMIC)
				{

					m_db.set_odu_ubx_freq(i, cfg.Frequency);
					m_db.set_odu_ubx_group(i,cfg.Group);
					m_db.set_odu_ubx_bandwidth(i,cfg.Bandwidth);
					m_db.set_odu_ubx_pin(i,cfg.Pin);
				}
				if (cfg.AgcValid())
				{
					if(dev.Config.Mode != CDevChannel.MODE.DYNAMIC)
					{
						m_db.set_odu_align_agc_value(i, cfg.rawAGC());
					    if(!cfg.AgcBit20() || m_db.get_odu_align_freq(i) == SATCR_MIN_FREQ_MHZ)
							m_db.set_odu_align_agc_variable(i, false);
					     else
						    m_db.set_odu_align_agc_variable(i,true);
				    }
				}

				// Fixed entries always write their freqx word, using the band LO at their
				// transponder index.
				m_db.set_odu_freqx(i, cfg.Position, cfg.Polarization,
					dev.Range[(int)cfg.Transponder],   cfg.Transponder );

			}



			



		// The fixed-CSS boot flag follows the mode, the way configure() reads it back.
		m_db.odu_boot_fixed_css= (dev.Config.Mode == CDevChannel.MODE.FIXED);
		GC.KeepAlive(this);	


	}
/// <summary>
/// Combines the hybrid LO test, the port map and the sat_cd flag into the device's input type.
/// </summary>
public CDevConfig.INPUT getInput()
{
	byte hybrid= (byte)(isHybridQWB()?1:0) ;

	int[] p=m_db.odu_ports;

	byte dual=  (byte)(m_db.odu_boot_sat_cd?1:0 );
	
		
	return CDevConfig.getInputPort( hybrid!=0, p, dual!=0) ;



}

}

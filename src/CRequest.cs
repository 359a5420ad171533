/*
 * Describes one unit of work for a programmer or device as a node in a singly linked chain. Each
 * CRequest carries a TYPE, optional payload fields and an m_next link, and callers build chains
 * with the array constructor or pushBack. Filters attached to a request form their own list
 * through CFilter.Next, which pushFront, getLastFilter and addFlagForFilters walk. The
 * continue-on-error flag and the Done callback belong to each node separately, and ToString gives
 * a display label for each type.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Collections.Generic;


public class CRequest
{
	/// <summary>
	/// Sub-command carried by CMQTTRequest, whose type is PROGRAMMER_MQTT_CMD.
	/// </summary>
	public enum MQTT_CMD
	{
	    MQTT_DETECTION,
		MQTT_CONNECT_BROKER,
        MQTT_CONNECT,
	    MQTT_DISCONNECT
         
	}

	/// <summary>
	/// Sub-command carried by CBTRequest, whose type is PROGRAMMER_BT_CMD.
	/// </summary>
	public enum BT_CMD
	{
		BT_SCAN_START,
		BT_SCAN_STOP,
        BT_CONNECT,
		BT_DISCONNECT
	}

	/// <summary>
	/// Selects what a node asks for; ToString maps most members to a display label and falls back
	/// to the enum name for the rest.
	/// </summary>
	public enum TYPE
	{
		EXIT, 
				 
		LIST, 
				 
		PROGRAMMER_DETECTION,
        PROGRAMMER_DETECTION_BT,
        PROGRAMMER_MQTT_CMD,
        PROGRAMMER_BT_CMD,
		PROGRAMMER_STATUS, 
				 
		PROGRAMMER_TIMINGS, 
				 
		PROGRAMMER_ENTER_PROG, 
				 
		PROGRAMMER_LEAVE_PROG, 
				 
		PROGRAMMER_SEND_FRAME, 
				 
		PROGRAMMER_LOAD, 
				 
		PROGRAMMER_FW_UPDATE, 
				 
		PROGRAMMER_DSQ_UPDATE, 
				 
		PROGRAMMER_REBOOT, 
				 
		DEVICE_RESET, 
				 
		DEVICE_SEND_FRAME, 
				 
		DEVICE_PROBE, 
				 
		DEVICE_FAST_PROBE, 
				 
		DEVICE_LOAD, 
				 
		DEVICE_DUMP, 
				 
		DEVICE_READ_SECTOR, 
				 
		DEVICE_WRITE_SECTOR, 
				 
		SELFTEST_BURNIN, 
				 
		SELFTEST_LTL, 
				 
		SELFTEST_SPECTRUM, 
				 
		SELFTEST_LOGGER, 
				 
		SELFTEST_CLEAR_LOGGER,
		SCRIPT,

		SNIFFER_TASK,
		TERMINAL_TASK
	}

	private TYPE m_type;
	/// <summary>
	/// Callback taking a CRequest; CRequestList.setDoneAction assigns it to the last node of a
	/// chain, or to the list head when the chain is empty.
	/// </summary>
	public Action<CRequest> Done;
	public Action<CLongTermLog> LongTermLog;
	/// <summary>
	/// The payload slots below are plain public fields; which ones matter depends on m_type, and
	/// the constructors fill in at most Filter or BurnIn.
	/// </summary>
	public CVersion.Probe Probe;
	public CDevice[] Devices;
	public CPic.Status Status;
	public uint[] Timings;
	public byte[] sectorData;
	public uint numOfSectors;
	public CFilter Filter;
	public CBurnIn BurnIn;
	public CSpectrum Spectrum;
	public String Filename;
	public uint ProgFirmware;
	public int ResultCode;
	/// <summary>
	/// Next node in the chain; null marks the tail.
	/// </summary>
	protected CRequest m_next;
	protected bool m_continueOnError = false;

	/// <summary>
	/// Builds a LIST head whose chain joins the given requests end to end. m_next points at the
	/// first one; then, for each element, the loop walks to the tail of that element's own chain
	/// and links the next element there. For [A, B], where A already chains to A2, the result is
	/// head → A → A2 → B. An empty array throws at requests[0].
	/// </summary>
	public CRequest(CRequest[] requests)
	{
		ResultCode = 0;
		m_type= TYPE.LIST; 
		m_continueOnError= false;
		m_next = requests[ 0 ];
		
		for ( int i = 0 ; i < requests.Length - 1; ++i )
		{
			var it = requests[i];
			while ( it.m_next != null ) it = it.m_next;
			it.m_next = requests[i + 1];
		}
	}
	public CRequest(CBurnIn burnIn)
	{
		ProgFirmware = 0;
		ResultCode = 0;
		m_type= TYPE.SELFTEST_BURNIN;
		m_next = null;
		m_continueOnError = false;
		BurnIn = burnIn;
	}
	/// <summary>
	/// Links the filters through CFilter.Next in array order, keeps the first as Filter and cuts
	/// off anything the last one pointed to. For [f1, f2, f3], Filter becomes f1 → f2 → f3 → null.
	/// An empty array throws.
	/// </summary>
	public CRequest(CFilter[] filters)
	{
		ProgFirmware = 0;
		ResultCode = 0;
		m_type= TYPE.DEVICE_SEND_FRAME;
		m_next = null;
		m_continueOnError = false;
		Filter = filters[0];
		
		for ( int i = 0 ;i < filters.Length - 1; ++i )
		{
			filters[i].Next = filters[i + 1];
		}
		filters[filters.Length - 1].Next = null;
	}
	/// <summary>
	/// Same as the single-filter constructor, but the continue-on-error flag comes from the caller.
	/// </summary>
	public CRequest(CFilter filter, bool continueOnError)
	{
		ProgFirmware = 0;
		ResultCode = 0;
		m_type= TYPE.DEVICE_SEND_FRAME;
		m_next = null;
		m_continueOnError = continueOnError;
		Filter = filter;
	}
	public CRequest(CFilter filter)
	{
		ProgFirmware = 0;
		ResultCode = 0;
		m_type= TYPE.DEVICE_SEND_FRAME;
		m_next = null;
		m_continueOnError = false;
		Filter = filter;
	}
	public CRequest(TYPE type, bool contOnError)
	{
		ProgFirmware = 0;
		ResultCode = 0;
		m_type = type;
		m_next = null;
		m_continueOnError = contOnError;
	}
	public CRequest(TYPE type)
	{
		ProgFirmware = 0;
		ResultCode = 0;
		m_type = type;
		m_next = null;
		m_continueOnError = false;
	}

	public TYPE Type
	{
		get
		{
			return m_type;
		}
	}

	public CRequest Next
	{
		get
		{
			return m_next;
		}
	}

	/// <summary>
	/// MarshalAs U1 makes the bool cross to unmanaged callers as a single byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContinueOnError()
	{
		return m_continueOnError;
	}

	/// <summary>
	/// Break and Continue overwrite the flag that ContinueOnError reports, so a request's policy
	/// can change after construction.
	/// </summary>
	public void Break()
	{
		m_continueOnError = false;
	}

	public void Continue()
	{
		m_continueOnError = true;
	}

	/// <summary>
	/// When this node is the tail, walks its own filter list and returns the last filter, or null
	/// if Filter is null. Otherwise it walks to the chain's tail and returns that node's last
	/// filter, so filters on this node and on any middle nodes are not consulted.
	/// </summary>
	public CFilter getLastFilter()
	{
		CFilter ret;
		
		if ( m_next == null )
		for ( ret = Filter ; ret != null; ret = ret.Next )
		{
			if ( ret.Next == null ) break;
		}
		else
		{
			CRequest it1;
			var it = m_next;
			while ( it.m_next != null ) 
			{
				it1 = it;
				it = it1.m_next;
			}
			ret = it.getLastFilter();
		}
		return ret;
	}

	/// <summary>
	/// Appends elem after the current tail. Any nodes already chained after elem come along, so
	/// pushing a chain splices in all of it.
	/// </summary>
	public void pushBack( CRequest elem )
	{
		if ( m_next == null ) m_next = elem;
		else
		{
			CRequest it1;
			for ( it1 = m_next ; it1.m_next != null ; it1 = it1.m_next )
			{
			}
			it1.m_next = elem;
		}
	}

	/// <summary>
	/// Recurses down the chain, passing f to addFlagForAll on every node that has a filter; a chain
	/// of n nodes recurses n levels deep.
	/// </summary>
	public void addFlagForFilters( uint f )
	{
		if ( Filter != null ) Filter.addFlagForAll( f );
		if ( m_next != null ) m_next.addFlagForFilters( f );
	}

	/// <summary>
	/// Prepends filter to this node's filter list. When the list is empty, filter becomes the list
	/// without its Next being cleared, so anything it already points to stays attached.
	/// </summary>
	public void pushFront( CFilter filter )
	{
		if ( Filter != null )
		{
			filter.Next = Filter;
			Filter = filter;
		}
		else Filter = filter;
	}

	/// <summary>
	/// PROGRAMMER_SEND_FRAME and DEVICE_SEND_FRAME share one label; types with no case here, such
	/// as SCRIPT or TERMINAL_TASK, fall through to the enum name.
	/// </summary>
	public override string ToString() 
	{ 
		switch ( m_type )
		{
		case TYPE.EXIT:
			return "Exit";
		case TYPE.LIST:
			return "List";
		case TYPE.PROGRAMMER_DETECTION:
			return "USB Detection";
        case TYPE.PROGRAMMER_DETECTION_BT:
            return "BT Detection";
        case TYPE.PROGRAMMER_MQTT_CMD:
            return "MQTT Command";
        case TYPE.PROGRAMMER_BT_CMD:
            return "BT Command";
		case TYPE.PROGRAMMER_STATUS:
			return "Programmer Status";
		case TYPE.PROGRAMMER_TIMINGS:
			return "Programmer Timings";
		case TYPE.PROGRAMMER_ENTER_PROG:
			return "Enter prog mode";
		case TYPE.PROGRAMMER_LEAVE_PROG:
			return "Exit prog mode";
		case TYPE.PROGRAMMER_SEND_FRAME:
			return "Sending DiSEqC Frame";
		case TYPE.PROGRAMMER_LOAD:
			return "Loading from Programmer";
		case TYPE.PROGRAMMER_FW_UPDATE:
			return "Updating firmware of Programmer";
		case TYPE.PROGRAMMER_DSQ_UPDATE:
			return "Sending DiSEqC file";
		case TYPE.DEVICE_RESET:
			return "Restarting Device";
		case TYPE.DEVICE_SEND_FRAME:
			return "Sending DiSEqC Frame";
		case TYPE.DEVICE_PROBE:
			return "Device Identification";
		case TYPE.DEVICE_FAST_PROBE:
			return "Device Identification (fast)";
		case TYPE.DEVICE_LOAD:
			return "Loading from Device";
		case TYPE.DEVICE_DUMP:
			return "Dump Device";
		case TYPE.DEVICE_WRITE_SECTOR:
			return "Writing Device";
		case TYPE.SELFTEST_BURNIN:
			return "Reading Burn In data";
		case TYPE.SELFTEST_LTL:
			return "Reading Long Term Log";
		case TYPE.SELFTEST_SPECTRUM:
			return "Reading Spectrum Capture";
		case TYPE.SELFTEST_LOGGER:
			return "Reading Log";
		case TYPE.SELFTEST_CLEAR_LOGGER:
			return "Clear Log";
		}
		return m_type.ToString();
	}

	/// <summary>
	/// Returns the last node after this one, or null when this node has no successor; it never
	/// returns this node itself. CRequestList uses it to decide where setDoneAction puts the
	/// callback.
	/// </summary>
	protected CRequest back() 
	{
		CRequest ret, it;
		if ( m_next == null ) return null;
		
		ret = m_next;
		
		for ( it = ret.m_next ; it != null; it = ret.m_next )
		{
			ret = it;
		}
		return ret;
	}
}

/*
 * Specialized requests built on CRequest: each subclass fixes its TYPE through the base
 * constructor and adds the payload that type needs. CRequestList is an empty LIST head that grows
 * through pushBack. It can wrap a configuration request in enter and leave programming-mode steps,
 * and it attaches a Done callback to whichever node ends up last.
 */
using System;
using System.Collections.Concurrent;


internal class CRequestList : CRequest
{
	public CRequestList( )
	:
	base(CRequest.TYPE.LIST)
	{
	}

	/// <summary>
	/// Call this after the chain is complete, because a later pushBack adds nodes past the one
	/// holding Done.
	/// </summary>
	public void setDoneAction( Action<CRequest> done )
	{
		var it = back();
		if ( it == null ) Done = done;
		else it.Done = done;
	}

	/// <summary>
	/// Appends ENTER_PROG, then cfg with any nodes chained after it, then LEAVE_PROG, so the leave
	/// step follows cfg's own tail.
	/// </summary>
	public void createProgRequest( CRequest cfg )
	{
		pushBack( new CRequest( CRequest.TYPE.PROGRAMMER_ENTER_PROG ) );
		pushBack( cfg );
		pushBack( new CRequest( CRequest.TYPE.PROGRAMMER_LEAVE_PROG ) );
	}
}

internal class CProgDetectRequest : CRequest
{
	public USB_EVENT usbEvent;

	public CProgDetectRequest( USB_EVENT e )
	:
	base(CRequest.TYPE.PROGRAMMER_DETECTION)
    {
        usbEvent = e;
    }
}

internal class CBTRequest : CRequest
{
    public CRequest.BT_CMD cmd;
    public ulong adr;
    public bool conUSB;

    /// <summary>
    /// An address alone means a connect command.
    /// </summary>
    public CBTRequest(ulong a)
        :
        base(TYPE.PROGRAMMER_BT_CMD) {
            cmd = CRequest.BT_CMD.BT_CONNECT;
            adr = a;
    }

    public CBTRequest(BT_CMD c)
           :
           base(TYPE.PROGRAMMER_BT_CMD) {
            cmd = c;
    }
    
   
    /// <summary>
    /// BT_SCAN_STOP has no label here and falls back to its enum name.
    /// </summary>
    public override string ToString()
    {
        switch (cmd)
        {
            case CRequest.BT_CMD.BT_SCAN_START:
                return "BT: Scanning";
            case CRequest.BT_CMD.BT_CONNECT:
                return "BT: Connecting";
            case CRequest.BT_CMD.BT_DISCONNECT:
                return "BT: Disconnecting";
            
            
        }
        return cmd.ToString();
    }
}
internal class CMQTTRequest : CRequest
{
    public CRequest.MQTT_CMD cmd;
    public String strParam;
    public bool conUSB;
    

    public CMQTTRequest(MQTT_CMD c)
        :
        base(TYPE.PROGRAMMER_MQTT_CMD)
    {
        cmd = c;
    }

}

internal class CFwUpdateRequest : CRequest
{
    public byte[] m_data;

	public CFwUpdateRequest( byte[] data )
	:
	base(CRequest.TYPE.PROGRAMMER_FW_UPDATE)
    {
        m_data = data;
    }
}

internal class CTerminalRequest : CRequest {

    public Action<byte[]> OnDataReceived;
    public ConcurrentQueue<CFilter> queue;
    public CFilter byeByeMsg;
    /// <summary>
    /// Created with continue-on-error set. The ConcurrentQueue allows filters to be enqueued and
    /// dequeued from different threads without extra locking.
    /// </summary>
    public CTerminalRequest( ) 
    : 
    base(CRequest.TYPE.TERMINAL_TASK, true)
    {
        queue = new ConcurrentQueue<CFilter>();
    }
        
}

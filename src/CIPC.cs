using System.Collections.Concurrent;

/// <summary>
/// Request queue between the screens and the worker thread. Request waits briefly and returns null
/// when nothing is queued, so the worker can do its idle work; isExit turns true once an EXIT
/// request has been posted.
/// </summary>
public class CIPC
{
	private BlockingCollection<CRequest> m_queue;
	private volatile bool m_exit;

	public CIPC()
	{
		m_queue = new BlockingCollection<CRequest>();
		m_exit = false;
	}

	public void post(CRequest req)
	{
		if (req.Type == CRequest.TYPE.EXIT)
		{
			m_exit = true;
		}
		m_queue.Add(req);
	}

	public CRequest Request
	{
		get
		{
			CRequest req;
			return m_queue.TryTake(out req, 100) ? req : null;
		}
	}

	public bool isExit()
	{
		return m_exit;
	}
}

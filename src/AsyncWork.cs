/// <summary>
/// Base for tracked async operations. Construction registers the item with the manager, and
/// OnFinish releases the connected semaphore, if any, before calling listeners. Connect moves the
/// item from its previous semaphore to the new one, which keeps both counts balanced.
/// </summary>
public abstract class AsyncWork
{
	bool m_isCanceled;
	bool m_isFailed;

	public delegate void onFinishEvent(AsyncWork self);
	
	public event onFinishEvent m_onFinishListeners;

	protected AsyncSemaphore m_semaphore;

	public AsyncWork()
	{
		AsyncMgr.Instance.Add(this);
	}

	public abstract float		progress { get; }
	
	public bool		isCanceled { get { return m_isCanceled; } set { m_isCanceled = value; } }
	
	public bool 	isFailed { get { return m_isFailed; } set { m_isFailed = value; } }

	public abstract bool  		isDone { get; }
	
	public void Connect( AsyncSemaphore sem )
	{
		if( m_semaphore != null )
		{
			m_semaphore.Down();
		}
		m_semaphore = sem;
		m_semaphore.Up();
	}

	public void OnFinish()
	{
		if( m_semaphore != null )
		{
			m_semaphore.Down();
		}

		if( m_onFinishListeners != null )
		{
			m_onFinishListeners( this );
		}
	}
}

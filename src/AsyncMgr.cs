/*
 * Singleton component that owns the list of pending async work. Each work item adds itself when
 * constructed, and Update calls OnFinish on finished items and then drops them. The manager can
 * also hold back a coroutine until a semaphore drains, or cancel all work at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AsyncMgr : MonoSingleton<AsyncMgr>
{
	protected List< AsyncWork > m_asyncWork = new List< AsyncWork >();

	public List< AsyncWork > GetAsyncWork()
	{
		return m_asyncWork;
	}

	public void Add( AsyncWork work )
	{
		m_asyncWork.Add(work);
	}
    
    protected IEnumerator CoWaitFlushPush(IEnumerator routine, AsyncSemaphore sem) {

		// Waits frame by frame until every work item connected to sem has finished. The new
		// coroutine then raises the count again through Connect.
		while( sem.Counter > 0 )
		{
			yield return null;
		}
		AsyncCoroutine co = new AsyncCoroutine( routine );

		co.Connect( sem );
	}

    public void YieldAndWaitStartCoroutine(IEnumerator routine, AsyncSemaphore sem) {
        StartCoroutine(CoWaitFlushPush(routine,sem));
    }

    [ContextMenu("Stop All Work")]
    public new void StopAllCoroutines()
    {
        // Stops coroutines that work items started on this manager, then marks each item canceled
        // and finishes it so semaphores and listeners are released.
        base.StopAllCoroutines();
        for (int iAsync = 0; iAsync < m_asyncWork.Count; ++iAsync)
        {
            AsyncWork curWork = m_asyncWork[iAsync];
            curWork.isCanceled = true;
            curWork.OnFinish();
        }
        m_asyncWork.Clear();
    }

	void Update()
	{
		for( int iFinish = 0; iFinish < m_asyncWork.Count; ++iFinish )
		{
			AsyncWork curWork = m_asyncWork[iFinish];
			if( curWork.isDone )
			{
				curWork.OnFinish();
			}
		}
		// Removal is a separate pass after notification, so the index loop above never skips an
		// item.
		m_asyncWork.RemoveAll( (x)=> { return x.isDone; } );
	}
}

/*
 * Wraps a coroutine as tracked async work. The constructor starts it on the manager, and a wrapper
 * coroutine clears the running flag when it ends, which moves progress from 0 to 1.
 */
using UnityEngine;
using System.Collections;


public class AsyncCoroutine : AsyncWork
{
	bool m_isRunning;

	public AsyncCoroutine( IEnumerator routine ) : base()
	{
		m_isRunning = true;
		AsyncMgr.Instance.StartCoroutine(CoWaitCoroutine(routine));
	}
	
	public override float progress { get { return m_isRunning ? 0f : 1f; } }
	
	public override bool isDone { get { return !m_isRunning; } }

        protected IEnumerator CoWaitCoroutine( IEnumerator routine )
        {
                yield return AsyncMgr.Instance.StartCoroutine(routine);
                m_isRunning = false;
        }
}

/*
 * Tracks a WWW request as async work. Progress is the larger of download and upload progress, and
 * completion is read from the request itself.
 */
using UnityEngine;
using System;
using System.Collections;

public class AsyncWWW : AsyncWork
{
	public  WWW  m_www;

	public AsyncWWW( WWW www ) : base()
	{
		m_www = www;
		AsyncMgr.Instance.StartCoroutine(CoWaitWWW(www));
	}
	
	public override float progress { get { return Math.Max(m_www.progress,m_www.uploadProgress); } }
	
	public override bool isDone { get { return m_www.isDone; } }

	protected static IEnumerator CoWaitWWW(WWW www)
	{
		yield return www;
	}
}

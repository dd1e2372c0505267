/*
 * Abstract base for asset download back ends. A lazily created shared instance exposes a read-only
 * status while its CoUpdate coroutine runs, and CreateAssetURL turns a bundle entry into its
 * download address.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityObj = UnityEngine.Object;
using UnityGObj = UnityEngine.GameObject;

public abstract class CDNBase
{
	public enum StatusType
	{
		Idle = 0,
		CheckingForUpdates,
		DownloadingUpdates,
	}
	
	protected StatusType	m_status;
	
	public abstract string CreateAssetURL(string bundlePath, JSONFileSystemSubDocument doc);
	public abstract IEnumerator	CoUpdate();




	
	static CDNBase	m_current = null;
	/// <summary>
	/// The first read creates a CDNAwsS3 unless the setter assigned one earlier; assigning null
	/// makes the next read create a fresh CDNAwsS3.
	/// </summary>
	public static CDNBase Current { get { if(m_current == null) m_current = new CDNAwsS3(); return m_current; }	// lazy init
									set { m_current = value; } }
	
	public StatusType	Status		{ get { return m_status; } }
	
	protected CDNBase() { }
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Mark the code base protocol level.
/// Info: Protocol interface defines how to communicate with others.
/// </summary>
public class EventArguments
{

}

/// <summary>
/// Info: process Button GUI Event.
/// </summary>
public class ButtonArguments : EventArguments
{
    public string m_buttonName;
}
/// <summary>
/// Info: from one scene to another will use this to show message.
/// </summary>
public class MenuSwitchArguments : EventArguments
{
    public string m_loadingScene;
    public string m_warningMsg;
}
#region EventCenter
/// <summary>
/// Event manager.
/// </summary>
public class EventCenter : MonoSingleton<EventCenter>
{
	// Stored messages and parameters
	List<string> m_messageQueue;
	List<EventArguments> m_messageArgs;
	
	public delegate void ProcessDelegate( EventArguments args );
	Dictionary<string, ProcessDelegate> m_callbackDelegates;
	
	// For cut scene IInput replace when we need to 
	Dictionary<string, ProcessDelegate> m_callbackDelegatesSave;

    protected override void Awake()
    {
        base.Awake();
        m_callbackDelegates = new Dictionary<string, ProcessDelegate>();
        m_messageQueue = new List<string>();
        m_messageArgs = new List<EventArguments>();
    }

    private void Update()
    {
        // Walks backwards so removals by DelMsg do not shift entries still to be visited.
        for (int i = m_messageQueue.Count - 1; i >= 0; --i)
        {
            ProcessDelegate pd;
            if (m_callbackDelegates.TryGetValue(m_messageQueue[i], out pd))
            {
                pd(m_messageArgs[i]);
            }
            // The message is dropped whether or not a handler was registered; unhandled messages
            // are not kept for later.
            DelMsg(m_messageQueue[i]);
        }
    }

    /// <summary>
    /// Register Event.
    /// In the Scene Maganeger Start() Function when create a scene file instance, only need register
    /// Scene Event one time all game running.
    /// </summary>
    /// <param name="delegateKey">Delegate key.</param>
    /// <param name="callback">Callback.</param>
    public bool RegisterDelegate( string delegateKey, ProcessDelegate callback )
    {
        if (delegateKey == null || callback == null)
        {
            return false;
        }
        // Only one handler per key; a second registration is refused rather than replacing or
        // chaining.
        if (m_callbackDelegates.ContainsKey(delegateKey) == true)
        {
            return false;
        }
        m_callbackDelegates.Add(delegateKey, callback);
        return true;
    }

    /// <summary>
    /// De-Register Event.
    /// </summary>
    /// <param name="delegateKey">Delegate key.</param>
    public void UnRegisterDelegate( string delegateKey ) {
        m_callbackDelegates.Remove( delegateKey );
    }

    public void SaveAndClearDelegates()
    {
        // Only one saved set is kept; a second save before restore leaves the first saved set and
        // the current handlers unchanged.
        if (m_callbackDelegatesSave == null)
        {
            m_callbackDelegatesSave = m_callbackDelegates;
            m_callbackDelegates = new Dictionary<string, ProcessDelegate>();
        }
    }

    public void RestoreDelegates()
    {
        if (m_callbackDelegatesSave != null)
        {
            m_callbackDelegates = m_callbackDelegatesSave;
            m_callbackDelegatesSave = null;
        }
    }
    /// <summary>
    /// Sends the message and arguments to the queue.
    /// After update sees this, it checks to see if said message has a delegate registered.
    /// </summary>
    /// <param name="msgKey">Message key.</param>
    /// <param name="args">Arguments.</param>
    public void SendMsg( string msgKey, EventArguments args )
    {
        // A key already queued is ignored along with its new arguments, so the first sent
        // arguments win within a frame.
        if( m_messageQueue.Contains(msgKey) == true )
        {
            return;
        }
        m_messageQueue.Insert( m_messageQueue.Count, msgKey );
        m_messageArgs.Insert( m_messageArgs.Count, args );
    }

    private void DelMsg( string msgKey )
    {
        int index = m_messageQueue.IndexOf(msgKey);
        // Arguments are removed by the key's index so the two lists stay aligned; keys are unique
        // in the queue.
        m_messageArgs.RemoveAt(index);
        m_messageQueue.Remove(msgKey);
    }
}
#endregion EventCenter

/*
 * Queues text records and posts them one at a time through an Android Java HTTP client object.
 * Awake makes the first instance the shared one and builds a header from the device's network
 * address. AddRecord splices that header into each record and appends the result to the queue.
 * Update sends the head of the queue when no request is in flight, no wait is counting down and
 * hold is not set, running StartUp first if needed. onSuccess drops the sent record; onError keeps
 * it for a retry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BasicHTTPClientInterface : MonoBehaviour {
    private AndroidJavaObject BasicHttpClientAO;
    private AndroidJavaObject paramMap;
    private AndroidJavaObject httpResponse;
    private AndroidJavaObject asyncResponse;

    /// <summary>
    /// Static, so at most one post is in flight across all instances. A post sets it; either
    /// callback or StartUp clears it.
    /// </summary>
    static private bool connectionActive = false;
    static private bool startupCalled = false;
    private bool holdFlag = false;

	private string m_macAddress;
    private System.Uri baseUri;
    private List<string> recordQueue = new List<string>();

    /// <summary>
    /// Frames left before the next send attempt. onError sets it to 30, so at 60 frames per second
    /// a failed record is retried about half a second later.
    /// </summary>
    private int wait = 0;
    private string sessionID = string.Empty;
    private string recordHeader = string.Empty;

    private static BasicHTTPClientInterface mInstance = null;


    public static BasicHTTPClientInterface GetInstance()
    {
        return mInstance;
    }

    public static void hold() {
        if (mInstance != null)
        {
            mInstance.holdFlag = true;
        }
    }

    public static void resume() {
        if (mInstance != null)
        {
            mInstance.holdFlag = false;
        }
    }

    public static void AddRecord(string record) {
        if (mInstance != null) {
            // Drops the record's first character and puts the header in its place. The header
            // opens with a brace and ends with a comma, so {"score":5} is queued as
            // {"macAddress":"...","score":5}.
            mInstance.recordQueue.Add(mInstance.recordHeader + record.Substring(1));
        }
    }

    private void GetNetworkInterfaceAddress()
    {
        AndroidJavaObject mGetAddressAO = new AndroidJavaObject("com.turbomanage.httpclient.android.GetMACAddress");
        m_macAddress = mGetAddressAO.Call<string>("returneth0");
        OnscreenConsole.Log("HTTP -- MAC = " + m_macAddress);
		
        recordHeader = "{\"macAddress\":\"" + m_macAddress.Substring(0, 17) + "\",";
    }

    static public string GetUniqueIdentifier() {
        return Guid.NewGuid().ToString();
    }

    static public void StartNewSession() {
        if (mInstance != null) {
            // Until this runs, sessionID is empty and every request carries an empty session_hash.
            mInstance.sessionID = GetUniqueIdentifier();
        }
    }

    public void Awake()
    {
        if ((mInstance != null) && (mInstance != this))
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            mInstance = this;
        }

        // Keeps the root object alive across scene loads, not only this one.
        DontDestroyOnLoad(transform.root.gameObject);
        GetNetworkInterfaceAddress();
    }

    public void StartUp() 
    {
        baseUri = new System.Uri(MonoSingleton<Globals>.Instance.URLRoot);

        
        connectionActive = false;

        BasicHttpClientAO = new AndroidJavaObject("com.turbomanage.httpclient.android.AndroidHttpClient", MonoSingleton<Globals>.Instance.mURLRoot);
        paramMap = BasicHttpClientAO.Call<AndroidJavaObject>("newParams");
		BasicHttpClientAO.Call("setConnectionTimeout", 2000);

        OnscreenConsole.Log("HTTP -- Initialized (Android)");
        OnscreenConsole.Log("HTTP -- MAC = " + m_macAddress);
        
        startupCalled = true;
    }

    public void Update() {
        // While waiting, the queue is not examined; the count drops by one each frame.
        if (wait != 0) {
            --wait;
        }
        else if (recordQueue.Count > 0 && holdFlag == false)
        {
            if (startupCalled == false) {
                StartUp();
            }

            if (connectionActive == false) {
                connectionActive = true;
                startAsyncRequestAndroid();
            }
        }
    }

    private void onSuccess(string msg) {
        connectionActive = false;
        recordQueue.RemoveAt(0);
        wait = 0;
    }

    private void onError(string msg) {
        connectionActive = false;
        wait = 30;
    }

    private void startAsyncRequestAndroid() {
        // The record is escaped for the query string, so its text reaches the server whole.
        string escapedRecord = System.Uri.EscapeDataString(recordQueue[0]);
        string method;

        if (ApplicationManager.Instance.IsGoogleTV)
        {
            method = "quick_dump.php?session_hash=" + sessionID + "&device_type=DUXGTV&data=" + escapedRecord;
        }
        else
        {
            method = "quick_dump.php?session_hash=" + sessionID + "&device_type=DUCKSA&data=" + escapedRecord;
        }

        // The method text is resolved against baseUri by standard URI rules, so it replaces the
        // last path segment unless the base path ends in a slash. Only the path and query go to
        // the Java client.
        System.Uri uri = new System.Uri(baseUri, method);
        // The Java object is given this type's name and the names of onSuccess and onError to
        // report the outcome.
        BasicHttpClientAO.Call("post", uri.PathAndQuery, paramMap, "BasicHTTPClientInterface", "onSuccess", "onError");
    }
}

/*
 * Thin helpers over Unity's WWW for GET and POST requests. Each builds a header table from a
 * WWWForm, adds Basic authorization and a content-type header where asked, and returns the WWW at
 * once so the caller can yield on it or poll it. IsSucceeded then reads the status header of the
 * finished request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Rest
{
	public enum ContentType
	{
		JSON = 0,
		JIRA_BINARY,
		TEXT
	}
	
	public Rest() { }
	
	
	
	
	
	// GET

	private static IEnumerator TestGet(string url)
	{
		yield return Get(url);
	}
	
	[DebugMenuItem("QA/TEST Get")]
	private static void TestGet()
	{
		MonoSingleton<AsyncMgr>.Instance.StartCoroutine(TestGet("http://qa-server.example:5000/smoketests"));
	}
	
	
	
	
	
	
	// POST

	private static IEnumerator TestPost(string url, string data)
	{
		yield return Post(url, data, ContentType.JSON);
	}

	
	[DebugMenuItem("QA/TEST Post")]
	private static void TestPost()
	{
		MonoSingleton<AsyncMgr>.Instance.StartCoroutine(TestPost("http://qa-server.example:5000/smoketests/test3", "fake"));
	}
	
	
	
	
	
	protected static Hashtable GetAuthHeaders(string username, string password, WWWForm form = null)
	{
		if(form == null)	form = new WWWForm();

		Hashtable headers = form.headers;
				// Basic auth is base64 of the ASCII bytes of username:password; e.g. user a with
				// password b gives "Basic YTpi". Characters outside ASCII are encoded as '?'.
				headers["Authorization"] = "Basic " + Convert.ToBase64String(	Encoding.ASCII.GetBytes(username + ":" + password) );

		return headers;
	}

	/// <summary>
	/// Sets one header for each type, and JIRA_BINARY adds a token header in place of Content-Type;
	/// the same table is changed in place and returned.
	/// </summary>
	protected static Hashtable ContentTypeHeader(Hashtable headers, ContentType contentType = ContentType.JSON)
	{
		switch(contentType)
		{
			case ContentType.JSON:			headers["Content-Type"] = "application/json";		break;
			case ContentType.JIRA_BINARY:	headers["X-Atlassian-Token"] = "nocheck";			break;
			case ContentType.TEXT:			headers["Content-Type"] = "application/text";		break;
				
			default: break;
		}
		
		return headers;
	}
	
	protected static Hashtable PostAuthHeaders(string username, string password, ContentType contentType = ContentType.JSON, WWWForm form = null)
	{
		if(form == null)	form = new WWWForm();

		Hashtable headers = form.headers;
				  headers["Authorization"] = "Basic " + Convert.ToBase64String( Encoding.ASCII.GetBytes(username + ":" + password) );
			headers = ContentTypeHeader(headers, contentType);

		return headers;
	}
	
	public static WWW Get(string url)
	{
		return new WWW(url);
	}
	
	public static WWW Post(string url)
	{
		WWWForm form = new WWWForm();
				// A one-byte field named ignore gives an otherwise empty form a body.
				form.AddBinaryData("ignore", new byte[]{0});
	
		return new WWW(url, form);
	}
	
	public static WWW Post(string url, string data, ContentType contentType)
	{
		// The body is sent as UTF-8, so non-ASCII characters survive.
		byte[] bodyRaw  = Encoding.UTF8.GetBytes(data);
		
		WWWForm form = new WWWForm();
		Hashtable headers = form.headers;
				  headers = ContentTypeHeader(headers, contentType);
		
		// The raw bytes are the request body and the form supplies only headers; this overload
		// adds no authorization.
		return new WWW(url, bodyRaw, headers);
	}
	
	public static WWW Post(string url, WWWForm form)
	{	return new WWW(url, form);
	}

	public static WWW PostAuth(string url, string data, string username, string password)
	{
		WWWForm	form = new WWWForm();
		
		Hashtable	headers = PostAuthHeaders(username, password, ContentType.JSON, form);
		
		byte[]	bodyRaw  = Encoding.UTF8.GetBytes(data);
		
		return new WWW(url, bodyRaw, headers);
	}
	
	public static WWW PostAuth(string url, WWWForm form, string username, string password, bool hasBinaryData = true)
	{
		// With hasBinaryData the JIRA_BINARY header is used instead of JSON, and the form's
		// encoded data becomes the body.
		Hashtable headers = PostAuthHeaders(username, password, hasBinaryData ? ContentType.JIRA_BINARY : ContentType.JSON, form);
		
		return new WWW(url, form.data, headers);
	}
	
	
	public static bool IsSucceeded(WWW www)
	{
		string status;
		
		// A response without a Status header counts as success; otherwise only the exact text "200
		// OK" does, so any other status counts as failure.
		return !www.responseHeaders.TryGetValue("Status", out status) || status == "200 OK";		// e.g. {Status, 200 OK}
	}
}

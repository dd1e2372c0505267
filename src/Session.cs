using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



/* component that gets added to the global prefab */
public class Session : MonoSingleton<Session>
{
	protected const string        ROOT = "__root__";
	private         AsyncWWW      m_session;
	private         int           m_idplayers;
	private         int           m_idgames;
	private         List<byte[]>  m_turns = new List<byte[]>();



	
	/* convert the server response for getting all active turn into this local copy */
	private List<byte[]> getTurns(AsyncWWW www)
	{
		var result = new List<byte[]>();
		// The expected reply is {"__root__": [rows]}, with the third column of each row holding
		// JSON whose root is a Base64 turn.
		var top = MiniJSON.jsonDecode(www.m_www.text) as Hashtable;
		var list = top[ROOT] as ArrayList;
		foreach (var item in list)
		{
			var row = item as ArrayList;
			var json = row[2] as string;
			var subjson = MiniJSON.jsonDecode(json) as Hashtable;
			var enc = subjson[ROOT] as string;
			result.Add(System.Convert.FromBase64String(enc));
		}
		return result;
	}


	
	/* get the idplayers / idgames from the server response */
	private string getReturnValue(AsyncWWW www)
	{
		var top = MiniJSON.jsonDecode(www.m_www.text) as Hashtable;
		var list = top[ROOT] as ArrayList;
		// The first root element must be a string; the callers then convert it with
		// Convert.ToInt32.
		return list[0] as string;
	}



	
	
	/* request a Players slot from the server */
	protected AsyncWWW postPlayers()
	{
		var async = new AsyncWWW(Rest.Post(Globals.Instance.m_systemSettings.m_onlineSettings.m_urlBase + "/players"));
		async.m_onFinishListeners += delegate(AsyncWork asyncWork)
		{
			var s = getReturnValue(asyncWork as AsyncWWW);
			Debug.Log("Created idplayers=" + s);
		};
		return async;
	}
	


	
	/* request a GameSession slot from the server */
	protected AsyncWWW postSessions(int idplayers)
	{
		var async = new AsyncWWW(Rest.Post(Globals.Instance.m_systemSettings.m_onlineSettings.m_urlBase + "/sessions?idplayers=" + idplayers));
		async.m_onFinishListeners += delegate(AsyncWork asyncWork)
		{
			var s = getReturnValue(asyncWork as AsyncWWW);
			m_idgames = System.Convert.ToInt32(s);
			Debug.Log("Created idgames=" + s);
		};
		return async;
	}



	
	
	/* load all active turns from the server */
	protected AsyncWWW getTurns()
	{
		var async = new AsyncWWW(Rest.Get(Globals.Instance.m_systemSettings.m_onlineSettings.m_urlBase + "/games/" + m_idgames + "/turns/" + m_idplayers));
		async.m_onFinishListeners += delegate(AsyncWork asyncWork)
		{
			// This replaces the local copy of turns, dropping any that have not been popped yet.
			m_turns = getTurns(async);
			Debug.Log("Loaded " + m_turns.Count + " turns");
		};
		return async;
	}
	


	
	
	/* save a new turn on the server */
	public void postTurn(byte[] rawData, int length)
	{
		var o = new Hashtable();
		// Only the first length bytes are sent, so a reused buffer larger than the turn is
		// allowed.
		o[ROOT] = System.Convert.ToBase64String(rawData, 0, length);
		var json = MiniJsonExtensions.toJson(o);
		m_session = new AsyncWWW(Rest.Post(Globals.Instance.m_systemSettings.m_onlineSettings.m_urlBase + "/games/" + m_idgames + "/turns/" + m_idplayers, json, Rest.ContentType.JSON));
	}
	


	
	
	/* external calls this to get 1 turn from the local copy */
	public byte[] popTurn()
	{
		// Turns come out in server order; null means none are left.
		if (m_turns.Count > 0)
			return m_turns.PopFront();
		return null;
	}
	



	
	
	/* on awake we check the URL string for IDs */
	protected override void Awake()
	{
		base.Awake();
		if (!Globals.Instance.m_systemSettings.m_onlineSettings.m_isEnabled)
			return;

		// find out our IDs, in the terminal program is it -url=http://192.168.1.103:8080/?idplayers=2&idgames=3   in the player case it's only idgames
		m_idplayers = CommandLineOptions.Parse().m_idplayers;
		m_idgames = CommandLineOptions.Parse().m_idgames;
		Debug.Log("IDs: " + m_idplayers + " " + m_idgames);
		
		// An id of 0 means none was given, so the missing ids are requested from the server in
		// turn.
		if (m_idplayers == 0)
		{
			// we don't have any IDs, request an idPlayers first and also an idGames
			m_session = postPlayers();
			// This listener runs after the one that postPlayers added, reads the new player id and
			// only then asks for a session, or, with a game id given, loads its turns.
			m_session.m_onFinishListeners += delegate(AsyncWork asyncWork)
			{
				var s = getReturnValue(asyncWork as AsyncWWW);
				m_idplayers = System.Convert.ToInt32(s);
				if (m_idgames == 0)
				{
					m_session = postSessions(m_idplayers);
				}
				else
				{
					// load the currently active turn
					m_session = getTurns();
				}
			};
		}
		else
		{
			if (m_idgames == 0)
				// just create the idGames part, we already have the idPlayers
				m_session = postSessions(m_idplayers);
			else
				// load the currently active turn
				m_session = getTurns();
		}
	}



	
	
	private void Update()
	{
		if (!Globals.Instance.m_systemSettings.m_onlineSettings.m_isEnabled)
			return;
		
		// debug the web session feedback, save turns will set result_www to null after finish
		if (m_session != null && m_session.isDone )
		{
			// Each finished request is logged once, then dropped so that the next one can be
			// tracked.
			Debug.Log("WWW: " + m_session.m_www.error + " " + m_session.m_www.text + " ");
			m_session = null;
		}
	}
}

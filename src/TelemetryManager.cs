/*
 * Collects gameplay telemetry for one tier at a time and queues it as a JSON-style text record.
 * OnStartOfTier creates the tier data. OnTriggerTrip adds counts to the currently open flag
 * record, opening one if none is open. OnFlagTrip stamps that record, or a fresh one, with flag
 * ID, duck, score and time, then closes it. Triggers that fire between two flags are therefore
 * counted under the later flag. OnEndOfTier serializes everything and passes it to
 * BasicHTTPClientInterface.AddRecord if transmission is allowed, then clears the tier so another
 * can start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region TelemetryManager
public class TelemetryManager : MonoSingleton<TelemetryManager> 
{
	/// <summary>
	/// COUNT equals the number of real trigger types (15, counting NONE). It sets the width of each
	/// count row and is skipped during serialization.
	/// </summary>
	public enum TriggerTypes
	{
		NONE = 0,
		JELLY_BEAN,
		EXTRA_DUCK,
		DUCK_VALHALA,
		POINTS,
		NEW_LOOT,
		SWAPPED_LOOT,
		COMPLETE_LOOT,
		FLAG,
		CATCH,
		RETURN,
		USED_TOKEN_TO_SPIN,
		PURCHASE_OFFER,
		PURCHASE_ACCEPTED,
		ROTATED_DUCKS,

		COUNT,
	}

	#region Flag Record
	/// <summary>
	/// One record per flag segment: the stamped flag fields, plus per-group counts of each trigger
	/// type seen before the flag was hit.
	/// </summary>
	private class FlagData
	{
		/// <summary>
		/// There is a single group row, so every groupInx passed to AggregateTrigger must be 0. Any
		/// other value throws IndexOutOfRangeException.
		/// </summary>
		private const int k_groupCount = 1;

		public int ID;
		public float m_timeStamp;
		public int score;
		public int m_duckID;

		public int[,]	triggerCounts;

		public FlagData()
		{
			// The array is 1 by 15, and every count starts at zero.
			triggerCounts = new int[k_groupCount, (int)TriggerTypes.COUNT];

			this.m_timeStamp = 0.0f;
			this.m_duckID = 0;
			this.score = 0;
			// A record opened by a trigger and never stamped by OnFlagTrip serializes with flagID
			// 99.
			this.ID = 99;
		}

		public void AggregateTrigger(int groupInx, TriggerTypes tType)
		{
			triggerCounts[groupInx, (int)tType]++;
		}

		/// <summary>
		/// Builds the object by string concatenation, for example
		/// {"flagID":3,"duckID":1,"score":500,"time":13,
		/// "groups":[{"group_index":0,"triggers":[{"type":"POINTS","count":2}]}]}.
		/// </summary>
		public String Serialize()
		{
			String strTemp = "{";
			strTemp += tokenize("flagID", this.ID, ",");
			strTemp += tokenize("duckID", this.m_duckID, ",");
			strTemp += tokenize("score", this.score, ",");
			// Rounds to the nearest whole second. For example, 12.6 becomes floor(13.1) = 13, and
			// 12.4 becomes 12.
			strTemp += tokenize("time", (int)Mathf.Floor(this.m_timeStamp + 0.5f), ",");

			strTemp += TelemetryManager.tokenize_startList(" ", "groups");

			for (int groupInx = 0; groupInx < k_groupCount; groupInx++)
			{
				// Starts empty and is set to "," only after an entry is written, so commas fall
				// only between trigger entries.
				string seporator = String.Empty;
				strTemp += "{";
				strTemp += tokenize("group_index", groupInx, ",");

				strTemp += tokenize_startList(String.Empty, "triggers");
					foreach (var triggType in EnumExt.GetValues<TriggerTypes>())
					{
						if (triggType != TriggerTypes.COUNT)
						{
							int triggerCount = this.triggerCounts[groupInx, (int)triggType];
							// Only types with a nonzero count are written, so a record with no
							// triggers gives "triggers":[].
							if (triggerCount > 0)
							{	
								strTemp += seporator;
								seporator = ",";
								strTemp += "{";
								strTemp += tokenize("type", triggType.ToString(), ",");
								// The last field gets an empty separator so the object closes
								// without a trailing comma.
								strTemp += tokenize("count", this.triggerCounts[groupInx, (int)triggType], String.Empty);
								strTemp += "}";
							}
						}
					}
				strTemp += tokenize_endList();
				strTemp += "}";
			}

			strTemp += TelemetryManager.tokenize_endList();

			strTemp += "}";

			return strTemp;
		}
	}

	/// <summary>
	/// Holds all flag records of a tier in the order they were opened, plus the one still
	/// collecting triggers.
	/// </summary>
	private class TierFlags
	{
		public List<FlagData> m_flags;

		public TierFlags()
		{
			m_flags = new List<FlagData>();
			CurrentFlag = null;
		}

		/// <summary>
		/// Appends the new record to m_flags before making it current, so it is serialized even if
		/// it is never closed.
		/// </summary>
		public FlagData OpenRecord()
		{
			FlagData record = new FlagData();
			m_flags.Add(record);

			this.CurrentFlag = record;

			return record;
		}


		/// <summary>
		/// Only drops the current pointer; the record stays in m_flags, and the next trigger opens
		/// a new one.
		/// </summary>
		public void CloseRecord()
		{
			this.CurrentFlag = null;
		}

		public FlagData CurrentFlag
		{
			get;
			private set;
		}

		public string Serialize()
		{
			String strSeporator = String.Empty;
			String flagStr = String.Empty;

			flagStr += TelemetryManager.tokenize_startList(String.Empty, "flags");

			foreach (var flage in m_flags)
			{
				flagStr += strSeporator;
				strSeporator = ",";
				// A record never stamped by a flag gets the time at which serialization runs, in
				// effect the end of the tier.
				if (flage.m_timeStamp == 0f)
					flage.m_timeStamp = Time.timeSinceLevelLoad;
				flagStr += flage.Serialize();
			}

			flagStr += TelemetryManager.tokenize_endList();

			return flagStr;
		}


	}
	#endregion

	#region Tier Record 
	private class TierTelemetryData
	{
		public int m_chapterID;
		public int m_ID;
		public float m_startTime;
		public float m_stopTime;
		public int m_score;
		public TierFlags m_tierFlags;
		public TierTelemetryData(int chapterID, int id)
		{
			this.m_chapterID = chapterID;
			this.m_ID = id;
			this.m_startTime = 0.0f;
			this.m_stopTime = 0.0f;
			this.m_score = 0;
			this.m_tierFlags = new TierFlags();
		}

		/// <summary>
		/// Returns nothing. It builds the tier string and queues it only if OKToTransmitTelemetry
		/// is still true at this moment.
		/// </summary>
		public void Serialize()
		{
			String strTemp = "{";
			strTemp += tokenize("version", Singleton<ApplicationManager>.Instance.VersionNum, ",");
			strTemp += tokenize("chapterID", this.m_chapterID, ",");
			strTemp += tokenize("tierID", this.m_ID, ",");
			strTemp += tokenize("tierScore", this.m_score, ",");
			strTemp += this.m_tierFlags.Serialize();
			strTemp += "}";

			if (Singleton<SaveLoadManager>.Instance.OKToTransmitTelemetry == true)
				BasicHTTPClientInterface.AddRecord(strTemp);
		}
	}
	#endregion

	string m_currentTierID;
	/// <summary>
	/// Non-null only between OnStartOfTier and OnEndOfTier while collection is enabled.
	/// </summary>
	TierTelemetryData m_currentTierData;
	/// <summary>
	/// Set to true only in Start. Calls made before Start, or when the check there fails, are
	/// ignored.
	/// </summary>
	Boolean m_telemetryCollectionEnabled;

	//*****************************************************************************************
	protected override void Awake()
	{
		this.m_telemetryCollectionEnabled = false;
	}

	//*****************************************************************************************
	private void Start()
	{
		if (Singleton<SaveLoadManager>.Instance.OKToTransmitTelemetry)
		{
			// Collection needs both the saved permission and a scene object named exactly
			// "BasicHTTPClientInterface".
			if (GameObject.Find("BasicHTTPClientInterface") != null)
			{
				this.m_telemetryCollectionEnabled = true;
			}
			
			OnscreenConsole.Log("Telemetry Manager -- Telemetry Gathering is Enabled");
		}
		else
		{
			OnscreenConsole.Log("Telemetry Manager -- Telemetry Gathering is Disabled");
		}
	}

	//*****************************************************************************************
	// Call when a flag is hit
	public void OnFlagTrip(int flagID, int score, int duckID)
	{
		if (this.m_telemetryCollectionEnabled == false)
			return;

		if (this.m_currentTierData != null)
		{
			// Reuses the record that has been collecting triggers since the last flag, so those
			// counts are attributed to this flag.
			FlagData record = this.m_currentTierData.m_tierFlags.CurrentFlag;

			if (record == null)
			{
				record = this.m_currentTierData.m_tierFlags.OpenRecord();
			}

			record.ID = flagID;
			record.m_duckID = duckID;
			record.score = score;
			record.m_timeStamp  = Time.timeSinceLevelLoad;
			// Closing after every flag means each flag gets its own record, and later triggers
			// start a new one.
			this.m_currentTierData.m_tierFlags.CloseRecord();
		}
		else Debug.LogWarning("Tier Data Null On Flag Trip");
	}


	//*****************************************************************************************
	// Call when a trigger is hit
	public void OnTriggerTrip(TriggerTypes inType, String TriggerName, int inGroupNumber)
	{
		if (this.m_telemetryCollectionEnabled == false)
			return;

		if (this.m_currentTierData != null)
		{
			FlagData record = this.m_currentTierData.m_tierFlags.CurrentFlag;

			if (record == null)
			{
				record = this.m_currentTierData.m_tierFlags.OpenRecord();
			}

			// The group number must be 0, the only row in triggerCounts.
			record.AggregateTrigger(inGroupNumber, inType);

		}
		else Debug.LogWarning("Tier Data Null On Trigger Trip");
	}

	//*****************************************************************************************
	// Call this when a tier is loaded.
	public void OnStartOfTier(int chapterID, int tierID)
	{
		if (this.m_telemetryCollectionEnabled == false)
			return;

		// A second start without an end logs an error and keeps the old tier, so the new chapter
		// and tier IDs are dropped.
		if (this.m_currentTierData == null)
		{
			this.m_currentTierData = new TierTelemetryData(chapterID, tierID);
		}
		else
		{
			Debug.LogError("Current Telemetry Data Not Serialized before start of new tier");
		}
	}

	//*****************************************************************************************
	public bool TierIsStarted()
	{
		// This does not read the enabled flag, but it stays false when collection is disabled
		// because tier data is never created.
		return this.m_currentTierData != null;
	}

	//*****************************************************************************************
	public void OnEndOfTier()
	{
		if (this.m_telemetryCollectionEnabled == false)
			return;

		if (this.m_currentTierData != null)
		{
			this.m_currentTierData.Serialize();
			// Clearing the tier here is what lets the next OnStartOfTier create new data without
			// logging an error.
			this.m_currentTierData = null;
		}
	}

	public static string tokenize_startList(string seporator, string key)
	{
		// Keys are inserted verbatim. For example, (" ", "groups") gives ` "groups":[`.
		return String.Format("{0}\"{1}\":", seporator, key) + "[";
	}

	public static string tokenize_endList()
	{
		return String.Format("]");
	}

	public static string tokenize_startGroup(string seporator, string key)
	{
		// For example, ("", "stats") gives "stats":{ with no closing brace.
		return String.Format("{0}\"{1}\":", seporator, key) + "{";
	}

	public static string tokenize(string key, int intValue, string seporator)
	{
		// For example, ("score", 500, ",") gives "score":500, with the integer unquoted.
		return String.Format("\"{0}\":{1}{2}", key, intValue, seporator);
	}

	public static string tokenize(string key, string strValue, string seporator)
	{
		// The value is wrapped in quotes without escaping. For example, ("type", "POINTS", ",")
		// gives "type":"POINTS",.
		return String.Format("\"{0}\":\"{1}\"{2}", key, strValue, seporator);
	}
}
#endregion

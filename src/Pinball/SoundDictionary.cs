/*
 * Serialized sound catalogue: a list of records, each pairing a clip with a volume and a play
 * counter. GetRecordFromClipType indexes the list by the ClipType's numeric value, so record n
 * must sit at index n. The enum runs from 0 to 93 without gaps, and COUNT, 94, is the number of
 * records the list needs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Pinball {
	[System.Serializable] 
	public class SoundDictionaryRecord {
		/// <summary>
		/// m_index and m_clipTypeKey are set by the constructor, but the lookup never reads them;
		/// only the record's position in the list decides which clip type it serves.
		/// </summary>
		public int m_index;
		public string m_clipTypeKey; // besure this is what you expect, "UNKNOWN" is the ultimate sin.
		public AudioClip m_clip;
		public float m_volume;
		
		/// <summary>
		/// The setter writes only on a change and then raises WasPlayed: going from 0 to 1 sets it,
		/// assigning 1 again does nothing, and nothing here lowers it, so it stays true until
		/// assigned false.
		/// </summary>
		public int PlayCount { 
			get { return m_playCount; }
			set 
			{
				if(m_playCount != value)
				{
					m_playCount = value;
					WasPlayed = true;
				}
			}
		}
		public bool  WasPlayed { get;  set; }
		int m_playCount;

		public SoundDictionaryRecord(int index, SoundDictionary.ClipType clipType)
		{
			m_index = index;
			m_clipTypeKey = clipType.ToString();
			m_clip = null;
			m_volume = 1f;
			// PlayCount is already 0 here, so the setter leaves WasPlayed alone; the next line
			// sets it false explicitly.
			PlayCount = 0;
			WasPlayed = false;
		}
	}


	[System.Serializable]
	public class SoundDictionary : MonoBehaviour
	{
		/// <summary>
		/// Values double as list indices; inserting one mid-enum moves every later value, so the
		/// serialized record list has to be reordered to match.
		/// </summary>
		public enum ClipType
		{
			PLACEHOLDER							= 0,	// HELP! CROWD AMBIENCE? "AWARD COMING!!!"
			MAIN_THEME_MUSIC                    = 1,

			MENU_THEME_MUSIC                    = 2,
			TROPHY_SCREEN_MUSIC                 = 3,
			BONUS_ROUND_MUSIC					= 4,
			DUCK_RETURN_MUSIC					= 5,

			LAUNCHER_TILTS_UP					= 6,
			LAUNCHER_TILTS_DOWN					= 7,
			LAUNCHER_LAUNCHES					= 8,            
			CATCHER_CATCHES_1					= 9,
			RETURN_OK							= 10,
            DUCK_SPLASHES						= 11,   //  Ideally different pitches
			NEST								= 12,	//	!! Say 'away'
			NEST_PERFECT						= 13,	//	!! Say 'perfect'			
			PICKUP_JELLY_BEAN_1					= 14,
			PICKUP_JELLY_BEAN_2					= 15,
			PICKUP_JELLY_BEAN_3					= 16,
			PICKUP_JELLY_BEAN_4					= 17,
			PICKUP_JELLY_BEAN_5					= 18,
			PICKUP_JELLY_BEAN_6					= 19,
			PICKUP_JELLY_BEAN_7					= 20,
			PICKUP_JELLY_BEAN_8					= 21,
			PICKUP_JELLY_BEAN_9					= 22,
			PICKUP_JELLY_BEAN_10				= 23,
			PICKUP_LOOT_SWAP					= 24,
			PICKUP_LOOT_HEAD					= 25,
			PICKUP_LOOT_SKIN					= 26,
			PICKUP_LOOT_FACE					= 27,
			PICKUP_LOOT_NECK					= 28,
			STAR_PICKUP_POINTS_1				= 29,
			STAR_PICKUP_POINTS_2				= 30,
			STAR_PICKUP_POINTS_3				= 31,
			STAR_PICKUP_POINTS_4				= 32,
			STAR_PICKUP_POINTS_5				= 33,
			STAR_PICKUP_POINTS_6				= 34,
			STAR_PICKUP_POINTS_7				= 35,
			STAR_PICKUP_POINTS_8				= 36,
			STAR_PICKUP_POINTS_9				= 37,
			STAR_PICKUP_POINTS_10				= 38,
			BONUS_SCORE_1						= 39,
			BONUS_SCORE_2						= 40,
			BONUS_SCORE_3						= 41,
			BONUS_SCORE_4						= 42,
			BONUS_SCORE_5						= 43,
			BONUS_SCORE_6						= 44,
			BONUS_SCORE_7						= 45,
			BONUS_SCORE_8						= 46,
			BONUS_SCORE_9						= 47,
			BONUS_SCORE_10						= 48,
			DUCK_STUN							= 49,
			DUCK_HIT_BUMPER						= 50,
			HAZARD_SINKS						= 51,
			HAZARD_GEYSER						= 52,
			
			UI_SCORE_BUBBLE_HIT					= 53,
			UI_SCORE_ADD						= 54,
			UI_GAME_OVER						= 55,
			UI_TIMER_WARNING					= 56,
			UI_MENU_SCROLL						= 57,
			UI_MENU_SELECT						= 58,
			UI_MENU_BACK						= 59,
			UI_MENU_INVALID						= 60,
			UI_END_OF_LEVEL						= 61,
			UI_END_OF_CHAPTER					= 62,	// ...wow, that was awesome!
			UI_START_OF_TIER					= 63,	// This audition is the real stuff! Here we go! Ready?
			
			UI_GATCHA_SHOW_CHEST				= 64,
			UI_GATCHA_OPEN_CHEST				= 65,
			UI_GATCHA_CLOSE_CHEST				= 66,
			UI_SPIN_SOUND1						= 67,
			UI_SPIN_SOUND2						= 68,
			UI_SPIN_SOUND3						= 69,
			UI_SPIN_SOUND4						= 70,
			UI_TOKEN_GIVE_TOKEN					= 71,
			STING_GENTLEMAN						= 72, // !! No flop at the end
			STING_RACER							= 73,
			STING_PIRATE						= 74,
			STING_ROYAL							= 75,
			STING_GIRL							= 76,
			STING_CAT							= 77,
			STING_COWBOY						= 78,
			STING_WIZARD						= 79,
			DUCK_CALL_1							= 80,
			DUCK_CALL_2							= 81,
			DUCK_CALL_3							= 82,
			DUCK_CALL_4							= 83,
			DUCK_CALL_5							= 84,
			DUCK_CALL_6							= 85,
			DUCK_CALL_7							= 86,
			DUCK_CALL_8							= 87,
			DUCK_CALL_9							= 88,
			DUCK_CALL_10						= 89,
			DUCK_LIFE_PICKUP					= 90,
			VALHALLA							= 91,
			TITLE_SCREEN_EFFECT					= 92,
			UI_LEVEL_UP							= 93,
			COUNT
		};
		
		public List< SoundDictionaryRecord > m_soundDictionaryRecords;

		public SoundDictionaryRecord GetRecordFromClipType( ClipType clipType)
		{
			// A direct index with no key search; a value outside the list's range throws
			// ArgumentOutOfRangeException.
			return m_soundDictionaryRecords[(int)clipType];
		}
	}
}

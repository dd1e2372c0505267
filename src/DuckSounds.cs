/*
 * Plays duck audio through two sources attached to this GameObject: one for effects and one for
 * voice. Voice clips and the valhalla effect also call DuckMusicForClip on GameController. Duck
 * calls are dealt from a shuffled deck and limited to one every 3 seconds. A set stinger also
 * restarts that timer.
 */
using UnityEngine;
using System.Collections.Generic;
using Pinball;

public class DuckSounds : DuckComponent 
{
	const float k_minimumTimeBetweenDuckCalls = 3.0f;
	
	/// <summary>
	/// The deck holds 13 entries, three of them PLACEHOLDER.
	/// </summary>
	SoundDictionary.ClipType[]
	m_duckCalls = new SoundDictionary.ClipType[] {
		SoundDictionary.ClipType.DUCK_CALL_1,
		SoundDictionary.ClipType.DUCK_CALL_2,
		SoundDictionary.ClipType.DUCK_CALL_3,
		SoundDictionary.ClipType.DUCK_CALL_4,
		SoundDictionary.ClipType.DUCK_CALL_5,
		SoundDictionary.ClipType.DUCK_CALL_6,
		SoundDictionary.ClipType.DUCK_CALL_7,
		SoundDictionary.ClipType.DUCK_CALL_8,
		SoundDictionary.ClipType.DUCK_CALL_9,
		SoundDictionary.ClipType.DUCK_CALL_10,
		SoundDictionary.ClipType.PLACEHOLDER,
		SoundDictionary.ClipType.PLACEHOLDER,
		SoundDictionary.ClipType.PLACEHOLDER,
	};
	
	AttachedAudioSource m_attachedAudioSourceForEffects;
	AttachedAudioSource m_attachedAudioSourceForVoice;
	
	List<SoundDictionary.ClipType> m_deckOfDuckCalls;
	
	/// <summary>
	/// Starting at 0 means the first duck call plays only once timeSinceLevelLoad exceeds 3.0.
	/// </summary>
	float m_timeOfLastDuckCall;
	
	protected override void Awake() {
		base.Awake();
		m_attachedAudioSourceForEffects = MonoSingleton<AudioManager>.
			Instance.AttachAudioSourceOfKind(AudioManager.AudioSourceKind.DUCK_EFFECTS, gameObject);
		m_attachedAudioSourceForVoice = MonoSingleton<AudioManager>.
			Instance.AttachAudioSourceOfKind(AudioManager.AudioSourceKind.DUCK_VOICE, gameObject);
		
		// Start so it will play.
		m_timeOfLastDuckCall = 0.0f;
	}

	public void PlaySplash() {
		PlayEffect(SoundDictionary.ClipType.DUCK_SPLASHES);
	}
	
	public void PlayValhalla() {
		PlayEffect(SoundDictionary.ClipType.VALHALLA);
		MonoSingleton<GameController>.Instance.DuckMusicForClip(SoundDictionary.ClipType.VALHALLA);
	}
	
	/// <summary>
	/// Plays only for a loot list that maps to a known set. It resets the call timer so that a duck
	/// call cannot follow within 3 seconds.
	/// </summary>
	public void PlayStinger() 
	{
		if (MyDuck.Inventory.HasCompleteLootSet()) 
		{
			LootSetDefine.SetID setID = MyDuck.Inventory.GetLootSet();
			LootSetDefine lootSetD = Singleton<EntityDefine>.Instance.GetLootSetByID(setID);
			PlayVoice(lootSetD.m_stingerClip);
			m_timeOfLastDuckCall = Time.timeSinceLevelLoad;
		}
	}
	
	void PlayEffect(SoundDictionary.ClipType clipType) {
		m_attachedAudioSourceForEffects.Play(clipType, false, true);
	}
	
	void PlayVoice(SoundDictionary.ClipType clipType) {
		MonoSingleton<GameController>.Instance.DuckMusicForClip(clipType);
		m_attachedAudioSourceForVoice.Play(clipType, false, true);
	}
	
	public void PlayDuckCall() {
		// The comparison is strict, so a call at 10.0 blocks calls until after 13.0. Calls made
		// during the cooldown are dropped, not queued.
		if (m_timeOfLastDuckCall + k_minimumTimeBetweenDuckCalls < Time.timeSinceLevelLoad) {
			if (m_deckOfDuckCalls == null ||
				m_deckOfDuckCalls.Count == 0) {
				ShuffleDuckSounds();
			}
			
			// Each drawn entry is removed, so the deck refills only after all 13 have played.
			SoundDictionary.ClipType duckCallClip = m_deckOfDuckCalls[0];
			m_deckOfDuckCalls.RemoveAt(0);
			m_attachedAudioSourceForVoice.Play(duckCallClip, false, true);
			m_timeOfLastDuckCall = Time.timeSinceLevelLoad;
		}
	}
	
	void ShuffleDuckSounds() {
		// Copies the array so that the template stays untouched while the deck is consumed.
		List<SoundDictionary.ClipType> duckSoundList = new List<SoundDictionary.ClipType>(m_duckCalls);
		m_deckOfDuckCalls = duckSoundList.ShuffleFast();
	}
}

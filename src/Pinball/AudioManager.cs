using UnityEngine;
using System.Collections.Generic;

namespace Pinball
{
	public class AudioManager : MonoSingleton<AudioManager>
	{
		/// <summary>
		/// Order must match the template list built in GetAudioSourceTemplateWithKind; COUNT is not
		/// a usable kind.
		/// </summary>
		public enum AudioSourceKind
		{
			MUSIC,
			PBGO,      
			KEEPER,    	
			DUCK_EFFECTS,
			DUCK_VOICE,
			HUD,
			COUNT
		}
	
		/// <summary>
		/// Audio source kinds must match up with position in list, hence an enum...
		/// </summary>
		public AudioSource m_musicSource;		// Music - ambiance - "ON"		
		public AudioSource m_pbgoSource;      	// Lasers, doorways, effects
		public AudioSource m_keeperSource;    	// Utility Keeper - on all the time - "DUCKER"
		public AudioSource m_duckEffectSource;	// Duck sounds
		public AudioSource m_duckVoiceSource;	// Duck sounds 
		public AudioSource m_hudSource;		    // HUD
		
		public SoundDictionary m_soundDictionary;	// Sound Dictionary
		
		private List<AudioSource> m_AudioSources;

		public AttachedAudioSource AttachAudioSourceOfKind(AudioSourceKind kind, GameObject gob ) {
			AttachedAudioSource aas = null;
			AudioSource template = GetAudioSourceTemplateWithKind(kind);
			
			if(template != null)
			{
				// Each caller gets its own copy of the template, so per-object volume and clip
				// changes leave the template as it is.
				AudioSource audioSource = Instantiate(template, Vector3.zero, Quaternion.identity) as AudioSource;
				audioSource.transform.parent = gob.transform;
				// Named template name first, then object name, e.g. "Hud_Player".
				audioSource.transform.name = string.Format("{1}_{0}", gob.name, template.name);
				aas =gob.AddComponent(typeof(AttachedAudioSource)) as AttachedAudioSource;
				aas.AttachToAudioSource(audioSource);
			}
			return aas;
		}
		
		private AudioSource GetAudioSourceTemplateWithKind(AudioSourceKind kind) 
		{
			// Built once on first use; templates assigned afterwards are not picked up.
			if(m_AudioSources == null)
			{
				AudioSource[] audioSourcesArray = {
					m_musicSource,
					m_pbgoSource,      
					m_keeperSource,    	
					m_duckEffectSource,
					m_duckVoiceSource,
					m_hudSource
				};			
				m_AudioSources = new List<AudioSource>(audioSourcesArray);
			}
			// Kind is used as a list index, so COUNT or an out-of-range value throws.
			return m_AudioSources[(int)kind];
		}
	}
} 

using UnityEngine;

namespace Pinball {
	/// <summary>
	/// An audio source component provides controls for 3D audio sources.  Since these
	/// values should generally come from the level designers, will need to attach these
	/// at runtime.
	/// </summary>
	public class AttachedAudioSource : MonoBehaviour {
		
		/// <summary>
		/// Default fade length when FadeOut is called without a time; the Fader keeps its own copy
		/// of the same value.
		/// </summary>
		const float k_fadeOutTime = 0.7f;
		/// <summary>
		/// Sentinel for "nothing played yet"; -1 lies outside the ClipType range, so PlayOnce never
		/// mistakes it for a real clip.
		/// </summary>
		const SoundDictionary.ClipType k_nullClipType = (SoundDictionary.ClipType)(-1);
		public AudioSource MyAudioSource { get; private set; }
		SoundDictionary.ClipType m_lastClip = k_nullClipType;

		/// <summary>
		/// This attaches an instance of a precreated audio source as a parameter into this class.
		/// </summary>
		/// <param name="audioSource">Audio source.</param>
		public void AttachToAudioSource(AudioSource audioSource)
		{
			this.MyAudioSource = audioSource;
		}
		
		/// <summary>
		/// Returns whether an audio source has been attached to this class.
		/// </summary>
		public bool Create()
		{
			return (MyAudioSource != null);
		}

		/// <summary>
		/// Plays the once.  This can be used for sounds with no loops.  
		/// Will not play the clip again if it is the last clip played.
		/// </summary>
		/// <param name="clipType">Sound to play.</param>
		public void PlayOnce(SoundDictionary.ClipType clipType)
		{
			// Repeats of the last clip are skipped until Stop or FadeOut clears m_lastClip, so the
			// same clip twice in a row plays once.
			if (MyAudioSource != null && m_lastClip != clipType )
			{
				Play(clipType);
			}
		}

		/// <summary>
		/// Plays the sound from the clip type given and can immediately interrupt current sound.
		/// All incoming clips are of "high priority".
		/// </summary>
		/// <param name="clipType">Clip type.</param>
		/// <param name="looping">If set to <c>true</c> looping.</param>
		/// <param name="highPriority">If set to <c>true</c> high priority and will stop and play sound immediately.</param>
		public void Play(SoundDictionary.ClipType clipType, bool looping = false, bool highPriority = true)
		{
			if( MyAudioSource != null )
			{
				// A low priority request is dropped while something is playing; high priority
				// always cuts in.
				if( highPriority == true || MyAudioSource.isPlaying == false )
				{
					SoundDictionaryRecord soundRecord = GetSoundRecordFromDictionary( clipType );
					// Stop runs before the record is checked, so a record without a clip still
					// silences the current sound.
					Stop();
					if( soundRecord != null && soundRecord.m_clip != null )
					{
						PlayClip( soundRecord.m_clip, soundRecord.m_volume, looping );
						m_lastClip = clipType;
					}
					// Counted even when the record has no clip, so PlayCount tracks requests
					// rather than audible plays; without a record there is nothing to count.
					if( soundRecord != null )
					{
						soundRecord.PlayCount++;
					}
				}
			}
		}

		/// <summary>
		/// Kills the audio clip playing now.
		/// </summary>
		public void Stop()
		{
			if( MyAudioSource != null && MyAudioSource.isPlaying == true )
			{
				MyAudioSource.Stop();
				// Dropping the fader keeps a pending fade from touching the volume of the next
				// clip.
				m_fader = null;
				m_lastClip = k_nullClipType;
			}
		}


		private Fader m_fader;
		public void FadeOut(float fadeOutTime = k_fadeOutTime )
		{
			// A second FadeOut during a fade is ignored, so the fade keeps its original start
			// volume and length.
			if( MyAudioSource != null && MyAudioSource.isPlaying == true && m_fader == null )
			{	
				m_fader = new Fader(MyAudioSource, fadeOutTime);	
				m_lastClip = k_nullClipType;
			}
		}

		class Fader
		{
			const float k_fadeOutTime = 0.7f;
			AudioSource m_audioSource;
			float m_fadeTime;
			float m_fullVolume;
			float m_fadingTimer;
			
			public Fader( AudioSource audioSource, float fadeOutTime = k_fadeOutTime )
			{
				m_audioSource = audioSource;
				m_fullVolume = m_audioSource.volume;
				m_fadeTime = fadeOutTime;
				m_fadingTimer = 0;
			}
			
			public bool IsFading()
			{
				// A zero or negative fade time makes this false at once, so Update stops the
				// source on the first frame.
				return (m_fadingTimer < m_fadeTime);
			}
			
			public void Update()
			{
				if( IsFading() )
				{	
					// t runs from 1 down to 0 over the fade; with 0.7 s and 0.35 s elapsed, t is
					// 0.5 and volume is half of full.
					float t = 1.0f - (m_fadingTimer / m_fadeTime);			
					m_audioSource.volume = Mathf.Lerp( 0f, m_fullVolume, t);
					m_fadingTimer += Time.deltaTime;
				}
				// Checked after the timer advances so the frame that crosses the end stops the
				// source instead of leaving a small residual volume.
				if( IsFading() == false )
				{	
					m_audioSource.Stop();
				}
			}
		}

		VolumeDucker m_volumeDucker;
		class VolumeDucker
		{
			AudioSource m_audioSource;
			AudioSource m_audioSource2;
			float m_duckOutTime;
			float m_duckTime;
			float m_fullVolume;
			float m_duckedVolume;
			float m_duckingTimer;

			const float k_duckInTime = 0.7f;
			const float k_duckOutTime = 0.7f;
			/// <summary>
			/// The ease back to full volume takes the last third of the duck; for a 3 s clip it
			/// starts at 2 s.
			/// </summary>
			const float k_duckOutPercentage = 0.33f;
			const float k_duckVolumePercent = 0.25f;

			public VolumeDucker( AudioSource audioSource, float duckTime, float duckedVolumePercent = k_duckVolumePercent )
			{
				m_audioSource = audioSource;
				m_fullVolume = m_audioSource.volume;
				m_duckedVolume = m_fullVolume * duckedVolumePercent;
				// Time at which the volume starts rising again, e.g. 3 - 0.99 = 2.01 s for a 3 s
				// clip.
				m_duckOutTime = duckTime - (duckTime * k_duckOutPercentage);
				m_duckTime = duckTime;
				m_duckingTimer = 0;
				m_audioSource2 = null;
			}

			// this is the special case in which we want to play this audio source until
			// some other audio source is done playing.  This is for content that is longer
			// than a sound, in which case you do not want the end of the sound to increase 
			// the volume of the certain class we are dealing (barks from keeper over booms)
			public VolumeDucker( AudioSource audioSource1, AudioSource audioSource2, float duckedVolumePercent = k_duckVolumePercent )
			{
				m_audioSource = audioSource1;
				m_fullVolume = m_audioSource.volume;
				m_duckedVolume = m_fullVolume * duckedVolumePercent;
				m_audioSource2 = audioSource2;
				// With a second source the ducker runs 0.7 s in and 0.7 s out, and the hold in
				// between lasts as long as that source plays.
				m_duckTime = k_duckInTime + k_duckOutTime;
				m_duckOutTime = k_duckOutTime;
				m_duckingTimer = 0;
			}

			public bool IsDucking()
			{
				return (m_duckingTimer < m_duckTime);
			}

			public void Update()
			{
				if( IsDucking() )
				{
					// A zero t takes the else branch below, which silences and pauses the source
					// rather than lerping.
					float t = 0; // if t is zero, we won't change the volume... it's stopped
					if(m_duckingTimer < k_duckInTime)
					{
						// Falls from 1 to 0 during the duck-in, taking the volume from full down
						// to the ducked level.
						t = 1.0f - (m_duckingTimer / k_duckInTime);
						m_duckingTimer += Time.deltaTime;
					}
					else if( m_audioSource2  == null || !m_audioSource2.isPlaying )
					{
						if(m_duckingTimer >= m_duckOutTime )
						{
							// Rises from 0 to 1 during the duck-out; before m_duckOutTime t stays
							// 0 and the source stays paused.
							t = (m_duckingTimer - m_duckOutTime) / (m_duckTime - m_duckOutTime);
						}
						m_duckingTimer += Time.deltaTime;
					}
					if( t > 0)
					{		
						// A zero volume means the pause below ran, so the source is resumed before
						// the volume comes back.
						if( m_audioSource.volume == 0f  )
						{
							m_audioSource.Play();
						}
						m_audioSource.volume = Mathf.Lerp( m_duckedVolume, m_fullVolume, t);
					}
					else
					{	
						m_audioSource.volume = 0;
						m_audioSource.Pause();
					}
					// The step that ends the duck gives the full volume back, also when a clip
					// shorter than the duck-in ends it before the duck-out.
					if( IsDucking() == false )
					{
						m_audioSource.volume = m_fullVolume;
					}
				}
			}
		}

		/// <summary>
		/// This allows us to duck this audio source as long as the clip is playing.
		/// </summary>
		/// <param name="clipType">Clip type.</param>
		public void DuckForClipTime( SoundDictionary.ClipType clipType )
		{
			if( m_volumeDucker == null)
			{
				SoundDictionaryRecord soundRecord = GetSoundRecordFromDictionary( clipType ); 
				// The duck lasts for the catalogued clip's length, and a record's clip must exist
				// here; as in Play, a clip type without a record does nothing.
				if( soundRecord != null )
				{
					m_volumeDucker = new VolumeDucker( MyAudioSource, soundRecord.m_clip.length );
				}
			}
		}

		/// <summary>
		/// This will duck this sound underneath other, presumably higher priority, sound with this given audio source.
		/// An example would be playing effects noises, then Ducking the volume by some percent while a keeper 
		/// dialogue is playing.  In this way the keeper would be understandable.  We cannot
		/// do this with "DuckForClipTime" function, as those noises need to be played in their
		/// entirety.
		/// </summary>
		/// <param name="aAudioSource2">Audio source2.</param>
		public void DuckUnderOtherAudioSource( AttachedAudioSource aAudioSource2 )
		{
			if( m_volumeDucker == null)
			{
				// A ducked level of 0 pauses this source for the duck instead of only lowering it.
				m_volumeDucker = new VolumeDucker( MyAudioSource, aAudioSource2.MyAudioSource, 0 );
			}
		}

		/// <summary>
		/// This is a helper for the playing of audio clips.
		/// </summary>
		/// <param name="clip">Clip.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="looping">If set to <c>true</c> looping.</param>
		private void PlayClip( AudioClip clip, float volume, bool looping )
		{
			MyAudioSource.clip = clip;
			MyAudioSource.volume = volume;
			MyAudioSource.loop = looping;
			MyAudioSource.Play();
		}

		/// <summary>
		/// This grabs the sound record we want from the ClipType.  This is helpful so we only
		/// put in ClipType and not the coordinates of the sound.  
		/// </summary>
		/// <returns>The sound record from dictionary.</returns>
		/// <param name="clipType">Clip type.</param>
		private SoundDictionaryRecord GetSoundRecordFromDictionary( SoundDictionary.ClipType clipType )
		{
			return AudioManager.Instance.m_soundDictionary.GetRecordFromClipType(clipType); 
		}

		private void Update()
		{
			if( m_volumeDucker != null)
			{
				m_volumeDucker.Update();
				// The ducker is discarded when its time runs out, so the next duck request can
				// create a new one.
				if( m_volumeDucker.IsDucking() == false )
				{
					m_volumeDucker = null;
				}
			}
			if(m_fader != null)
			{
				m_fader.Update();
				if( m_fader.IsFading() == false )
				{
					m_fader = null;
				}
			}
		}

	}
}

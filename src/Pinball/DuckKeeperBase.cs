/*
 * Base for objects that hold ducks in an ordered list, with index 0 as the head. Awake attaches a
 * keeper audio source and collects the Duck components under this object, so subclasses that
 * override Awake call base.Awake first. Taking a duck reparents and rescales it into the list.
 * Giving one removes it from the list and reparents it to the given transform. Shortcut properties
 * reach the other keepers through the GameController singleton.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pinball 
{
	public abstract class DuckKeeperBase : MonoBehaviour
	{
		protected Vector3 k_duckScale = new Vector3(1.5f, 1.5f, 1.5f);
		List<Duck> m_ducks;

		private AttachedAudioSource m_attachedAudioSource;

		protected virtual void Awake()
		{
			m_attachedAudioSource = MonoSingleton<AudioManager>.Instance.AttachAudioSourceOfKind(AudioManager.AudioSourceKind.KEEPER, gameObject);
			m_ducks = new List<Duck>();
			// GetComponentsInChildren also searches this object itself, but skips inactive
			// children by default.
			m_ducks.AddRange(gameObject.transform.GetComponentsInChildren<Duck>());
		}
		protected virtual void Start()
		{
        }

		public virtual void TakeADuck(Duck duck)
		{
			TakeADuckAtPosition(duck, GetDuckCount());
		}

		protected void TakeADuckAtPosition(Duck duck, int index)
		{
			// The index must lie between 0 and the current count, or List.Insert throws after the
			// duck has already been reparented.
			duck.transform.parent = transform;
			duck.transform.localScale = k_duckScale;
			m_ducks.Insert(index, duck);
		}

		public virtual Duck GiveADuck(Transform newParent)
		{
			Duck duck = null;
			if(GetDuckCount() > 0)
			{
				duck = m_ducks[0];
				// Delegates to the overload below, which removes the duck and reparents it.
				GiveADuck(duck, newParent);
			}
			return duck;
		}

		public virtual Duck GiveADuckAtPosition(Transform newParent, int index)
		{
			Duck duck = null;
			if(GetDuckCount() > index)
			{
				duck = m_ducks[index];
				GiveADuck(duck, newParent);
			}
			return duck;
		}

		public virtual bool GiveADuck(Duck duck, Transform newParent)
		{
			// A duck this keeper does not hold is left alone, and false is returned.
			if (m_ducks.Contains(duck))
			{
				m_ducks.Remove(duck);
				duck.transform.parent = newParent;
				return true;
			}
			return false;
		}

		public virtual int GetDuckCount()
		{
			return m_ducks.Count;
		}

		public virtual List<Duck> GetDucks()
		{
			// This is the live list, not a copy, so callers see and can change its contents.
			return m_ducks;
		}

		protected GameController GameControllerInstance
		{
			get { return MonoSingleton<GameController>.Instance; }
		}

		protected Brace BraceInstance
		{
			get { return MonoSingleton<GameController>.Instance.m_brace; }
		}

		protected Launcher LauncherInstance
		{
			get { return MonoSingleton<GameController>.Instance.m_launcher; }
		}

		protected Catcher CatcherInstance
		{
			get { return MonoSingleton<GameController>.Instance.m_catcher; }
		}

		protected Playfield PlayfieldInstance
		{
			get { return MonoSingleton<GameController>.Instance.m_playfield; }
		}

		protected DuckReturn ReturnInstance
		{
			get { return MonoSingleton<GameController>.Instance.m_return; }
		}

        protected void FreezeDuck(Duck duck)
        {
            duck.enabled = false;
            duck.PhysicsEnabled = false;

            Rigidbody rb = duck.gameObject.rigidbody;
            // Both velocities are cleared so the duck stops where it is.
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.isKinematic = true;
            rb.isKinematic = false;
        }

		public void PlaySound(SoundDictionary.ClipType clipType)
		{
			m_attachedAudioSource.Play(clipType, false, true);
		}

		public void PlayOnce(SoundDictionary.ClipType clipType)
		{
			m_attachedAudioSource.PlayOnce(clipType);
		}

		public void StopSound()
		{
			m_attachedAudioSource.Stop();
		}
	}
}

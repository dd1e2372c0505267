/*
 * Watches its child trigger colliders. When a duck enters one, it hands the duck to
 * GameController.HandleADuckReturn with true, plays the return sound and records a RETURN
 * telemetry event.
 */
using UnityEngine;


namespace Pinball
{
	public class DuckReturn : DuckKeeperBase
	{
		private const float k_positionOffset = 5.0f;
		public AudioClip m_returnSound;

		protected override void Awake()
		{
			base.Awake();

			// A zero count of attached colliders is logged as an error.
			if (ChildCollider.AttachChildEnterDelegate(transform, OnTriggerEnter) == 0)
			{
				DebugExt.Error("Duck return failed to attach any child colliders. It should have at least 1");
			}
		}

		void OnTriggerEnter(Collider collider)
		{
			if (collider.tag == "Duck")
			{
				Duck duck = collider.gameObject.GetComponent<Duck>();
				MonoSingleton<GameController>.Instance.HandleADuckReturn(duck, true);
                PlaySound(SoundDictionary.ClipType.RETURN_OK);
				MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.RETURN, string.Empty, 0);
           }
		}
	}
}

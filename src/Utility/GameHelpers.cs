using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
	public static class GameHelpers
	{
		// Easing of a normalized time; t is clamped to 0..1, so each curve gives 0 at t <= 0 and 1 at t >= 1.
		public static float EaseIn(float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			return t * t;
		}

		public static float EaseOut(float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			return 1f - (1f - t) * (1f - t);
		}

		public static float EaseInOut(float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			return t * t * (3f - 2f * t);
		}

		/// <summary>
		/// Eased 0..1..0 oscillation: 0 at time 0, 1 at time = period, 0 again at 2 * period.
		/// </summary>
		public static float PingPongWithEase(float time, float period)
		{
			if (period <= 0f)
			{
				return 0f;
			}
			float t = time % (2f * period);
			if (t < 0f)
			{
				t += 2f * period;
			}
			if (t > period)
			{
				t = 2f * period - t;
			}
			return EaseInOut(t / period);
		}

		/// <summary>
		/// Angle in degrees from 'from' to 'to', positive when turning clockwise about 'axis'.
		/// </summary>
		public static float AngleSigned(Vector3 from, Vector3 to, Vector3 axis)
		{
			return Mathf.Atan2(Vector3.Dot(axis, Vector3.Cross(from, to)), Vector3.Dot(from, to)) * Mathf.Rad2Deg;
		}

		public static T GetChildWithName<T>(Transform parent, string name) where T : Component
		{
			Transform child = GetChildTransformWithName(parent, name);
			return child != null ? child.GetComponent<T>() : null;
		}

		public static GameObject GetChildGameObjectWithName(GameObject parent, string name)
		{
			if (parent == null)
			{
				return null;
			}
			Transform child = GetChildTransformWithName(parent.transform, name);
			return child != null ? child.gameObject : null;
		}

		/// <summary>
		/// Searches the whole subtree under parent (not parent itself), nearest level first,
		/// inactive children included.
		/// </summary>
		public static Transform GetChildTransformWithName(Transform parent, string name)
		{
			if (parent == null)
			{
				return null;
			}
			Queue<Transform> open = new Queue<Transform>();
			open.Enqueue(parent);
			while (open.Count > 0)
			{
				foreach (Transform child in open.Dequeue())
				{
					if (child.name == name)
					{
						return child;
					}
					open.Enqueue(child);
				}
			}
			return null;
		}

		/// <summary>
		/// Bounds enclosing every Renderer on root and under it; zero-sized at root's position when
		/// there is none.
		/// </summary>
		public static Bounds GetRenderBoundsWithChildren(Transform root)
		{
			Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
			if (renderers.Length == 0)
			{
				return new Bounds(root.position, Vector3.zero);
			}
			Bounds bounds = renderers[0].bounds;
			for (int i = 1; i < renderers.Length; ++i)
			{
				bounds.Encapsulate(renderers[i].bounds);
			}
			return bounds;
		}
	}
}

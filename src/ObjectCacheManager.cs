using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool. Spawn reuses an instance of the same prefab that was despawned (reactivated, back
/// at the root, at the new position and rotation) or instantiates a new one. Despawn deactivates a
/// pooled instance and keeps it for reuse; an object the pool did not spawn is destroyed.
/// </summary>
public static class ObjectCacheManager
{
	// Pool key of every instance the pool spawned: the prefab's GameObject, or the component type.
	private static readonly Dictionary<GameObject, object> m_keyOfInstance = new Dictionary<GameObject, object>();
	private static readonly Dictionary<object, List<GameObject>> m_freeInstances = new Dictionary<object, List<GameObject>>();

	public static T Spawn<T>(Object prefab, Vector3 position, Quaternion rotation) where T : Object
	{
		GameObject prefabObject = GetGameObject(prefab);
		if (prefabObject == null)
		{
			return Object.Instantiate(prefab, position, rotation) as T;
		}

		GameObject instance = TakeFree(prefabObject, position, rotation);
		if (instance == null)
		{
			instance = (GameObject)Object.Instantiate(prefabObject, position, rotation);
			m_keyOfInstance[instance] = prefabObject;
		}

		if (instance is T)
		{
			return instance as T;
		}
		foreach (Component component in instance.GetComponents<Component>())
		{
			if (component is T)
			{
				return component as T;
			}
		}
		return null;
	}

	/// <summary>
	/// Without a prefab: a new GameObject carrying a new T (or a despawned one of the same kind).
	/// </summary>
	public static T Spawn<T>(Vector3 position, Quaternion rotation) where T : Component
	{
		GameObject instance = TakeFree(typeof(T), position, rotation);
		if (instance == null)
		{
			instance = new GameObject();
			instance.name = typeof(T).Name;
			Place(instance, position, rotation);
			instance.AddComponent<T>();
			m_keyOfInstance[instance] = typeof(T);
		}
		return instance.GetComponent<T>();
	}

	public static void Despawn(Object obj)
	{
		GameObject instance = GetGameObject(obj);
		if (instance == null)
		{
			return;
		}

		object key;
		if (!m_keyOfInstance.TryGetValue(instance, out key))
		{
			Object.Destroy(instance);
			return;
		}

		List<GameObject> free = GetFreeList(key);
		if (!free.Contains(instance))
		{
			instance.SetActive(false);
			free.Add(instance);
		}
	}

	public static void Despawn(Object obj, float delay)
	{
		GameObject instance = GetGameObject(obj);
		if (delay <= 0f || instance == null)
		{
			Despawn(obj);
			return;
		}

		DelayedDespawn timer = instance.GetComponent<DelayedDespawn>();
		if (timer == null)
		{
			timer = instance.AddComponent<DelayedDespawn>();
		}
		timer.StartCoroutine(DelayedDespawn.CoDespawn(instance, delay));
	}

	private static GameObject GetGameObject(Object obj)
	{
		if (obj is GameObject)
		{
			return (GameObject)obj;
		}
		Component component = obj as Component;
		return component != null ? component.gameObject : null;
	}

	private static List<GameObject> GetFreeList(object key)
	{
		List<GameObject> free;
		if (!m_freeInstances.TryGetValue(key, out free))
		{
			free = new List<GameObject>();
			m_freeInstances[key] = free;
		}
		return free;
	}

	private static GameObject TakeFree(object key, Vector3 position, Quaternion rotation)
	{
		List<GameObject> free = GetFreeList(key);
		while (free.Count > 0)
		{
			GameObject instance = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
			// Skips instances destroyed while pooled (scene change, destroyed parent).
			if (instance == null)
			{
				m_keyOfInstance.Remove(instance);
				continue;
			}
			instance.transform.parent = null;
			Place(instance, position, rotation);
			instance.SetActive(true);
			return instance;
		}
		return null;
	}

	private static void Place(GameObject instance, Vector3 position, Quaternion rotation)
	{
		instance.transform.position = position;
		// default(Quaternion) (all zero) is taken as no rotation.
		bool isZero = rotation.x == 0f && rotation.y == 0f && rotation.z == 0f && rotation.w == 0f;
		instance.transform.rotation = isZero ? Quaternion.identity : rotation;
	}

	// Waits on the instance itself, so destroying the instance cancels the pending despawn.
	private class DelayedDespawn : MonoBehaviour
	{
		public static IEnumerator CoDespawn(GameObject instance, float delay)
		{
			yield return new WaitForSeconds(delay);
			Despawn(instance);
		}
	}
}

// Marks an object that holds cached work (GLBatch).
public interface ICache
{
}

// How a cache of CachedObjects grows.
public interface IResizeBehaviour
{
}

// Grows a cache by a fixed number of objects at a time.
public class BlockResizeCache : IResizeBehaviour
{
	public readonly int m_blockSize;

	public BlockResizeCache(int blockSize)
	{
		m_blockSize = blockSize;
	}
}

// A component kept in a cache; the subclass tells how that cache grows.
public abstract class CachedObjectBase : MonoBehaviour
{
	protected virtual void OnEnable()
	{
	}

	protected abstract IResizeBehaviour GetResizeBehaviour();
}

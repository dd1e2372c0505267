using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object cache. Every spawn is a fresh instance, as the menu stack expects ("every push spawns a
/// fresh instance"), so a menu comes back with its prefab's focus and state; despawn destroys it.
/// </summary>
public static class ObjectCacheManager
{
	public static T Spawn<T>(Object prefab, Vector3 position, Quaternion rotation) where T : Object
	{
		Object instance = Object.Instantiate(prefab, position, rotation);
		GameObject go = instance is Component ? ((Component)instance).gameObject : instance as GameObject;
		if (go == null || instance is T)
		{
			return instance as T;
		}
		return typeof(T) == typeof(GameObject) ? go as T : go.GetComponent(typeof(T)) as T;
	}

	/// <summary>
	/// Without a prefab: a new GameObject carrying a new T.
	/// </summary>
	public static T Spawn<T>(Vector3 position, Quaternion rotation) where T : Component
	{
		GameObject instance = new GameObject(typeof(T).Name);
		instance.transform.position = position;
		return instance.AddComponent<T>();
	}

	public static void Despawn(Object obj)
	{
		Despawn(obj, 0f);
	}

	public static void Despawn(Object obj, float delay)
	{
		Object.Destroy(obj is Component ? ((Component)obj).gameObject : obj, delay);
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

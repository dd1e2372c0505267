/*
 * Shared runtime helpers: debug logging and asserts, most of them compiled only under DEBUG, a
 * MonoBase root that records application quit, lazily created singletons for scene components and
 * plain classes, and extension methods for arrays, lists, sequences and dictionaries.
 * MonoSingleton parents each object it creates under the single object that DynamicObjectRoot
 * finds or makes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CustomDuck : MonoBase
{
}

public static class DebugExt
{
	public static int ERROR;
	public static int WARNING;
	const  int MAX_LOG_ID = 32;
	/// <summary>
	/// The setter clamps to 0–4, so 7 stores 4; Log(string) prints at 2 or more, and Log(int,
	/// string) at 1 or more unless the id is ERROR.
	/// </summary>
	public static int Verbose
	{
		get
		{
			return m_verbose;
		}
		set
		{
			m_verbose = Mathf.Clamp(value, 0, 4);
		}
	}
	private static int  m_verbose     = 2;
	private static int  m_nextDebugId = 0;
	private static string[] m_msgType;
	/// <summary>
	/// Returns the slot already holding name, else claims the next free one; once all 32 slots are
	/// taken, a new name gets 0, the UNKNOWN slot.
	/// </summary>
	public static int GetLogId(string name)
	{
		if (m_msgType == null)
		{
			m_msgType    = new string[MAX_LOG_ID];
			m_msgType[0] = "UNKNOWN";
		}
		int index = Array.IndexOf(m_msgType, name);
		if (index >= 0)
		{
			return index;
		}
		else if (m_nextDebugId >= MAX_LOG_ID)
		{
			return 0;
		}
		index = m_nextDebugId;
		m_msgType[index] = name;
		m_nextDebugId++;
		return index;
	}

	public static void Init()
	{
		// Counting from 1 keeps slot 0, named UNKNOWN at allocation, from being given to a new
		// name.
		m_nextDebugId = 1;
		Verbose = 1;
		ERROR = GetLogId("ERROR");
		WARNING = GetLogId("WARNING");
	}

	/// <summary>
	/// Drops the first numFramesSkip lines of the trace; with 1, that is the helper that threw, so
	/// the trace starts at its caller. The trimmed text is built once, then cached.
	/// </summary>
	public class AssertException : System.Exception
	{
		public AssertException(string msg, int numFramesSkip = 1) : base(msg)
		{
			m_frameSkip = numFramesSkip;
		}
		public AssertException(int numFramesSkip = 1) : base()
		{
			m_frameSkip = numFramesSkip;
		}
		public override string StackTrace
		{
			get
			{
				if(m_stacktrace == string.Empty)
				{
					var lines = base.StackTrace.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);
					var subset = lines.Slice(m_frameSkip);
					m_stacktrace = string.Join(System.Environment.NewLine, subset);
				}
				return m_stacktrace;
			}
		}
		private int m_frameSkip = 0;
		private string m_stacktrace = string.Empty;
	}
	/// <summary>
	/// Conditional("DEBUG") removes each call, argument evaluation included, from builds without
	/// the DEBUG symbol, so these checks never throw there.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void Assert(bool Condition, string msg = "")
	{
		if (!Condition)
		{
			throw new AssertException(msg, 1);
		}
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public static void NotImplemented()
	{
		throw new AssertException("NOT IMPLEMENTED", 1);
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public static void NotNull(object obj)
	{
		if (obj == null)
		{
			throw new AssertException("ArgumentNullException: " + obj, 1);
		}
	}
	
	[System.Diagnostics.Conditional("DEBUG")]
	public static void Log(string msg)
	{
		if (Application.isEditor && Verbose >= 2)
		{
			Debug.Log("[UNKNOWN] : " + msg);
		}
	}
	public static void Error(string msg)
	{
	}
	public static void Warning(string msg)
	{
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public static void Warning(bool condition, string msg)
	{
		if (!condition)
		{
		}
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public static void Log(int id, string msg)
	{
		// ERROR messages print even at Verbose 0; an id past the table's end throws, and the catch
		// hands msg to Error.
		if (Application.isEditor && (Verbose > 0 || id == ERROR))
		{
			try
			{
				string strId = m_msgType[id];
				Debug.Log("[" + strId + "] : " + msg + System.Environment.NewLine);
			}
			catch (System.Exception)
			{
				Error(msg);
			}
		}
	}
}

public static class TimeExt
{
	public static float deltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}
}

public class MonoBase : MonoBehaviour
{
	/// <summary>
	/// One flag is shared by every MonoBase subclass, since the class is not generic; the first
	/// OnApplicationQuit sets it and nothing here clears it.
	/// </summary>
	protected static bool m_isApplicationQuit = false;
	virtual protected void OnApplicationQuit()
	{
		m_isApplicationQuit = true;
	}
	protected virtual void Awake()
	{

	}

}

public class DynamicObjectRoot : MonoBase
{
	public static void Init()
	{
		int dynamicObjectRootInstanceId = DynamicObjectRoot.Instance.GetInstanceID();
	}

	/// <summary>
	/// Finds the object named _DynamicObjectRoot or creates an empty one; a destroyed cached object
	/// compares equal to null in Unity, so it is found again.
	/// </summary>
	public static GameObject Instance
	{
		get
		{
			if(instance == null)
			{
				string goName = "_" + typeof(DynamicObjectRoot).Name;
				instance = GameObject.Find(goName);
				if (instance == null)
				{
					instance = new GameObject();
					instance.name = goName;
				}
			}
			return instance;
		}
	}

	protected static GameObject instance;

    void OnDestroy()
    {

        instance = null;
    }
}

/// <summary>
/// Each closed type keeps its own static instance; Instance reuses an existing T component in the
/// scene, else creates a GameObject named _ plus the type name, such as _EventCenter, and adds T to
/// it.
/// </summary>
public class MonoSingleton<T> : MonoBase where T : MonoBehaviour
{
	public static void Create()
	{
		int singletonIsntanceId = Instance.GetInstanceID();
	}

	public static T Instance
	{
		get
		{
			if (instance == null)
			{				
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					string goName = "_" + typeof(T).Name;
					GameObject gob = new GameObject();
					instance = gob.AddComponent<T>();
					gob.name = goName;
					if(typeof(T) != typeof(DynamicObjectRoot))
						gob.transform.parent = DynamicObjectRoot.Instance.transform;
				}
			}
			return instance;
		}
	}
	
	protected static T instance;

    void OnDestroy()
    {
        instance = null;
    }
}

/// <summary>
/// Builds T with its parameterless constructor on first read, using double-checked locking under
/// volatile so threads see the published instance; Destroy drops the reference, so the next read
/// builds a fresh T.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static object _syncobj              = new object();
	private static volatile T _instance = null;

	public static void Create()
	{
		T singleton = Singleton<T>.Instance;
	}

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				lock (_syncobj)
				{
					if (_instance == null)
					{
						_instance = new T();
					}
				}
			}
			return _instance;
		}
	}

	public static void Destroy()
	{
		_instance = null;
	}
}

public class CachedObject : CachedObjectBase
{
	private static BlockResizeCache m_resizeBehaviour = new BlockResizeCache(1);

	override protected void OnEnable()
	{
	}

	protected override IResizeBehaviour GetResizeBehaviour()
	{
		return m_resizeBehaviour;
	}
}

public static class ArrayExt
{
	public static void Resize<T>(ref T[] array, int newSize)
	{
		System.Array.Resize<T>(ref array, newSize);
	}
	/// <summary>
	/// A null other leaves array as it is; otherwise [1,2] plus [3] grows array to length 3 and
	/// copies 3 into index 2.
	/// </summary>
	public static void Append<T>(ref T[] array, T[] other)
	{
		if (other == null)
		{
			return;
		}
		int count = array.Length;
		System.Array.Resize(ref array, count + other.Length);
		System.Array.Copy(other, 0, array, count, other.Length);
	}
	/// <summary>
	/// The cast to object lets the null check compile for any T; value types never fail it.
	/// </summary>
	public static void PushBack<T>(ref T[] array, T val)
	{
        if ((object)val == null)
		{
			throw new System.ArgumentNullException();
		}
		int count = array.Length;
		System.Array.Resize<T>(ref array, count + 1);
		array[count] = val;
	}
	/// <summary>
	/// Clamps the start to the length and the length to what remains, so on 5 elements Slice(2)
	/// returns elements 2 to 4 and Slice(7) returns an empty array.
	/// </summary>
	public static T[] Slice<T>(this T[] array, int startIndex, int length = int.MaxValue)
	{
		startIndex = System.Math.Min(startIndex, array.Length);
		length = System.Math.Min(length, array.Length - startIndex);
		T[] result = new T[length];
		System.Array.Copy(array, startIndex, result, 0, length);
		return result;
	}
	public static T[] Subset<T>(this T[] array, int startIndex, int length = int.MaxValue)
	{
		return Slice<T>(array, startIndex, length);
	}
	/// <summary>
	/// The same reference, both null included, is equal; one null or differing lengths is not;
	/// elements compare with EqualityComparer&lt;T&gt;.Default.
	/// </summary>
	public static bool CompareValues<T>(this T[] lhs, T[] rhs)
	{
		if(object.ReferenceEquals(lhs, rhs))
		{
			return true;
		}
		if (lhs == null || rhs == null)
		{
			return false;
		}
		if (lhs.Length != rhs.Length)
		{
			return false;
		}
		var eqComparer = System.Collections.Generic.EqualityComparer<T>.Default;
		for(int i=0; i<lhs.Length; i++)
		{
			if(!eqComparer.Equals(lhs[i], rhs[i]))
			{
				return false;
			}
		}
		return true;
	}

	public static bool Contains<T>(this T[] self, T val)
	{
		return System.Array.IndexOf(self, val) >= 0;
	}

	public static T2[] ConvertAll<T1, T2>(this T1[] self, System.Converter<T1, T2> converter)
	{
		return System.Array.ConvertAll(self, converter);
	}

	public static T[] ShallowCopy<T>(this T[] self)
	{
		T[] result = new T[self.Length];
		self.CopyTo(result, 0);
		return result;
	}
}

namespace System.Collections
{
	public static class ArrayListExt
	{
		public static object PopBack(this ArrayList array)
		{
			int lastIndex = array.Count - 1;
			object result = array[lastIndex];
			array.RemoveAt(lastIndex);
			return result;
		}
		public static object Pop(this ArrayList array)
		{
			return PopBack(array);
		}
	}
}

namespace System.Collections.Generic
{
	public static class ListExt
	{
		public static T Last<T>(this List<T> self)
		{
			return self[self.Count-1];
		}

		public static T PopFront<T>(this List<T> array)
		{
			T result = array[0];
			array.RemoveAt(0);
			return result;
		}
		public static T PopBack<T>(this List<T> array)
		{
			int lastIndex = array.Count - 1;
			T result = array[lastIndex];
			array.RemoveAt(lastIndex);
			return result;
		}
		public static T Pop<T>(this List<T> array)
		{
			return PopBack<T>(array);
		}
		/// <summary>
		/// In-place swap shuffle: i walks from Count down to 2, each step drawing k from
		/// RandomExt.Next(i) before the decrement and swapping slot k with slot i-1; for Count 3,
		/// slots 2 and then 1 take the drawn elements.
		/// </summary>
		public static List<T> ShuffleFast<T>(this List<T> array)
		{
			int i = array.Count;
			while (i > 1)
			{
				int k = global::RandomExt.Next(i);
				--i;
				T temp = array[k];
				array[k] = array[i];
				array[i] = temp;
			}
			return array;
		}
		public static bool AddUnique<T>(this List<T> self, T val)
		{
			bool contains = self.Contains(val);
			if(!contains)
				self.Add(val);
			return !contains;
		}

	}

	public static class IEnumerableExt
	{
		public static int FindIndex<T>(this IEnumerable<T> items, System.Func<T, bool> predicate)
		{
			if (items == null) throw new System.ArgumentNullException("items");
			if (predicate == null) throw new System.ArgumentNullException("predicate");

			int retVal = 0;
			foreach (var item in items)
			{
				if (predicate(item)) return retVal;
				retVal++;
			}
			return -1;
		}

		/// <summary>
		/// Runs to the end of the longer sequence, padding the shorter with default: [1,2,3] with
		/// [a] yields (1,a), (2,null), (3,null); nothing is read until the result is enumerated.
		/// </summary>
		static public IEnumerable<KeyValuePair<T, U>> Zip<T, U>(IEnumerable<T> first, IEnumerable<U> second)
		{
			IEnumerator<T> firstEnumerator = first.GetEnumerator();
			IEnumerator<U> secondEnumerator = second.GetEnumerator();

			while (firstEnumerator.MoveNext())
				if (secondEnumerator.MoveNext())
					yield return new KeyValuePair<T, U>(firstEnumerator.Current, secondEnumerator.Current);
				else
					yield return new KeyValuePair<T, U>(firstEnumerator.Current, default(U));

			while (secondEnumerator.MoveNext())
				yield return new KeyValuePair<T, U>(default(T), secondEnumerator.Current);
		}

		/// <summary>
		/// Walks both in step, failing on the first unequal pair or when other ends first; the
		/// final MoveNext fails it when other is longer.
		/// </summary>
		public static bool CompareValues<T>(this IEnumerable<T> self, IEnumerable<T> other)
		{
			if (self == null)
			{
				throw new System.ArgumentNullException("self");
			}
			if (other == null)
			{
				throw new System.ArgumentNullException("other");
			}
			IEnumerator<T> it1 = self.GetEnumerator();
			IEnumerator<T> it2 = other.GetEnumerator();
			while(it1.MoveNext())
			{
				if(!it2.MoveNext())
				{
					return false;
				}
				if(!it1.Current.Equals(it2.Current))
				{
					return false;
				}
			}
			return !it2.MoveNext();
		}
	}

	public static class DictionaryExt
	{
		/// <summary>
		/// Writes through the indexer, so a key already in self takes other's value instead of
		/// throwing.
		/// </summary>
		public static void Append<T1, T2>(this Dictionary<T1, T2> self, Dictionary<T1, T2> other)
		{
			foreach(KeyValuePair<T1, T2> item in other)
			{
				self[item.Key] = item.Value;
			}
		}
	}
}

// Stand-in for Unity's player loop: the host API (frames, scenes, input clicks, touches), Time, messages by name and coroutines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_deltaTime, s_time, s_realtime, s_fixedTime, s_levelLoadTime;
		internal static int s_frameCount;
		public static float deltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// RunFrame never reads maximumDeltaTime: deltaTime is always FrameStep times timeScale, so
		/// it is neither measured nor capped as it is in Unity.
		/// </summary>
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeScale { get; set; } = 1f;
	}

	public static class EngineLoop
	{
		public static float FrameStep = 1f / 60f;
		public static Func<string, bool> SceneBuilder;
		public static List<string> SceneNames;
		public static bool QuitRequested;
		public static Action<string> Output = Console.WriteLine;
		public static List<string> GuiLines = new List<string>();
		// How long a frame waits at its start for HTTP requests in flight (so that replies land in the next frame).
		public static int NetworkWaitMs = 10000;
		// Exceptions thrown by the game's messages and coroutines are logged like Unity does; set this to rethrow them.
		public static bool RethrowExceptions;

		static string s_persistentDataPath;
		public static string PersistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					s_persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(s_persistentDataPath))
					{
						s_persistentDataPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "persistent");
					}
				}
				System.IO.Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> s_mainThread = new ConcurrentQueue<Action>();
		static readonly List<Task> s_inFlight = new List<Task>();
		static readonly List<string> s_clicks = new List<string>();
		static readonly List<Action> s_endOfFrame = new List<Action>();
		static string s_pendingLevel, s_typed;

		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.parent == null)
				{
					Protect(() => DestroyNow(go));
				}
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			s_endOfFrame.Clear();
			s_clicks.Clear();
			s_typed = null;
			GuiLines.Clear();
			Coroutines.Clear();
			lock (s_inFlight)
			{
				s_inFlight.Clear();
			}
			while (s_mainThread.TryDequeue(out _))
			{
			}
			s_pendingLevel = null;
			Generation++;
			QuitRequested = false;
			Time.s_deltaTime = Time.s_time = Time.s_realtime = Time.s_fixedTime = Time.s_levelLoadTime = 0f;
			Time.s_frameCount = 0;
			Time.timeScale = 1f;
			Application.s_loadedLevelName = "";
			Input.Clear();
			Resources.ClearCache();
			PlayerPrefs.s_values = null;
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				RunFrame();
			}
		}

		public static void RunFrame()
		{
			Time.s_frameCount++;
			Time.s_deltaTime = FrameStep * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			// realtimeSinceStartup advances by FrameStep, unscaled, rather than by wall-clock time
			// as in Unity; with FrameStep 1/60 it reads 1 after 60 frames, however long they took.
			Time.s_realtime += FrameStep;
			Input.BeginFrame();
			DeliverBackground();
			CallStart();
			float frameDelta = Time.s_deltaTime, frameTime = Time.s_time;
			while (Time.fixedDeltaTime > 0f && Time.s_fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f)
			{
				Time.s_fixedTime += Time.fixedDeltaTime;
				Time.s_time = Time.s_fixedTime;
				Time.s_deltaTime = Time.fixedDeltaTime;
				foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
				{
					// Bodies are integrated before FixedUpdate is sent, while Unity sends
					// FixedUpdate first and then steps physics; no collisions or triggers are
					// detected here, so contacts come only from SendTouch.
					body.Integrate(Time.fixedDeltaTime);
				}
				Broadcast("FixedUpdate");
			}
			Time.s_time = frameTime;
			Time.s_deltaTime = frameDelta;
			Broadcast("Update");
			Coroutines.Run(false);
			Broadcast("LateUpdate");
			GuiLines.Clear();
			Broadcast("OnGUI");
			Coroutines.Run(true);
			foreach (Action a in s_endOfFrame.ToArray())
			{
				a();
			}
			s_endOfFrame.Clear();
			ProcessDestroyQueue();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadLevelNow(level);
			}
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		public static void LoadScene(string resourcesPath) { Prefabs.LoadScene(resourcesPath); }

		public static List<GameObject> Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in s_objects)
			{
				if (go.transform.parent == null && !go.m_destroyed)
				{
					roots.Add(go);
				}
			}
			return roots;
		}

		public static void ClickGui(string text) { s_clicks.Add(text); }

		// The next IMGUI text field drawn takes this text, as if typed into it.
		public static void TypeGui(string text) { s_typed = text; }
		internal static string TakeTyped()
		{
			string text = s_typed;
			s_typed = null;
			return text;
		}

		internal static bool TakeClick(string text)
		{
			return s_clicks.Remove(text ?? "");
		}

		// phase "Enter" when the two meet, "Stay" while they touch, "Exit" when they part.
		public static void SendTouch(GameObject a, GameObject b, string phase = "Enter")
		{
			Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
			// Unlike Unity, neither object needs a Rigidbody for these messages, and a missing
			// collider is passed as null; the Collision's point is the midpoint of the two
			// positions, and its normal points from the other object toward the receiver.
			if ((ca != null && ca.isTrigger) || (cb != null && cb.isTrigger))
			{
				a.SendMessage("OnTrigger" + phase, cb, SendMessageOptions.DontRequireReceiver);
				b.SendMessage("OnTrigger" + phase, ca, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				a.SendMessage("OnCollision" + phase, new Collision(cb, b, (a.transform.position + b.transform.position) * 0.5f, (a.transform.position - b.transform.position).normalized), SendMessageOptions.DontRequireReceiver);
				b.SendMessage("OnCollision" + phase, new Collision(ca, a, (a.transform.position + b.transform.position) * 0.5f, (b.transform.position - a.transform.position).normalized), SendMessageOptions.DontRequireReceiver);
			}
		}

		// Background work (HTTP) hands its results to the main thread through here; they run at the start of a frame.
		// An answer to a request made before the last Reset is dropped.
		internal static int Generation;
		internal static void Post(int generation, Action action)
		{
			if (generation == Generation)
			{
				s_mainThread.Enqueue(action);
			}
		}
		internal static void Track(Task task)
		{
			lock (s_inFlight)
			{
				s_inFlight.Add(task);
			}
		}

		static void DeliverBackground()
		{
			Task[] tasks;
			lock (s_inFlight)
			{
				tasks = s_inFlight.ToArray();
				s_inFlight.RemoveAll(t => t.IsCompleted);
			}
			if (tasks.Length > 0 && NetworkWaitMs > 0)
			{
				try
				{
					Task.WaitAll(tasks, NetworkWaitMs);
				}
				catch (AggregateException)
				{
				}
			}
			while (s_mainThread.TryDequeue(out Action action))
			{
				Protect(action);
			}
		}

		internal static void Protect(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				ReportException(e);
			}
		}

		internal static void ReportException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			if (RethrowExceptions)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
			}
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void AtEndOfFrame(Action action) { s_endOfFrame.Add(action); }

		internal static IEnumerable<GameObject> SceneObjects() { return s_objects.ToArray(); }

		internal static void Register(GameObject go) { s_objects.Add(go); }

		static void CallStart()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_started && b.m_awoken && !b.m_destroyed && b.m_enabled && b.gameObject.activeInHierarchy)
				{
					b.m_started = true;
					IEnumerator routine = Messages.Call(b, "Start", null, false) as IEnumerator;
					if (routine != null)
					{
						Coroutines.Start(b, routine);
					}
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && !b.m_destroyed && b.m_enabled && b.gameObject.activeInHierarchy)
				{
					Messages.Send(b, message, null, false);
				}
			}
		}

		internal static void SendToAll(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_awoken)
				{
					Messages.Send(b, message, null, false);
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				s_behaviours.Add(b);
				if (c.gameObject.activeInHierarchy)
				{
					Activate(b);
				}
			}
		}

		static void Activate(MonoBehaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Messages.Send(b, "Awake", null, false);
			}
			if (b.m_enabled && !b.m_onEnableSent && !b.m_destroyed && b.gameObject.activeInHierarchy)
			{
				b.m_onEnableSent = true;
				Messages.Send(b, "OnEnable", null, false);
			}
		}

		static void Deactivate(MonoBehaviour b)
		{
			if (b.m_onEnableSent)
			{
				b.m_onEnableSent = false;
				Messages.Send(b, "OnDisable", null, false);
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null || !b.gameObject.m_inScene || b.m_destroyed)
			{
				return;
			}
			if (b.m_enabled && b.gameObject.activeInHierarchy)
			{
				Activate(b);
			}
			else if (!b.m_enabled)
			{
				Deactivate(b);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (!go.m_inScene || go.m_destroyed)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_destroyed)
				{
					continue;
				}
				if (nowActive)
				{
					Activate(b);
				}
				else
				{
					Deactivate(b);
					Coroutines.StopAll(b);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf && child.gameObject.activeInHierarchy == nowActive)
				{
					HierarchyActiveChanged(child.gameObject, nowActive);
				}
			}
		}

		// Puts a built tree (a prefab copy or a scene root) into the scene, then sends Awake/OnEnable down the tree.
		internal static void EnterScene(params GameObject[] roots)
		{
			foreach (GameObject root in roots)
			{
				Mark(root);
			}
			foreach (GameObject root in roots)
			{
				if (root.activeInHierarchy)
				{
					HierarchyActiveChanged(root, true);
				}
			}
		}

		static void Mark(GameObject go)
		{
			go.m_inScene = true;
			s_objects.Add(go);
			foreach (Component c in go.m_components)
			{
				if (c is MonoBehaviour)
				{
					s_behaviours.Add((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform.m_children)
			{
				Mark(child.gameObject);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroyQueue()
		{
			for (int i = 0; i < s_destroyQueue.Count; i++)
			{
				if (s_destroyQueue[i].Value <= Time.time + 1e-5f)
				{
					Object obj = s_destroyQueue[i].Key;
					s_destroyQueue.RemoveAt(i--);
					DestroyNow(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					HierarchyActiveChanged(go, false);
				}
				SendDestroy(go);
				if (go.transform.m_parent != null)
				{
					go.transform.m_parent.m_children.Remove(go.transform);
					go.transform.m_parent = null;
				}
				Kill(go);
			}
			else if (comp is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (comp != null)
			{
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null)
				{
					Deactivate(b);
					Coroutines.StopAll(b);
					if (b.m_awoken && !b.m_destroySent)
					{
						b.m_destroySent = true;
						Messages.Send(b, "OnDestroy", null, false);
					}
				}
				comp.m_destroyed = true;
				comp.gameObject.m_components.Remove(comp);
			}
			else
			{
				if (obj is ScriptableObject)
				{
					Messages.Send(obj, "OnDestroy", null, false);
				}
				obj.m_destroyed = true;
			}
		}

		static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.m_awoken && !b.m_destroySent && !b.m_destroyed)
				{
					b.m_destroySent = true;
					Coroutines.StopAll(b);
					Messages.Send(b, "OnDestroy", null, false);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				SendDestroy(child.gameObject);
			}
		}

		static void Kill(GameObject go)
		{
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				Kill(child.gameObject);
			}
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
			}
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		internal static void RequestLevel(string name) { s_pendingLevel = name; }

		static void LoadLevelNow(string name)
		{
			foreach (GameObject root in Roots())
			{
				if (!root.m_dontDestroyOnLoad)
				{
					DestroyNow(root);
				}
			}
			s_destroyQueue.RemoveAll(e => e.Key == null);
			BuildLevel(name);
		}

		internal static void BuildLevel(string name)
		{
			if (SceneNames == null)
			{
				SceneNames = new List<string>();
			}
			if (!SceneNames.Contains(name))
			{
				SceneNames.Add(name);
			}
			Application.s_loadedLevelName = name;
			Time.s_levelLoadTime = Time.s_time;
			if (SceneBuilder == null || !SceneBuilder(name))
			{
				Debug.LogError("no such scene: " + name);
			}
		}

	}

	// Finds and calls the methods Unity calls by name: most-derived type first, public or private.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			lock (s_cache)
			{
				if (s_cache.TryGetValue((type, name), out MethodInfo[] found))
				{
					return found;
				}
				found = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					List<MethodInfo> list = new List<MethodInfo>();
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						{
							list.Add(m);
						}
					}
					if (list.Count > 0)
					{
						list.Sort((a, b) => a.GetParameters().Length - b.GetParameters().Length);
						found = list.ToArray();
						break;
					}
				}
				s_cache[(type, name)] = found;
				return found;
			}
		}

		internal static bool Send(Object target, string name, object arg, bool hasArg)
		{
			return Invoke(target, name, arg, hasArg, out _);
		}

		internal static object Call(Object target, string name, object arg, bool hasArg)
		{
			Invoke(target, name, arg, hasArg, out object result);
			return result;
		}

		static bool Invoke(Object target, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (!hasArg || chosen == null)
					{
						chosen = m;
						args = null;
					}
					if (!hasArg)
					{
						break;
					}
				}
				else if (TryConvert(arg, ps[0].ParameterType, out object converted))
				{
					chosen = m;
					args = new[] { converted };
					break;
				}
			}
			if (chosen == null)
			{
				return false;
			}
			try
			{
				result = chosen.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineLoop.ReportException(e);
			}
			return true;
		}

		static bool TryConvert(object arg, Type type, out object converted)
		{
			converted = arg;
			if (arg == null)
			{
				converted = type.IsValueType ? Activator.CreateInstance(type) : null;
				return true;
			}
			if (type.IsInstanceOfType(arg))
			{
				return true;
			}
			try
			{
				if (arg is string && type.IsEnum)
				{
					converted = Enum.Parse(type, (string)arg, true);
					return true;
				}
				if (arg is IConvertible && (type.IsPrimitive || type == typeof(string)))
				{
					converted = Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

	}

	// Runs the coroutines of all behaviours; a coroutine waits on what it yields.
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_list = new List<Coroutine>();

		internal static void Clear() { s_list.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine };
			s_list.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.m_lastFrame = Time.frameCount;
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				c.m_done = true;
				EngineLoop.ReportException(e);
				return;
			}
			if (!more || c.m_done)
			{
				c.m_done = true;
				// A coroutine waiting on this one goes on in the same frame, like Unity.
				Coroutine parent = c.m_parent;
				if (parent != null && !parent.m_done && parent.m_wait == c && !parent.m_owner.m_destroyed && parent.m_owner.gameObject.activeInHierarchy)
				{
					Step(parent);
				}
				return;
			}
			object y = c.m_routine.Current;
			if (y is IEnumerator)
			{
				y = Start(c.m_owner, (IEnumerator)y);
			}
			if (y is Coroutine && !((Coroutine)y).m_done)
			{
				((Coroutine)y).m_parent = c;
			}
			else if (y is WaitForSeconds)
			{
				c.m_resumeTime = Time.time + ((WaitForSeconds)y).m_seconds;
			}
			c.m_wait = y;
		}

		static bool Ready(Coroutine c)
		{
			object w = c.m_wait;
			if (w is Coroutine)
			{
				return ((Coroutine)w).m_done;
			}
			if (w is WWW)
			{
				return ((WWW)w).isDone;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			if (c.m_lastFrame >= Time.frameCount)
			{
				return false;
			}
			return !(w is WaitForSeconds) || Time.time + 1e-5f >= c.m_resumeTime;
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in s_list.ToArray())
			{
				if (c.m_done)
				{
					continue;
				}
				if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.m_done = true;
					continue;
				}
				if (endOfFrame ? c.m_wait is WaitForEndOfFrame : !(c.m_wait is WaitForEndOfFrame) && Ready(c))
				{
					Step(c);
				}
			}
			s_list.RemoveAll(c => c.m_done);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_list)
			{
				if (ReferenceEquals(c.m_owner, owner))
				{
					c.m_done = true;
				}
			}
		}
	}
}

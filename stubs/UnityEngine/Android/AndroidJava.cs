// Stand-in for Unity's Android bridge (AndroidJavaObject/AndroidJavaClass): a Java class name is handed to a small C#
// stand-in for that class (see JavaClasses.cs); any other class throws, naming it.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly JavaStandIn m_impl;

		public AndroidJavaObject(string className, params object[] args) { m_impl = JavaClasses.Create(className, Unwrap(args)); }
		internal AndroidJavaObject(JavaStandIn impl) { m_impl = impl; }

		public void Call(string methodName, params object[] args) { m_impl.Call(methodName, Unwrap(args)); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(m_impl.Call(methodName, Unwrap(args))); }
		public void CallStatic(string methodName, params object[] args) { m_impl.CallStatic(methodName, Unwrap(args)); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(m_impl.CallStatic(methodName, Unwrap(args))); }
		public FieldType Get<FieldType>(string fieldName) { return Wrap<FieldType>(m_impl.Get(fieldName)); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Wrap<FieldType>(m_impl.GetStatic(fieldName)); }
		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, where it releases the reference to the
		/// underlying Java object.
		/// </summary>
		public void Dispose() { }

		static object[] Unwrap(object[] args)
		{
			if (args == null)
			{
				return new object[0];
			}
			object[] result = (object[])args.Clone();
			for (int i = 0; i < result.Length; i++)
			{
				if (result[i] is AndroidJavaObject)
				{
					result[i] = ((AndroidJavaObject)result[i]).m_impl;
				}
			}
			return result;
		}

		static T Wrap<T>(object value)
		{
			if (value is JavaStandIn && typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject((JavaStandIn)value);
			}
			return value == null ? default(T) : (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(JavaClasses.ForClass(className)) { }
	}

	// One Java class (or object) played in C#.
	internal abstract class JavaStandIn
	{
		internal abstract string ClassName { get; }
		internal virtual object Call(string method, object[] args) { throw Missing(method); }
		internal virtual object CallStatic(string method, object[] args) { throw Missing(method); }
		internal virtual object Get(string field) { throw Missing(field); }
		internal virtual object GetStatic(string field) { throw Missing(field); }
		protected AndroidJavaException Missing(string member)
		{
			return new AndroidJavaException("the stand-in for Java class " + ClassName + " has no member " + member);
		}
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Marker for the data object an input EventArgs refers to (TouchEvent, KeyboardEvent).
/// </summary>
public interface IInputEvent
{
}

/// <summary>
/// A named set of event handlers. InputManager passes it every event for which IsValid holds.
/// </summary>
public abstract class InputLayerBase
{
	private class HandlerEntry
	{
		public Delegate m_handler;
		// null: any event of the handler's type; otherwise only keyboard events of that key.
		public string m_keyName;
		public Action<object, EventArgs> m_invoke;
	}

	private readonly List<HandlerEntry> m_handlers = new List<HandlerEntry>();

	public string Name { get; set; }

	public abstract bool IsValid(EventArgs e);

	public void AddHandler<T>(EventHandler<T> handler)
	{
		AddHandler(handler, null);
	}

	public void AddHandler<T>(EventHandler<T> handler, string keyName)
	{
		HandlerEntry entry = new HandlerEntry();
		entry.m_handler = handler;
		entry.m_keyName = keyName;
		entry.m_invoke = (sender, e) =>
		{
			if (e is T args)
			{
				handler(sender, args);
			}
		};
		m_handlers.Add(entry);
	}

	public void RemoveHandler<T>(EventHandler<T> handler)
	{
		RemoveHandler(handler, null);
	}

	public void RemoveHandler<T>(EventHandler<T> handler, string keyName)
	{
		int index = m_handlers.FindIndex(entry => entry.m_keyName == keyName && Equals(entry.m_handler, handler));
		if (index >= 0)
		{
			m_handlers.RemoveAt(index);
		}
	}

	/// <summary>
	/// Calls, in the order they were added, the handlers whose event type matches e (and, for a
	/// handler added with a key name, whose key is e's keyboardEvent.keyCode).
	/// </summary>
	public virtual void OnEvent(EventArgs e)
	{
		KeyboardEventArgs keyboardArgs = e as KeyboardEventArgs;
		string keyName = keyboardArgs != null && keyboardArgs.keyboardEvent != null ? keyboardArgs.keyboardEvent.keyCode : null;

		// A copy, so handlers may add or remove handlers.
		foreach (HandlerEntry entry in m_handlers.ToArray())
		{
			if (entry.m_keyName == null || entry.m_keyName == keyName)
			{
				entry.m_invoke(this, e);
			}
		}
	}
}

/// <summary>
/// A layer that takes the events of type T.
/// </summary>
public class InputLayer<T> : InputLayerBase where T : EventArgs
{
	public override bool IsValid(EventArgs e)
	{
		return e is T;
	}
}

/// <summary>
/// A layer for one kind of keyboard event; handlers are added per key name.
/// </summary>
public class KeyboardLayer<T> : InputLayer<T> where T : KeyboardEventArgs
{
}

[Serializable]
public class KeyboardEvent : IInputEvent
{
	// A Unity button name (Input Manager), not a KeyCode.
	public string keyCode;
}

[Serializable]
public class KeyboardEventArgs : EventArgs
{
	public KeyboardEvent keyboardEvent;
}

[Serializable]
public class KeyDownEventArgs : KeyboardEventArgs
{
}

[Serializable]
public class KeyHoldEventArgs : KeyboardEventArgs
{
}

[Serializable]
public class KeyUpEventArgs : KeyboardEventArgs
{
}

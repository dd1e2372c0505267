using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The debug menu: while SystemSettings.m_enableDebugMenu is set, every static method marked
/// [DebugMenuItem] is a button labelled with its path, and clicking it runs the method.
/// </summary>
public class DebugMenu : MonoSingleton<DebugMenu>
{
	private static SortedDictionary<string, MethodInfo> m_items;

	void OnGUI()
	{
		SystemSettings settings = Globals.Instance.m_systemSettings;
		if (settings == null || !settings.m_enableDebugMenu)
		{
			return;
		}
		if (m_items == null)
		{
			m_items = new SortedDictionary<string, MethodInfo>(StringComparer.Ordinal);
			foreach (Type type in typeof(DebugMenu).Assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					DebugMenuItemAttribute item = (DebugMenuItemAttribute)Attribute.GetCustomAttribute(method, typeof(DebugMenuItemAttribute));
					if (item != null)
					{
						m_items[item.Path] = method;
					}
				}
			}
		}
		foreach (KeyValuePair<string, MethodInfo> item in m_items)
		{
			if (GUILayout.Button(item.Key))
			{
				item.Value.Invoke(null, null);
			}
		}
	}
}

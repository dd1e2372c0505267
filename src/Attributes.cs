using System;

/// <summary>
/// Puts a static method in the debug menu under a path such as "QA/Smoke Test/Record".
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class DebugMenuItemAttribute : Attribute
{
	public DebugMenuItemAttribute(string path)
	{
		Path = path;
	}

	public string Path { get; private set; }
}

/// <summary>
/// Tooltip text for a field shown in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorTooltipAttribute : Attribute
{
	public readonly string m_text;

	public InspectorTooltipAttribute(string text)
	{
		m_text = text;
	}
}

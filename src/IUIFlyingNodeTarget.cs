using UnityEngine;

/// <summary>
/// Where a UIFlyingNode flies to; the value it carries is added on arrival.
/// </summary>
public interface IUIFlyingNodeTarget
{
	Vector3 GetWorldPosition();
	void AddValue(int value);
}

/*
 * Holds one touch's phase and position, passed to handlers by reference through TouchEventArgs so
 * they share one TouchEvent.
 */
using UnityEngine;

/// <summary>
/// 每个IInputEvent都做成class表示，用于共享数据
/// 在EventArgs中引用同一个IInputEvent来传递数据
/// </summary>
[System.Serializable]
public class TouchEvent : IInputEvent
{
    public TouchPhase phase;
    public Vector2 position = new Vector2();
}

[System.Serializable]
public class TouchEventArgs : System.EventArgs
{
    public TouchEvent touchEvent;
}

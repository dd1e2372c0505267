using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Base class for all implementation
/// </summary>
public abstract class ImplementationBase{

    /// <summary>
    /// Ges the key down.
    /// </summary>
    /// <returns>
    /// The key down.
    /// </returns>
    /// <param name='kc'>
    /// Kc.
    /// </param>
    public abstract bool GetKeyDown(KeyCode kc);

    /// <summary>
    /// Ges the key up.
    /// </summary>
    /// <returns>
    /// The key up.
    /// </returns>
    /// <param name='kc'>
    /// Kc.
    /// </param>
    public abstract bool GetKeyUp(KeyCode kc);

    /// <summary>
    /// Ges the key.
    /// </summary>
    /// <returns>
    /// The key.
    /// </returns>
    /// <param name='kc'>
    /// Kc.
    /// </param>
    public abstract bool GetKey(KeyCode kc);

    /// <summary>
    /// Ges the axis.
    /// </summary>
    /// <returns>
    /// The axis.
    /// </returns>
    /// <param name='an'>
    /// An.
    /// </param>
    public abstract float GetAxis(string an);

    /// <summary>
    /// Gets all events received from the last frame to current.
    /// </summary>
    /// <returns>
    /// The events.
    /// </returns>
    public virtual List<EventArgs> GetEvents(){
        // Each call returns a new list, filled through the Fetch hooks. It is empty when no hook
        // is overridden.
        List<EventArgs> ret = new List<EventArgs>();
        // Event order in the list is fixed here: single touch, multi touch, swipe, then keyboard.
        FetchSingleTouch(ref ret);
        FetchMultiTouches(ref ret);
        FetchSwipeEvents(ref ret);
        FetchKeyboardEvents(ref ret);

        return ret;
    }

    /// <summary>
    /// The default hooks add nothing, so a platform overrides only the input kinds it supports.
    /// </summary>
    protected virtual void FetchSingleTouch(ref List<EventArgs> ret){}
    protected virtual void FetchMultiTouches(ref List<EventArgs> ret){}
    protected virtual void FetchSwipeEvents(ref List<EventArgs> ret){}
    protected virtual void FetchKeyboardEvents(ref List<EventArgs> ret){}
}

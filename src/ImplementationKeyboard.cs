/*
 * Turns Unity button names into keyboard event args each frame. Names are registered per event
 * kind in three lists, and the polling method checks each list against the matching Input button
 * query. For every hit it appends one event args object to the caller's list, after whatever the
 * base class added. The Add and Remove methods pick a list from the generic args type. The axis
 * and key queries pass straight to Input and need no registration.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImplementationKeyboard : ImplementationBase
{
    // KeyDown集合
    public List<string> downKeys = new List<string>();
    // KeyHold集合
    public List<string> holdKeys = new List<string>();
    // KeyUp集合
    public List<string> upKeys = new List<string>();

    /// <summary>
    /// Events go in a fixed order: all downs, then all holds, then all ups, each in list order. A
    /// name listed for both down and hold gives two events on its press frame.
    /// </summary>
    protected override void FetchKeyboardEvents(ref List<System.EventArgs> ret)
    {
        base.FetchKeyboardEvents(ref ret);

        //KeyDown，down一次之后马上UP，不construct HOLD
        foreach (string downKey in this.downKeys)
        {
            if (Input.GetButtonDown(downKey))
            {
                KeyboardEvent ke = new KeyboardEvent();
                ke.keyCode = downKey;

                KeyDownEventArgs args = new KeyDownEventArgs();
                args.keyboardEvent = ke;

                ret.Add(args);
            }
        }

        //KeyHold，down期间在current frame会construct HOLD
        foreach (string holdKey in this.holdKeys)
        {
            // GetButton is true on every frame the button is held, including the press frame, so
            // this adds one event per held frame.
            if (Input.GetButton(holdKey))
            {
                KeyboardEvent ke = new KeyboardEvent();
                ke.keyCode = holdKey;

                KeyHoldEventArgs args = new KeyHoldEventArgs();
                args.keyboardEvent = ke;

                ret.Add(args);
            }
        }

        //KeyUp，up一次，只有在up的Frame构造一次event
        foreach (string upKey in this.upKeys)
        {
            if (Input.GetButtonUp(upKey))
            {
                KeyboardEvent ke = new KeyboardEvent();
                ke.keyCode = upKey;

                KeyUpEventArgs args = new KeyUpEventArgs();
                args.keyboardEvent = ke;

                ret.Add(args);
            }
        }
    }

    /// <summary>
    /// The generic type chooses the list. A name already in that list, or a T other than the three
    /// keyboard args types, changes nothing, so each list holds each name at most once.
    /// </summary>
    public void AddKeyEventName<T>(string kname) where T : System.EventArgs
    {
        if (typeof(T) == typeof(KeyDownEventArgs)
            && !this.downKeys.Contains(kname))
        {
            this.downKeys.Add(kname);
        }
        else if (typeof(T) == typeof(KeyHoldEventArgs)
                 && !this.holdKeys.Contains(kname))
        {
            this.holdKeys.Add(kname);
        }
        else if (typeof(T) == typeof(KeyUpEventArgs)
                 && !this.upKeys.Contains(kname))
        {
            this.upKeys.Add(kname);
        }
    }

    /// <summary>
    /// Removes the name only from the list matching T. An absent name or any other T does nothing.
    /// Since Add keeps names unique, one Remove clears the name fully.
    /// </summary>
    public void RemoveKeyEventName<T>(string kname) where T : System.EventArgs
    {
        if (typeof(T) == typeof(KeyDownEventArgs)
            && this.downKeys.Contains(kname))
        {
            this.downKeys.Remove(kname);
        }
        else if (typeof(T) == typeof(KeyHoldEventArgs)
                 && this.holdKeys.Contains(kname))
        {
            this.holdKeys.Remove(kname);
        }
        else if (typeof(T) == typeof(KeyUpEventArgs)
                 && this.upKeys.Contains(kname))
        {
            this.upKeys.Remove(kname);
        }
    }

    /// <summary>
    /// Like the key queries below, this reads Input directly, so it works whether or not the name
    /// is in any list.
    /// </summary>
    public override float GetAxis(string an)
    {
        return Input.GetAxis(an);
    }
    public override bool GetKeyDown(KeyCode kc)
    {
        return Input.GetKeyDown(kc);
    }

    public override bool GetKeyUp(KeyCode kc)
    {
        return Input.GetKeyUp(kc);
    }

    public override bool GetKey(KeyCode kc)
    {
        return Input.GetKey(kc);
    }
}

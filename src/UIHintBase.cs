/*
 * Base for hint widgets. ShowHint and Reset are empty virtual methods for subclasses to fill in,
 * ResetAll calls Reset(false), and GetCurrentState returns UIFadingState.Count unless it is
 * overridden.
 */
using UnityEngine;

public class UIHintBase : MonoBehaviour 
{
    protected bool m_isAlwaysShowing;
    
    public bool IsAlwaysShowing
    {
        get { return m_isAlwaysShowing; }
        set { m_isAlwaysShowing = value;}
    }
	
	void Update( )
	{
	}
	
	public virtual void ShowHint(string msg, bool isReset = false) {}
	
	public virtual void Reset(bool isPlay = false)
	{
	}
   
    public virtual void ResetAll()
    {
        Reset(false);
    }
    
    public virtual UIFadingState GetCurrentState()
    {
        return UIFadingState.Count;
    }
}

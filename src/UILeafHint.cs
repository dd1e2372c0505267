/*
 * A text hint that stays hidden until ShowHint sets its label, shows it and restarts every child
 * tween from the beginning; OnDoneTweening hides it again. IsPlaying stays true between those two
 * calls, and message panels wait on it before showing their next message.
 */
using UnityEngine;

public class UILeafHint : MonoBehaviour
{
    public UILabel m_text;
    private int m_activeChildrenCount;
    
	// Use this for initialization
	void Awake()
    {
        IsPlaying = false;
        gameObject.SetActive(false);
	}
	
    public void ShowHint(string msg, bool isReset = false)
    {
        // Without a label the call does nothing, and IsPlaying stays false.
        if (m_text != null)
        {
            //show this sucker
            m_text.text = msg;
            gameObject.SetActive(true);
            IsPlaying = true;
            
            UITweener[] tw = GetComponentsInChildren<UITweener>();
            
            foreach (UITweener u in tw)
            {
                u.Reset();
                u.Play(true);
            }
        }
    }
    
    public void OnDoneTweening()
    {
        IsPlaying = false;
        gameObject.SetActive(false);
    }
    
    public bool IsPlaying
    {
        get;
	    private set;
		}
}

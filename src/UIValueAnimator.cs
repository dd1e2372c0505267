/*
 * Replays every UITweener on this object when the watched label changes. When m_animateOnChange is
 * false, it replays them whenever the label equals m_animateOnThisValue instead. Each started
 * tween raises a live count and lowers it again through OnAnimationDone. No check runs until that
 * count is back at zero, so a change made during an animation is caught afterwards by comparing
 * with the last value.
 */
using UnityEngine;
using System;
using Pinball;

public class UIValueAnimator : MonoBehaviour
{
    public UILabel  m_labelToMonitor;
    public bool     m_animateOnChange = true;
    public string   m_animateOnThisValue;
    
    string m_oldValue;
    int    m_liveAnimations;
    // Use this for initialization
    public void Start()
    {
         m_oldValue = m_labelToMonitor.text;
         m_liveAnimations = 0;
    }

    // Update is called once per frame
    public void Update()
    {
        if (m_liveAnimations == 0)
        {
            if (m_animateOnChange)
            {
              if (!m_labelToMonitor.text.Equals(m_oldValue))
              {
                 StartAnimation();
                 m_oldValue = m_labelToMonitor.text;
              }
            }
            else 
            {
              // In this mode the animation starts again each time it finishes, for as long as the
              // label holds the value.
              if ((m_labelToMonitor.text.Equals(m_animateOnThisValue)))
              {
                StartAnimation();
              }
            }
        }
    }
    
    void StartAnimation()
    {
        UITweener[] tw = gameObject.GetComponents<UITweener>();
        foreach (UITweener u in tw)
        {
           u.Reset();
           u.Play(true);
           // Each tween calls OnAnimationDone on this object when it finishes, which lowers the
           // count once per tween.
           u.callWhenFinished = "OnAnimationDone";
           u.eventReceiver = gameObject;
           m_liveAnimations++;
        }
    }
    
    public void OnAnimationDone()
    {
      m_liveAnimations--;
    }
    
}

/*
 * Draws the player's experience bar, level number, token count and score totals, and it reads and
 * changes the current profile's experience and tokens. A small state machine runs each frame. It
 * waits until the bar's fill differs from LevelScore divided by the level's full score, and then
 * it animates the bar toward that value. When the bar reaches full, it drains the bar to empty,
 * subtracts the full score and moves up one level. It then adds the level's token award to the
 * profile one token at a time. Flying nodes feed it through AddValue, which only raises
 * LevelScore, and the state machine picks up the change on a later frame.
 */
using UnityEngine;
using Pinball;
using Utility;
using System;

public class UIExperienceMeter : MonoBehaviour, IUIFlyingNodeTarget
{
	/// <summary>
	/// Seconds to wait before each token of a level-up award is added.
	/// </summary>
	private static float k_preTokenChangeDelay = 1.0f;
	/// <summary>
	/// Seconds that each fill or drain animation of the bar takes.
	/// </summary>
	private static float k_fillTime = 0.75f;

    public UISprite    m_barBody;
    public UISprite    m_barTip;
    public UILabel     m_levelNumberLabel;
    public UILabel     m_tokenCounterLabel;
    public UILabel     m_xpTotalsLabel;
    public Transform   m_worldLoc;
    XPDefine.XPLevel   m_xpInfo;
    
    /// <summary>
    /// The tip moves in a straight line between these local positions as the fill goes from 0 to 1;
    /// at a fill of 0.5 it sits at x 78.
    /// </summary>
    Vector3 m_tipStartLocation = new Vector3(0.0f, 0.0f, 0.0f);
    Vector3 m_tipEndLocation = new Vector3(156.0f, 0.0f, 0.0f);
    						
    float   m_barChangeStart;
    float   m_barChangeEnd;
    int     m_tokenDisplayCount;
    int     m_newTokens;
    
    public UIFlyingNode.Type m_flyNodeType = UIFlyingNode.Type.BUBBLE;

    SimpleStateMachine m_stateMachine;
    
    ////////////////////////////////////////////////////////////////////////////////////////
    void Start()
    {
        m_newTokens = 0;
        
        // Delta 0 with force reloads the current level's data and sets the bar straight to the
        // saved progress, with no animation.
        ChangeLevel(0, true);
        TokenDisplay = SaveLoadManager.Instance.CurrentProfile.m_tokenCount;
        
        //start state machine
        m_stateMachine = new SimpleStateMachine(null);
        m_stateMachine.SetState(UpdateWaitForChange);
    }
    
    void Update()
    {
        if (m_stateMachine != null)
	    {
	        m_stateMachine.Update(Time.deltaTime);
		
	        // Keeps the counter label in step with the profile, which UpdateAnimateTokenChange
	        // raises one token at a time; the label is rewritten only when the value differs.
	        if (TokenDisplay != SaveLoadManager.Instance.CurrentProfile.m_tokenCount)
	        {
        	  TokenDisplay = SaveLoadManager.Instance.CurrentProfile.m_tokenCount;
	        }
	    }
    }
    
    void UpdateWaitForChange(float stateTime)
    {
        // Any difference between the saved progress and the drawn fill starts an animation from
        // the fill currently shown.
        if (GetTargetFillAmount() != FillAmount)
        {
           StartBarChange(GetTargetFillAmount());
            m_stateMachine.SetState(UpdateAnimateBarGrow);
        }
    }
    
    void UpdateAnimateBarGrow(float stateTime)
    {
        if (UpdateBarChange(stateTime))
        {
          // A full bar means the score reached the level's full score, because the target is
          // capped at 1. The bar then drains back to empty before the level changes.
          if (FillAmount == 1.0f)
          {
             m_stateMachine.SetState(UpdateLevelUp);
             StartBarChange(0.0f);
          }
          else
          {
             m_stateMachine.SetState(UpdateWaitForChange);
          }
      }
    }

    void UpdateLevelUp(float stateTime)
    {
        if (UpdateBarChange(stateTime))
        {
	        // Once the drain finishes, the award is queued and the full score is removed. For
	        // example, a LevelScore of 130 with a full score of 100 leaves 30, which the waiting
	        // state then animates toward on the new level.
	        if (FillAmount == 0.0f)
	        {
		        m_newTokens += m_xpInfo.m_tokenAward;
		         
		        SaveLoadManager.Instance.CurrentProfile.PlayerExperience.LevelScore -= m_xpInfo.m_fullScore;
                      
                // The level changes without force, so the bar stays empty here and grows from zero
                // after the tokens are added.
                ChangeLevel(1, false);
                
                m_stateMachine.SetState(UpdateAnimateTokenChange);
                
				//play sound
				MonoSingleton<UIHudController>.Instance.PlaySound(SoundDictionary.ClipType.UI_END_OF_CHAPTER);
	        }
      }
    }
    
    void UpdateAnimateTokenChange(float stateTime)
    {
          if (m_newTokens > 0)
          {
              // stateTime counts from the last ResetTimer, so each token waits the full delay.
              // With an award of 3, the last token is added about three seconds after the
              // level-up.
              if (stateTime >= k_preTokenChangeDelay)
              {
                  SaveLoadManager.Instance.CurrentProfile.m_tokenCount++;
                  m_newTokens--;                

                  m_stateMachine.ResetTimer();
              }
          }
          else
          {
              m_stateMachine.SetState(UpdateWaitForChange);
          }
     }
     
     public bool IsAnimating()
     {
       // Any state other than waiting counts as animating, and that includes the token countdown.
       return m_stateMachine.CurrentState != new SimpleStateMachine.StateUpdateHandler(UpdateWaitForChange);
     }
     
     void StartBarChange(float to)
     {
        m_barChangeStart = this.FillAmount; 
        m_barChangeEnd   = Mathf.Clamp(to, 0.0f, 1.0f);
     }
     
     bool UpdateBarChange(float changeTimer)
     {
       // Progress runs from 0 to 1 over k_fillTime; after 0.375 seconds it is 0.5 before easing is
       // applied.
       float progress = Mathf.Min(changeTimer / k_fillTime, 1.0f);
       
       FillAmount = Mathf.Lerp(m_barChangeStart, 
                               m_barChangeEnd, 
                               GameHelpers.EaseOut(progress));
       
       // This returns true only once the full fill time has passed, and that is what lets the
       // calling state move on.
       return (progress == 1.0f);
     }
     
      public void AddValue(int value)
      {
          SaveLoadManager.Instance.CurrentProfile.PlayerExperience.LevelScore += value;
      }
      
      public Vector3 GetWorldPosition()
      {
         return m_worldLoc.position;
      }
     
     
     ////////////////////////////////////////////////////////////////////////////////////////
     // properties.
     float FillAmount
     {
       get
       {
         return m_barBody.fillAmount;
       }
       set 
       {
           m_barBody.fillAmount = value;
           m_barTip.transform.localPosition = Vector3.Lerp(m_tipStartLocation, m_tipEndLocation, 
                                                          value);
            
           // The shown score is capped at the full score, so points beyond it that wait for a
           // level-up display as, for example, 100/100.
           int score = Mathf.Min(SaveLoadManager.Instance.CurrentProfile.PlayerExperience.LevelScore, m_xpInfo.m_fullScore);
           m_xpTotalsLabel.text = string.Format("{0}/{1}", score, m_xpInfo.m_fullScore);
       }
     }

      int TokenDisplay
      {
	    get
	    {
          return m_tokenDisplayCount;	
	    }
	    set
	    {
	      m_tokenDisplayCount = value;
          m_tokenCounterLabel.text = "x" + value.ToString();
	    }
      }
   
      void ChangeLevel(int delta, bool force)
      {
          int newLevel = SaveLoadManager.Instance.CurrentProfile.PlayerExperience.Level + delta;
          
          m_xpInfo = EntityDefine.Instance.m_xpDefine.GetXPLevelWithLevelNumber(newLevel);

           m_levelNumberLabel.text = newLevel.ToString(); 

		  // Setting up bar level properties.
          SaveLoadManager.Instance.CurrentProfile.PlayerExperience.Level = newLevel;

		  if (force)
           {
              FillAmount = GetTargetFillAmount();
           }
      }

      float GetTargetFillAmount()
      {
       // The target is capped at 1 so that progress past the full score shows a full bar; for
       // example, 150 of 100 gives 1.
       return Mathf.Min((float)SaveLoadManager.Instance.CurrentProfile.PlayerExperience.LevelScore / (float)m_xpInfo.m_fullScore, 1.0f);
      }
      
}

/*
 * Singleton root of the in-game HUD. It finds its panels among its named children and owns a HUD
 * audio source. It gives a single entry point for messages, loot display, bonus counters, timers
 * and sounds. Awake looks up children by path, so a renamed or missing child leaves that field
 * null. The counter and timer setters check for null first, but ToggleFPSDisplay and the message
 * and loot calls use their panels directly. Each frame it redraws the brace display whenever the
 * game's brace reports a pending change.
 */
using UnityEngine;
using Pinball;

public class UIHudController : MonoSingleton<UIHudController> 
{
	/// <summary>
	/// This attribute hides only m_messagePanelLeft from the inspector.
	/// </summary>
	[HideInInspector]
	public UIMessagePanel 	    m_messagePanelLeft;
	public UIMessagePanel 	    m_messagePanelRight;
	public UILootInfoPanel		m_lootInfoPanel;
	public UIDuckBonusPanel		m_duckBonusPanel;
	public UIExperienceMeter	m_xpMeter;
	public UIBonusTimerPanel 	m_bonusTimerPanel;
	public UIBonusCounterPanel 	m_bonusCounterPanel;
	public FPSCounter		    m_fpsCounter;
	public UIBrace				m_brace;
	
	AttachedAudioSource m_attachedAudioSource;
	
	protected override void Awake()
	{
		m_brace			   = GetChildWithName<UIBrace>("ui_brace");
		m_xpMeter	       = GetChildWithName<UIExperienceMeter>("xp_panel");

	    m_duckBonusPanel   = GetChildWithName<UIDuckBonusPanel>("duck_bonus_panel");
        m_bonusCounterPanel= GetChildWithName<UIBonusCounterPanel>("bonus_counter_panel");
		m_bonusTimerPanel  = GetChildWithName<UIBonusTimerPanel>("bonus_timer_panel");
		m_fpsCounter       = GetChildWithName<FPSCounter>("debug_panel/fps_counter_debug");
		m_attachedAudioSource = AudioManager.Instance.AttachAudioSourceOfKind(AudioManager.AudioSourceKind.HUD, this.gameObject);
		
        ClearScore();
		SetTimerActive( false );
		SetBonusCounterActive( false );
	}
	
	/// <summary>
	/// The name may be a slash-separated path. The method returns null when either the child or the
	/// component is missing.
	/// </summary>
	T GetChildWithName<T>(string name) where T : Component
	{
	  T returnVal = null;
	  
	  Transform child = transform.Find(name);
      
	  if (child)
      {
          returnVal = child.GetComponent<T>();
      }
      return returnVal;
	}
	
	void Update()
	{
		//draws the brace
		UpdateBrace();
	}

	public void ClearScore( )
	{
	}

	public void SetBonusCounterActive( bool flag )
	{
		if( m_bonusCounterPanel != null )
		{
			m_bonusCounterPanel.SetBonusCounterActive( flag );
		}
	}

    public void SetBonusCounter( int number )
    {
		if( m_bonusCounterPanel != null )
		{
			m_bonusCounterPanel.SetBonusCounter( number );
		}
	}
	
	public void ToggleFPSDisplay()
	{
        m_fpsCounter.ToggleActive();
	}
	
	public void SetTimerActive( bool flag )
    {
        if( m_bonusTimerPanel != null )
        {
			m_bonusTimerPanel.SetTimerActive( flag );
		}
	}
	
	public void ShowMessage(string message, bool onLeftPanel)
	{
		if (onLeftPanel)
		{
			m_messagePanelLeft.PushMessage(message);
		}
		else
		{
			m_messagePanelRight.PushMessage(message);
		}
	}
	
	public void ShowLoot(LootDefine lootD1, LootDefine lootD2)
	{
      if (lootD1 != null)
		{
			m_lootInfoPanel.ShowWithLootInfo(lootD1, lootD2);
		}
		// The message depends only on lootD2: none means a plain pickup, and one means a swap. The
		// message is shown even when lootD1 is null and the info panel is skipped.
		if (lootD2 == null)
		{
			ShowMessage(Localization.instance.Get("message_picked_up"), false );
		}
		else
		{
			ShowMessage(Localization.instance.Get("message_swapped_item"), false);
		}
    }
    
    public void UpdateBrace()
    {
        if (m_brace != null)
            {
                Brace.ChangeType braceType = GameController.Instance.m_brace.BraceChangeFlag;
                
                //try not to redraw if no need to change
                if (braceType != Brace.ChangeType.NONE)
                {
                    m_brace.Redraw(GameController.Instance.m_brace.GetDucks(), braceType);
                }
                
            }
    }
    
	public void PlaySound(SoundDictionary.ClipType clipType)
	{
		if (m_attachedAudioSource != null)
		{	
			// The only difference from PlaySoundLowPriority is the third argument, which is true
			// here and false there.
			m_attachedAudioSource.Play(clipType, false, true);
		}
	}
	
	public void PlaySoundLowPriority(SoundDictionary.ClipType clipType)
	{
		if (m_attachedAudioSource != null)
		{	
			m_attachedAudioSource.Play(clipType, false, false);
		}
	}
	
	public void RestartScene()
	{
		// The current scene is reloaded only when ReturnToMainMenu returns false.
		if (!GameController.Instance.ReturnToMainMenu())
        Application.LoadLevel(Application.loadedLevel);
	}

    public void SkipTier()
    {
        GameController.Instance.ForceEndOfTier();
    }
};

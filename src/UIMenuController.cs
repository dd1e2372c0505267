/*
 * Drives menu navigation and menu music. SwitchMenu and GetBack exit the current menu, ask
 * UIMenuStack for the next instance by name, activate and enter it, then broadcast the menu name
 * through EventCenter. GetOutMenuFlow deactivates the current menu and empties the stack. Music
 * plays on two lazily attached sources, one per MusicChannel, and the trophy theme ducks the main
 * track.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMenuController : MonoSingleton<UIMenuController>
{
    protected  UIMenuBase m_currentMenu;
    public  List<string> m_menuName;
    /// <summary>
    /// This list runs parallel to m_menuName: UIMenuStack and UIMenuBase find a menu's index by
    /// name or type and read the other list at that same index.
    /// </summary>
    public List<UIMenuBase>	m_menuList;
	
	enum MusicChannel
	{
		MAIN,
		TROPHY,
		/// <summary>
		/// COUNT sizes m_attachedAudioSources, so a new channel must be placed before it.
		/// </summary>
		COUNT
	}
	
	private Pinball.AttachedAudioSource[] m_attachedAudioSources;
	private float k_musicFadeOutTime = 1.0f;
	
    protected override void Awake()
    {
		base.Awake ();
        InitAudioSources();
    }

    public void SwitchMenu( string menu_name, EventArguments args)
    {
        if( m_currentMenu != null )
            m_currentMenu.OnExit();
        // The new name is pushed before the menu is entered, so the stack top always matches
        // m_currentMenu.
        m_currentMenu = UIMenuStack.Instance.PushMenu( menu_name );
		m_currentMenu.gameObject.SetActive( true );
        m_currentMenu.OnEnter( args );
        EventCenter.Instance.SendMsg( menu_name, args );
        InputStateController.Instance.SwitchState("InputStateMenu");
    }

    public void GetBack(EventArguments args)
    {
        if( UIMenuStack.Instance.GetMenuCount() == 0 )
        {
            // An empty stack has no menu to show, so the input state is switched to null.
            InputStateController.Instance.SwitchState(null);
            return;
        }

        // A single menu has none below it to return to, so it stays as it is.
        if( UIMenuStack.Instance.GetMenuCount() == 1 )
        {
            return;
        }

        if( m_currentMenu != null )
        {
            m_currentMenu.OnExit();
            m_currentMenu.gameObject.SetActive( false );
        }

        // PopMenu drops the top entry and spawns the one below it.
        m_currentMenu = UIMenuStack.Instance.PopMenu();
		m_currentMenu.gameObject.SetActive( true );
        m_currentMenu.OnEnter( args );
        EventCenter.Instance.SendMsg( m_currentMenu.m_menuName , args );
        
    }
    
    public UIMenuBase GetCurrentMenu()
    {
        return m_currentMenu;
    }

    public void GetOutMenuFlow()
    {
        m_currentMenu.gameObject.SetActive( false );
        m_currentMenu.OnExit();
        UIMenuStack.Instance.Clear();
    }
    
    public bool DialogResponseOK
    {
        get;
        set;
    }
	
	/* Audio handling */
	
	 // Init the AttachedAudioSources and connect them up
	private void InitAudioSources()
	{
		m_attachedAudioSources = new Pinball.AttachedAudioSource[(int)MusicChannel.COUNT];
		
		// create them for each channel
		GetAudioSourceForChannel(MusicChannel.MAIN);
		GetAudioSourceForChannel(MusicChannel.TROPHY);
	}
	
	private Pinball.AttachedAudioSource GetAudioSourceForChannel(MusicChannel channel)
	{
		// A source is attached on first use; if no AudioManager exists yet, the slot stays null
		// and null is returned, so a later call can still attach it.
		if (m_attachedAudioSources[(int)channel] == null && Pinball.AudioManager.Instance != null)
		{
			m_attachedAudioSources[(int)channel] = Pinball.AudioManager.Instance.AttachAudioSourceOfKind(Pinball.AudioManager.AudioSourceKind.MUSIC, gameObject);
		}
		return m_attachedAudioSources[(int)channel];
	}
	
	public void PlayMusic(Pinball.SoundDictionary.ClipType clipType)
	{
		GetAudioSourceForChannel(MusicChannel.MAIN).Play(clipType, true, true); // Loop and don't change if already playing
	}
	
	public void PlaySpecialTheme(Pinball.SoundDictionary.ClipType clipType)
	{
		GetAudioSourceForChannel(MusicChannel.TROPHY).Play(clipType, false, true);  // Don't Loop and don't change if already playing
		// Ducking lowers the main music while the trophy source plays over it.
		GetAudioSourceForChannel(MusicChannel.MAIN).DuckUnderOtherAudioSource(GetAudioSourceForChannel(MusicChannel.TROPHY));
	}
	
	public void FadeOutMainMusic()
	{
		GetAudioSourceForChannel(MusicChannel.MAIN).FadeOut(k_musicFadeOutTime);
	}

	public void FadeOutSpecialTheme()
	{
		GetAudioSourceForChannel(MusicChannel.TROPHY).FadeOut(0.7f);
	}

	public bool MusicIsPlaying
	{
		get
		{
			// True if either channel's Unity AudioSource is playing.
			return GetAudioSourceForChannel(MusicChannel.MAIN).MyAudioSource.isPlaying || GetAudioSourceForChannel(MusicChannel.TROPHY).MyAudioSource.isPlaying;
		}
	}
}

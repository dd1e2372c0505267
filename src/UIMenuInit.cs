/*
 * Picks the first menu when the scene starts. It opens the splash screen when no previous scene is
 * recorded and chapter selection when one is. It opens the save menu instead whenever the title
 * sequence is skipped.
 */
using UnityEngine;

public class UIMenuInit : MonoBehaviour
{
    private void Start() 
    {
        // A null previous scene name means no scene has recorded itself yet.
        string firstMenu = Singleton<ApplicationManager>.Instance.PreviousSceneName == null ? "splash_screen" : "chapter_selection";
        
        if( MonoSingleton<Globals>.Instance.m_skipTitleSequence )
        {
            firstMenu = "save_game";
        }
    	
    	UIMenuController.Instance.SwitchMenu( firstMenu, new EventArguments() );
    }
}

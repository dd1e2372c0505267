/*
 * Title menu whose duck slot callback opens the duck selection menu; its level callback does
 * nothing.
 */
using UnityEngine;

public class UIMenuTitleScreen : UIMenuBase
{
    // Event Callbacks
	private void OnLevelPressed( GameObject obj )
	{
        
	}	

    private void OnDuckSlotPressed( GameObject obj )
    {
    	UIMenuController.Instance.SwitchMenu( "duck_selection", new EventArguments() );
    }
}

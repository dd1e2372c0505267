/*
 * Popup that shows a message from the MenuSwitchArguments it is entered with, and closes through
 * UIDialogController.PopDialog.
 */
using UnityEngine;
using Pinball;

public class UIDialogPopup : UIDialogBase 
{	
	private UILabel m_message;
	
	private void Awake()
	{
		// Found at a fixed child path. If the label is missing, OnEnter leaves all text alone.
		Transform popupText = transform.FindChild("anchor/animation/label_tip_1");
		if( popupText != null )
		{
			m_message = popupText.GetComponent<UILabel>();
		}
	}
	
	public override void OnEnter( EventArguments args)
	{
		base.OnEnter(args);
		
		if( m_message != null )
		{
			// Any other argument type keeps the previous message.
			MenuSwitchArguments mArgs = args as MenuSwitchArguments;
			if( mArgs != null )
			{
				m_message.text = mArgs.m_warningMsg;
			}
			
		}
	}

	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);		
	}

	public void OnContinuePressed()
	{
		MonoSingleton<UIDialogController>.Instance.PopDialog();
	}
}

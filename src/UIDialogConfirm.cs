/*
 * A yes/no dialog: each answer writes DialogResponseOK on the shared UIDialogController and then
 * continues through the base dialog flow.
 */
using UnityEngine;
using Pinball;

public class UIDialogConfirm : UIDialogPause 
{
	public UIButtonController m_slot;

	public UIButtonController SlotButton
	{
		get { return m_slot; }
	}

	public override void OnEnter(EventArguments args)
	{
		base.OnEnter(args);
	}

	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);
	}

	public void OnYes()
	{
		MonoSingleton<UIDialogController>.Instance.DialogResponseOK = true;
		OnContinuePressed();
	}

	public void OnNo()
	{
		MonoSingleton<UIDialogController>.Instance.DialogResponseOK = false;
		OnContinuePressed();
	}

	public override void OnBackButtonPressed(EventArguments args)
	{
		// The response is set before base handling, so pressing back reads the same as choosing
		// No.
		MonoSingleton<UIDialogController>.Instance.DialogResponseOK = false;
		base.OnBackButtonPressed(args);
	}

	protected override void SetButtonState(bool isEnabled)
	{
		// The two answer buttons are always enabled or disabled together.
		EnableButtonWithName("btn_no", isEnabled);
		EnableButtonWithName("btn_yes", isEnabled);
	}
}

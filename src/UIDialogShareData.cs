/*
 * Asks whether to change the telemetry consent flag held by SaveLoadManager. OnEnter shows the
 * labels for the current setting and focuses no when sharing is on, yes when it is off. Yes flips
 * the flag, and either answer saves and closes.
 */
using UnityEngine;

public class UIDialogShareData : UIDialogPause 
{	
	public UILabel m_sharingDisabledLabel;
	public UILabel m_disableSharingLabel;
	public UILabel m_enableSharingLabel;
	
	public override void OnEnter(EventArguments args)
	{
		base.OnEnter(args);
		bool isShared = Singleton<SaveLoadManager>.Instance.OKToTransmitTelemetry;

		m_sharingDisabledLabel.gameObject.SetActive( !isShared );
		m_disableSharingLabel.gameObject.SetActive( isShared );
		m_enableSharingLabel.gameObject.SetActive( !isShared );

		if( isShared )
		{
			m_currentFocusButton = GetButtonWithName("btn_no");
		}
		else
		{
			m_currentFocusButton = GetButtonWithName("btn_yes");
		}

		m_currentFocusButton.SwitchState(true);
	}

	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);
	}

	public void OnYesPressed()
	{
		base.SetButtonState(false);
		// The flag is toggled rather than set, because the question shown depends on the current
		// setting.
		Singleton<SaveLoadManager>.Instance.OKToTransmitTelemetry = !Singleton<SaveLoadManager>.Instance.OKToTransmitTelemetry;
		Singleton<SaveLoadManager>.Instance.Save();
		OnContinuePressed();
	}

	public void OnNoPressed()
	{
		Singleton<SaveLoadManager>.Instance.Save();
		OnContinuePressed();
	}

	/// <summary>
	/// Reached from OnContinuePressed, so only the yes and no buttons are disabled as the dialog
	/// closes.
	/// </summary>
	protected override void SetButtonState(bool isEnabled)
	{
		EnableButtonWithName( "btn_yes", isEnabled );
		EnableButtonWithName( "btn_no", isEnabled );
	}
}

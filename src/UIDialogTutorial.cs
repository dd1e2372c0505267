/*
 * Pause dialog with no behaviour of its own; every override only forwards to the base.
 */
using UnityEngine;

public class UIDialogTutorial : UIDialogPause
{
	public override void OnEnter(EventArguments args)
	{
		base.OnEnter(args);
	}

	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);
	}
	
	public override void OnBackButtonPressed(EventArguments args)
	{
		base.OnBackButtonPressed(args);
	}
}

/*
 * Purchase offer built on the pause dialog. Entering reports an offer to telemetry, and buying
 * reports acceptance and raises a saved count. Declining runs the pause dialog's main-menu path.
 */
using UnityEngine;

public class UIDialogPurchase : UIDialogPause {
	
	public override void OnEnter( EventArguments args)
	{		
		base.OnEnter(args);
		MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.PURCHASE_OFFER, string.Empty, 0);
	}

	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);
	}
	
	public void OnBuyPressed()
	{
		base.SetButtonState(false);
		MonoSingleton<UIDialogController>.Instance.PopDialog();
		MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.PURCHASE_ACCEPTED, string.Empty, 0);
		Singleton<SaveLoadManager>.Instance.PurchaseAcceptanceCount++;
	}	
	
	public void OnNotBuy()
	{
		OnMainMenuPressed();
	}
}

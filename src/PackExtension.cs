/*
 * Confirms and pays for a pack held in packData. GetPack shows a confirm dialog whose text
 * includes the cost when it is above zero. On OK, a coroutine waits for the dialog, then checks
 * the current profile's ticketsAvailable. If there are too few it offers the tickets dialog;
 * otherwise it sends the named callback method, with packData, to this GameObject.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using BDFramework;

public class PackExtension : MonoBehaviour {
	private DefaultGamePack packData;

	private void SetPack(DefaultGamePack pack)
	{
		packData = pack;
	}
	
	/// <summary>
	/// packData must already be set through SetPack, since it is read here without a null check.
	/// </summary>
	private void GetPack(string onPackPurchaseCallback)
	{
		string message = string.Empty;
		
		if (packData.costToReedeem <= 0) {
			message = LocalizationManager.Instance[	"Dialog.Confirm.Pack.Message"];
		} else {
			message = LocalizationManager.Instance[	"Dialog.Confirm.Pack.Message.Formatted", packData.costToReedeem,
			                                       LocalizationManager.Instance ["App.TicketCurrency"]];
		}
		DialogManager.Instance.ShowConfirm(
			new ConfirmDialog.ConfirmResponse(
				(ok) => { 
				if (ok){
					StartCoroutine(GetPackAccepted(onPackPurchaseCallback));
				}
			}),
			LocalizationManager.Instance["Dialog.Confirm.Pack.Title"],
			message);
	}
	
	private IEnumerator GetPackAccepted(string onPackPurchaseCallback)
	{
		// Wait a frame if the previous dialog is still open
		if (DialogManager.Instance.GetDialog<ConfirmDialog>().isActive()) {
			yield return 0;
		}
		
		if (packData.costToReedeem > 0 && MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable < packData.costToReedeem) {
			ShowTicketPurchaseConfirm();
		} else {
			// Uses the default SendMessage options, so a missing receiver for the callback name is
			// reported as an error.
			SendMessage(onPackPurchaseCallback, packData);
		}
	}
	
	public void IAPTickets()
	{
	}
	
	public void InAppPurchase(PurchaseItemData product)
	{
		IAPSingleton.Instance.purchaseScript.PurchaseProduct (product);
	}
	
	private IEnumerator WaitForConfirmToClose(bool getIAPTickets) 
	{
		if (DialogManager.Instance.GetDialog<ConfirmDialog>().isActive ()) {
			yield return 0;
		}
		
		if (getIAPTickets) {
			IAPTickets();
		}
	}

	private void ShowTicketPurchaseConfirm()
	{
		DialogManager.Instance.ShowConfirm(
			new ConfirmDialog.ConfirmResponse(
				(ok) => { 
				if (ok){
					DialogManager.Instance.ShowTicketsDialog();
				}
			}),
			LocalizationManager.Instance["Dialog.Confirm.NotEnough.Title", LocalizationManager.Instance["App.TicketCurrency"] ],
			LocalizationManager.Instance["Dialog.Confirm.NotEnough.Message", LocalizationManager.Instance["App.TicketCurrency"]], false,
			LocalizationManager.Instance["Dialog.Confirm.Positive.Yes"], LocalizationManager.Instance["Dialog.Confirm.Negative.No"]);
	}
}

/*
 * Confirms and pays for one item on request through a MessageListener. A GetItem message supplies
 * the item, the callback method name and an item type shown in the dialog text. After a confirm, a
 * coroutine compares the current profile's ticketsAvailable with the item price. It then either
 * offers the tickets dialog or sends the callback, with the item, to this GameObject. itemData is
 * shared between these steps, so a new GetItem message replaces the pending item.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using BDFramework;

[RequireComponent(typeof(MessageListener))]
public class TicketExtension : MonoBehaviour {
	
	private MessageListener messageListener;
	private PurchaseItemData itemData;

	private void Start(){
		// RequireComponent makes sure the listener exists, so GetComponent does not return null
		// here.
		messageListener = GetComponent<MessageListener>();
		messageListener.AddMessageAction("GetItem", GetItem);
	}

	private void GetItem(MessageParams message) {
		itemData = message.GetParameter<PurchaseItemData>("item");
		GetItem(message.GetParameter<string>("callback"), message.GetParameter<string>("itemType"));
	}

	private void SetItem(PurchaseItemData toPurchase)
	{
		itemData = toPurchase;
	}
	
	private void GetItem(string onItemPurchaseCallback, string itemType)
	{
		string message = string.Empty;
		
		int price = 0;
		
		// Price is text; empty counts as free, and int.Parse throws on anything that is not a
		// whole number.
		if (!string.IsNullOrEmpty(itemData.Price))
		{
			price = int.Parse(itemData.Price);
		}
		
		if (price <= 0) {
			message = LocalizationManager.Instance[	"Dialog.Confirm.Ticket.Free.Formatted",
			                                       itemType];
		} else {
			message = LocalizationManager.Instance[	"Dialog.Confirm.Ticket.Message.Formatted",
			                                       price,
			                                       LocalizationManager.Instance ["App.TicketCurrency"],
			                                       itemType];
		}
		DialogManager.Instance.ShowConfirm(
			new ConfirmDialog.ConfirmResponse(
				(ok) => { 
					if (ok){
						StartCoroutine(GetItemAccepted(onItemPurchaseCallback));
					}
				}),
			LocalizationManager.Instance["Dialog.Confirm.Ticket.Title.Formatted", itemType],
			message);
	}
	
	private IEnumerator GetItemAccepted(string onItemPurchaseCallback)
	{
		// The price is parsed again from itemData, which a later GetItem message may have replaced
		// since the dialog was shown.
		int price = 0;
		
		if (!string.IsNullOrEmpty(itemData.Price))
		{
			price = int.Parse(itemData.Price);
		}
		
		// Wait a frame if the previous dialog is still open
		if (DialogManager.Instance.GetDialog<ConfirmDialog>().isActive()) {
			// Yields at most one frame, then goes on whether or not the dialog has closed.
			yield return 0;
		}
		
		if (price > 0 && MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable < price) {
			ShowTicketPurchaseConfirm();
		} else {
			SendMessage(onItemPurchaseCallback, itemData);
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
		if (DialogManager.Instance.GetDialog<ConfirmDialog>().isActive()) {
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

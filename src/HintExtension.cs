using System.Collections;
using UnityEngine;
using Valtelor;

/// <summary>
/// Pays for in-game hints (the unblockable shot, the challenge time bonus) with coins. The redeem
/// answer reaches the game controller through the ValtelorAPI.TicketAPI events; the stored
/// profile takes the new balance first. HackQuickPurchase buys a coin bundle straight from the
/// store and, when asked, spends the coins on the hint once the purchase completes.
/// </summary>
public class HintExtension : MonoBehaviour
{
	public const string UNBLOCKABLE_SHOT = "shootout_unblockable_shot";

	private bool purchasing;
	private string hintAfterPurchase;

	void Start()
	{
		InAppPurchaseScript inApp = IAPSingleton.Instance.purchaseScript;
		inApp.onPurchaseComplete += PurchaseComplete;
		inApp.onPurchaseFailed += PurchaseEnded;
		inApp.onPurchaseCanceled += PurchaseEnded;
	}

	void OnDestroy()
	{
		InAppPurchaseScript inApp = IAPSingleton.Instance.purchaseScript;
		inApp.onPurchaseComplete -= PurchaseComplete;
		inApp.onPurchaseFailed -= PurchaseEnded;
		inApp.onPurchaseCanceled -= PurchaseEnded;
	}

	/// <summary>
	/// Spends the per-hint cost (AppSettings.PerHintTicketCost) and records the hint's name.
	/// </summary>
	public void SendUsedHint(string hintName)
	{
		TicketUpdateRequest request = new TicketUpdateRequest();
		request.ActionType = TicketActionType.REDEEMED;
		request.ObjectType = TicketObjectType.GAME_OBJECT;
		request.Count = MenuManager.Instance.AppSettings.PerHintTicketCost;
		request.ReturnProfileResponse = true;
		request.OnRequestCompletion += UpdateProfile;
		ValtelorAPI.UpdateTickets(request);
		ValtelorAPI.SendAnalytic(hintName);
	}

	public void HackQuickPurchase(bool useHintAfterPurchase)
	{
		HackQuickPurchase(useHintAfterPurchase, UNBLOCKABLE_SHOT);
	}

	public void HackQuickPurchase(bool useHintAfterPurchase, string hintName)
	{
		purchasing = true;
		hintAfterPurchase = useHintAfterPurchase ? hintName : null;
		Extensions.PostMessage("OnBuyTicketsClicked");
		StartCoroutine(QuickPurchase());
	}

	/// <summary>
	/// Loads the store's products if needed, then buys the first bundle that covers one hint (or the
	/// first bundle).
	/// </summary>
	private IEnumerator QuickPurchase()
	{
		InAppPurchaseScript inApp = IAPSingleton.Instance.purchaseScript;
		if (inApp.products == null || inApp.products.Count == 0)
		{
			if (!inApp.FetchingProducts)
			{
				inApp.Init();
			}
			while (inApp.FetchingProducts)
			{
				yield return null;
			}
		}
		if (inApp.products == null || inApp.products.Count == 0)
		{
			PurchaseEnded(null);
			yield break;
		}
		PurchaseItemData bundle = inApp.products.Find(p => p.Tickets >= MenuManager.Instance.AppSettings.PerHintTicketCost);
		inApp.PurchaseProduct(bundle ?? inApp.products[0]);
	}

	private void PurchaseComplete(PurchaseItemData item)
	{
		if (purchasing && hintAfterPurchase != null)
		{
			SendUsedHint(hintAfterPurchase);
		}
		purchasing = false;
	}

	// A purchase that did not go through hands control back as a cancelled coin purchase does.
	private void PurchaseEnded(string error)
	{
		if (purchasing)
		{
			purchasing = false;
			Extensions.PostMessage("OnCancelBuyTicketsClicked");
		}
	}

	private void UpdateProfile(APIRequest request)
	{
		Valtelor.Services.Responses.Common.ProfileResponse response = request.GetResponse<Valtelor.Services.Responses.Common.ProfileResponse>();
		if (response != null && response.valid)
		{
			MenuManager.Instance.profiles.UpdateProfile(new Valtelor.UserProfile(MenuManager.Instance.profiles.currentProfile.accountId, response.profileInfo, response.appInfo, null));
			MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());
		}
	}
}

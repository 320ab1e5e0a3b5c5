// Stand-in for the game's store-billing script and its holder: products come from the backend's purchase list; every purchase ends unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

public class InAppPurchaseScript : MonoBehaviour
{
	public List<PurchaseItemData> products;

	public event Action onProductsReceived;
	public event Action<PurchaseItemData> onPurchaseComplete;
	public event Action<string> onPurchaseFailed;
	public event Action<string> onPurchaseCanceled;

	private GetPurchaseItemsRequest fetch;

	public bool FetchingProducts
	{
		get { return fetch != null; }
	}

	public void Init()
	{
		Init(true, true);
	}

	/// <summary>
	/// Fetches the backend's purchase list and keeps the items of this build's store (Google, or
	/// Amazon in an Amazon build). showLoading puts up the loading dialog while it runs; showErrors
	/// reports an unreachable server.
	/// </summary>
	public void Init(bool showLoading, bool showErrors)
	{
		GetPurchaseItemsRequest request = new GetPurchaseItemsRequest();
		fetch = request;
		if (showLoading)
		{
			request.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["App.InAppPurchase.FetchingProducts"]);
			request.OnRequestBegin += DialogManager.Instance.ShowLoading;
			request.OnRequestEnd += DialogManager.Instance.HideLoading;
		}
		request.OnRequestCompletion += obj => ProductsReceived(request);
		Action<APIRequest> failed = obj =>
		{
			if (fetch != request)
				return;
			fetch = null;
			if (showErrors)
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"], () => { });
		};
		request.OnRequestError += failed;
		request.OnRequestFailed += failed;
		request.OnRequestInvalid += failed;
		APIHandler.Instance.MakeAPIRequest(request);
	}

	private void ProductsReceived(GetPurchaseItemsRequest request)
	{
		// A cancelled or replaced fetch is ignored.
		if (fetch != request)
			return;
		fetch = null;
		WrappedValtelorResponse<List<PurchaseItemData>> response = request.GetResponse<WrappedValtelorResponse<List<PurchaseItemData>>>();
		if (response == null || !response.valid || response.item == null)
		{
			Debug.LogWarning("InAppPurchaseScript: no purchase list: " + request.Response);
			return;
		}
		PurchaseType store = APIHandler.Instance.AppSettings.AmazonBuild ? PurchaseType.AMAZON : PurchaseType.GOOGLE;
		products = response.item.FindAll(item => item.PurchaseType == store);
		if (onProductsReceived != null)
			onProductsReceived();
	}

	public void CancelProductFetch()
	{
		fetch = null;
	}

	/// <summary>There is no store to pay: every purchase fails.</summary>
	public void PurchaseProduct(PurchaseItemData item)
	{
		Debug.Log("InAppPurchaseScript: no store billing, purchase of " + item.PurchaseCode + " failed");
		if (onPurchaseFailed != null)
			onPurchaseFailed("Store billing is not available");
	}

	/// <summary>Tests only: completes a purchase as a paid store answer would.</summary>
	public void CompletePurchaseForTest(PurchaseItemData item)
	{
		if (onPurchaseComplete != null)
			onPurchaseComplete(item);
	}
}

public class IAPSingleton : MonoBehaviour
{
	private static IAPSingleton instance;

	public InAppPurchaseScript purchaseScript;

	/// <summary>The holder placed in a scene, or one made on first use that lives across scenes.</summary>
	public static IAPSingleton Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("IAPSingleton");
				DontDestroyOnLoad(go);
				go.AddComponent<IAPSingleton>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		purchaseScript = GetComponent<InAppPurchaseScript>();
		if (purchaseScript == null)
			purchaseScript = gameObject.AddComponent<InAppPurchaseScript>();
	}
}

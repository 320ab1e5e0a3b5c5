/*
 * Runs a shop screen built with Unity's immediate-mode GUI that lists store products for
 * real-money purchase and ticket-priced theme packs for redemption. The component starts disabled;
 * enabling it hooks up the in-app purchase script, links the layout rectangles into a parent
 * chain, loads styles and starts or reuses a product fetch. Each OnGUI pass draws a banner, the
 * ticket balance, a container window and a background window. The container draws either list
 * inside a scroll view, one row at a time. Every product row is drawn by a rectangle set that is
 * reset at the start of the list and moved down one row height after each item. Purchases go to
 * the purchase script, while ticket redemptions go through a server request that replaces the
 * current profile when it succeeds.
 */
#pragma warning disable 0219
using System;
using Valtelor;
using System.Collections.Generic;
using UnityEngine;

#pragma warning restore 0219
public class ShopMenu : MonoBehaviour, IShowsTutorialAtStartup
{
	/// <summary>
	/// When true, OnGUI also draws the action bar window (id 3).
	/// </summary>
	public bool showActionBar = false;
	private ScrollableView myScrollView;
	private InAppPurchaseScript inApp;
	
	public Vector2 backButtonPosition;
		
	public ARRect windowRect;
	public ARRect bannerARRect;
	public ARRect TicketAreaRect;
	public ARRect TicketRect;
	public ARRect navButtonARRect;
	public ARRect actionButtonARRect;
	public Vector2 ticketButtonPosition;
	public Vector2 packsButtonPosition;
	public ARRect containerARRect;
	public ARRect scrollARRect;
	public ARRect scrollAreaARRect;
	public ARRect actionBarARRect;
	public ARRect resultsARRect;
	public ARRect resultImageARRect;
	public ARRect resultNameARRect;
	public ARRect resultPurchaseARRect;
	public ARRect resultDividerARRect;
	
	/// <summary>
	/// Working rectangles for the row being drawn. ShowProducts and ShowPacks reset them from the
	/// ARRects, and DropDown moves them down after each row.
	/// </summary>
	private Rect rowRect;
	private Rect imageRect;
	private Rect nameRect;
	private Rect purchaseRect;
	private Rect dividerRect;
	
	/// <summary>
	/// These choose what ContainerWindow draws: tickets shows store products and packs shows theme
	/// items. If both are true, both lists draw in the same pass.
	/// </summary>
	public bool ticketsToggled = false;
	public bool hintsToggled = false;
	public bool packsToggled = false;
	
	public Texture2D TicketImage;
	public Texture2D DividerImage;
		
	private GUIStyle bannerWindowStyle;
	private GUIStyle containerWindowStyle;
	private GUIStyle actionBarWindowStyle;
	private GUIStyle navButtonStyle;
	private GUIStyle shopButtonStyle;
	private GUIStyle imageStyle; 
	private GUIStyle titleStyle;
	private GUIStyle ticketCountStyle;
	private GUIStyle scrollViewDividerStyle;
	
	public string tutorialToShow = String.Empty;
	
	public void ShowTutorial() {
		DialogManager.Instance.ShowTutorial( TutorialToShow );	
	}
	
	public string TutorialToShow {
		get{ return tutorialToShow; }
	}
	

	public List<PurchaseItemData> items = new List<PurchaseItemData>();

	// Use this for initialization
	void Awake(){
		// The screen stays inactive until other code enables it, so OnEnable's setup only runs
		// when the shop is actually shown.
		this.enabled = false;
	}
	
	void Start () {
		myScrollView = this.GetComponent<ScrollableView> ();
	}
	
	void OnEnable() {
		inApp = IAPSingleton.Instance.purchaseScript;
		// Once the store reports its products, analyzePreviousPurchases queries ownership for
		// them.
		inApp.onProductsReceived += analyzePreviousPurchases;
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Shop_Viewed);
		// Sets the parent chain container → scroll → scroll area and results → row parts, so
		// nested rects are placed relative to their parents before any GetRectAR call in OnGUI.
		scrollARRect.parent=containerARRect;
		scrollAreaARRect.parent=scrollARRect;
		resultsARRect.parent = scrollARRect;
		resultImageARRect.parent = resultsARRect;
		resultNameARRect.parent = resultsARRect;
		resultPurchaseARRect.parent = resultsARRect;
		resultDividerARRect.parent = resultsARRect;
	
		this.LoadStyles ();
		
		// If no fetch is running, Init starts one and the onProductsReceived callback will run
		// later. If a fetch is already running, the ownership query runs right away with whatever
		// products are loaded.
		if(!inApp.FetchingProducts){
			inApp.Init();
		} else {
			analyzePreviousPurchases();
		}
	}
	
	/// <summary>
	/// Queries the store inventory for the known product codes so previously owned items can be checked.
	/// </summary>
	private void analyzePreviousPurchases ()
	{
		if(MenuManager.Instance.AppSettings.AmazonBuild){
		} else { //Default is to use Android
			// Builds one SKU per known product in the same order as inApp.products and sends them
			// to Google Play's inventory query. With an empty or null list, no query is made.
			List<PurchaseItemData> requestProducts = inApp.products;
			if(requestProducts != null && requestProducts.Count > 0){
				string[] skus = new String[requestProducts.Count];
				for(int i = 0; i < requestProducts.Count; i++){
					skus[i] = requestProducts[i].purchaseCode;
				}
				
				Debug.Log("Querying Google with skus.");
				GoogleIAB.queryInventory(skus);		
			}
		}
	}
	
	void OnDisable () {
		if (DialogManager.Instance != null) {
			// Clears any loading dialog and stops a pending fetch so neither outlives the screen.
			DialogManager.Instance.HideDialog(typeof(LoadingDialog).Name);
		}
		if (inApp != null) {
			inApp.CancelProductFetch ();
		}
	}
	
	private void LoadStyles () {
		//get our styles
		bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle ("BannerWindow");
		containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle ("ContainerWindow");
		actionBarWindowStyle = MenuManager.Instance.menuSkin.FindStyle ("ActionBarWindow");
		navButtonStyle = MenuManager.Instance.menuSkin.FindStyle ("NavButton");
		shopButtonStyle = MenuManager.Instance.menuSkin.FindStyle("ShopButton");
		imageStyle = MenuManager.Instance.menuSkin.FindStyle ("Image");
		// These styles are copied with new GUIStyle before alignment is changed, so the shared
		// skin styles stay as they are.
		titleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextLarge"));
		titleStyle.alignment = TextAnchor.MiddleLeft;
		ticketCountStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextLarge"));
		ticketCountStyle.alignment=TextAnchor.MiddleRight;
		ticketCountStyle.wordWrap=false;
		scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle ("ScrollViewItem");
	}
	
	// Update is called once per frame
	void Update () {
		// The loading dialog is hidden on every frame in which no product fetch is running.
		if(!inApp.FetchingProducts){
			DialogManager.Instance.HideDialog<LoadingDialog>();
		}
	}
	
	void OnGUI () {
		GUI.skin = MenuManager.Instance.menuSkin;

		//setup banner window
		GUI.Window (1, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.Shop.Banner.Title"], bannerWindowStyle);
		
		//draw the ticket bank
		if(TicketImage != null){
			// "N0" adds group separators and drops decimals, so 12345 shows as "12,345" under an
			// en-US culture.
			String TicketAmount = MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString("N0");
			GUILayout.BeginArea(TicketAreaRect.GetRectAR());
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(TicketImage,imageStyle,GUILayout.Width(TicketRect.GetRectAR().width),GUILayout.Height(TicketRect.GetRectAR().height));
			GUILayout.Label(TicketAmount,ticketCountStyle);
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		
		//setup container window
		GUI.Window (2, containerARRect.GetRectAR(), ContainerWindow, string.Empty, containerWindowStyle);

		//setup action bar window
		if (showActionBar) {
			GUI.Window (3, actionBarARRect.GetRectAR(), ActionBarWindow, string.Empty, actionBarWindowStyle);
		}	
	
		//setup overall background window
		GUI.Window (1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	void BackgroundWindow (int id) {
		GUI.depth--;
		GUI.BringWindowToBack (id);
	}	
	
	void BannerWindow (int id) {
		if (GUI.Button (navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
			// Before going back, it logs the press and hides any loading dialog still showing.
			Valtelor.ValtelorAPI.SendAnalytic("Shop_Menu_Back_Pressed");
			DialogManager.Instance.HideDialog(typeof(LoadingDialog).Name);
			MenuManager.Instance.onBack();
		}
	}
	
	private bool RenderFakeButton (ARRect rect, Texture2D texture, GUIStyle style) {
		bool retVal = false;
		// Draws an untitled button and then paints the texture over the same rect, so the texture
		// is what shows. Returns true on the frame the button is clicked.
		retVal = GUI.Button (rect.GetRectAR(), string.Empty, style);
		GUI.DrawTexture(rect.GetRectAR(), texture);
		return retVal;
	}

	void ContainerWindow (int id) {
		if (ticketsToggled) {
			ShowProducts();
		}
		if(packsToggled){
			ShowPacks();
		}
 	}
 	
	void ActionBarWindow (int id) {
	}
	
	void ShowProducts() {
		// The row rects are recomputed on every pass, so each GUI event draws the list starting
		// from the top. The row x is offset by the scroll area's x.
		rowRect = resultsARRect.GetRectAR();
		rowRect.x += scrollAreaARRect.GetRectAR().x;
		imageRect = resultImageARRect.GetRectAR();
		nameRect = resultNameARRect.GetRectAR();
		purchaseRect = resultPurchaseARRect.GetRectAR();
		dividerRect = resultDividerARRect.GetRectAR();
		
		if(inApp.products == null || inApp.products.Count == 0) {
			// The scroll content height is the product count times the row height. For example, 5
			// products with 120-unit rows give 600. With no products, the empty-state label uses a
			// height taken from the target aspect ratio.
			scrollAreaARRect.rect.height = ARM.TargetAspectRatio.y;
		} else {
			scrollAreaARRect.rect.height = inApp.products.Count * resultsARRect.rect.height;
		}
		
		// The scroll offset is kept on the ScrollableView component so it lasts across frames.
		myScrollView.scrollPosition = GUI.BeginScrollView( scrollARRect.GetRectAR(), myScrollView.scrollPosition, scrollAreaARRect.GetRectAR(), GUIStyle.none, GUIStyle.none);
		
		if(inApp.products == null || inApp.products.Count == 0) {
			ShowZeroStateIAP();
		} else {
			DisplayIAPProducts(inApp.products);
		}
		
		GUI.EndScrollView();
	}
	
	void ShowPacks() {
		// Only the profile's platform items whose Name starts with "Theme - " are listed as packs.
		List<PurchaseItemData> Packs = MenuManager.Instance.profiles.currentProfile.appInfo.GetPurchaseItemsForPlatform().FindAll(delegate(PurchaseItemData obj) {
			return obj.Name.StartsWith("Theme - ");
		});
		rowRect = resultsARRect.GetRectAR();
		rowRect.x += scrollAreaARRect.GetRectAR().x;
		imageRect = resultImageARRect.GetRectAR();
		nameRect = resultNameARRect.GetRectAR();
		purchaseRect = resultPurchaseARRect.GetRectAR();
		dividerRect = resultDividerARRect.GetRectAR();

		if(Packs == null || Packs.Count == 0) {
			scrollAreaARRect.rect.height = ARM.TargetAspectRatio.y;
		} else {
			// Sizes the scroll content the same way as ShowProducts, with one row height per pack.
			scrollAreaARRect.rect.height = (Packs.Count) * resultsARRect.rect.height;
		}
		
		myScrollView.scrollPosition = GUI.BeginScrollView(scrollARRect.GetRectAR(), myScrollView.scrollPosition, scrollAreaARRect.GetRectAR(), GUIStyle.none, GUIStyle.none);
		
		if(Packs == null || Packs.Count == 0) {
			ShowZeroStateItems();
		} else {
			DisplayRedeemableProducts(Packs);
		}
		
		GUI.EndScrollView();
	}
	
	private int sortProductsByPrice (PurchaseItemData one, PurchaseItemData two) {
		float oneValue = 0, twoValue = 0;
		
		// When parsing fails, TryParse sets the value to 0, so an unparseable price sorts as free.
		// For example, "0.99" against "1.99" returns -1, which puts the cheaper item first.
		float.TryParse(one.Price,out oneValue);
		float.TryParse(two.Price,out twoValue);
			
		if(oneValue == twoValue){
			return 0;
		}
		if(oneValue < twoValue){
			return -1;
		}
	
		return 1;
	}
	

	private void DisplayIAPProducts(List<PurchaseItemData> products) {
		
		// Sorting a copy keeps the order of inApp.products, which analyzePreviousPurchases uses to
		// build its SKU list.
		List<PurchaseItemData> sortedProducts = new List<PurchaseItemData>(products);
		
		sortedProducts.Sort(sortProductsByPrice);
		
		
		foreach(PurchaseItemData row in sortedProducts) {
		
			// The thumbnail is read from the "PurchaseItems" asset cache by the thumbnail URL.
			ImageAsset img = MenuManager.Instance.caches.GetAsset("PurchaseItems", row.image.thumbnailURL);
			GUI.DrawTexture(imageRect, img.GetImage(), ScaleMode.ScaleToFit);				
			GUI.Label(nameRect, row.Name, titleStyle);
		
			//check to see if this item has been bought already and has a limit
			if(row.PurchaseLimit != 0 && row.Quantity >= row.PurchaseLimit) {
				//Purchased, show a gray disabled button
				if(GUI.Button(purchaseRect, LocalizationManager.Instance["App.InAppPurchase.Purchased"],shopButtonStyle) && myScrollView.selected) {}
			} else {
			
				//Not Purchased, show price
				if(GUI.Button(purchaseRect, row.Price, shopButtonStyle) && myScrollView.selected) {
								
					bool allowDirectPurchase = false;

					// Amazon builds buy at once. Every other build asks for confirmation first,
					// and the dialog shows the item's name and price.
					allowDirectPurchase |= APIHandler.Instance.AppSettings.AmazonBuild; //Directly allow Amazon Purchases
					
					//Capture product at this point in the loop
					PurchaseItemData product = row;
					
					if(allowDirectPurchase){ //Buy item without confirming
						inApp.PurchaseProduct(product);
					} else {
						DialogManager.Instance.ShowConfirm( delegate(bool ok) {
							if(ok) {
								inApp.PurchaseProduct(product);
							}},
							LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Title"],
							LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Message.Formatted",product.Name,product.Price]);
					}
				}
			}
		
			GUI.Label(dividerRect, DividerImage,imageStyle);
			
			//spacer
			bool retVal = purchaseRect.Contains(Event.current.mousePosition);
			if(retVal == false && GUI.Button(rowRect, string.Empty, scrollViewDividerStyle) && myScrollView.selected) {}
			
			// Moves every row rect down one row before the next item is drawn.
			DropDown();
		}
	}
	
	void DisplayRedeemableProducts(List<PurchaseItemData> products) {
		foreach(PurchaseItemData row in products) {
			ImageAsset img = MenuManager.Instance.caches.GetAsset("PurchaseItems", row.image.thumbnailURL);
			GUI.DrawTexture(imageRect, img.GetImage(), ScaleMode.ScaleToFit);				
			GUI.Label(nameRect, row.Name, titleStyle);
		
			//check to see if this is a purchased item which has a limit
			if(row.PurchaseLimit != 0 && row.Quantity >= row.PurchaseLimit) {
				if(GUI.Button(purchaseRect, LocalizationManager.Instance["App.InAppPurchase.Purchased"],shopButtonStyle) && myScrollView.selected) {
				}
			} else {
			// The button reads as free unless the item costs tickets, in which case it shows the
			// ticket count with the currency name.
			var buttonText = LocalizationManager.Instance["Menu.Shop.Price.Free"];
				if(row.tickets != 0)
					buttonText = LocalizationManager.Instance["Menu.Shop.Price.Tickets.Formatted",row.Tickets.ToString(),LocalizationManager.Instance["App.TicketCurrency"]];
			
				if(GUI.Button(purchaseRect, buttonText, shopButtonStyle) && myScrollView.selected) {
					PurchaseItemData item = row;
					string message = string.Empty;
				
					
					// A free item gets a plain free-item prompt, and a paid one gets the name plus
					// the ticket price text. Redemption happens only when the user confirms.
					if(item.tickets == 0) {
						message = LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Item.Free"];
					} else {
						message = LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Message.Formatted",item.Name,buttonText];
					}
					
					DialogManager.Instance.ShowConfirm( delegate(bool ok) {
						if(ok) {
							RedeemTickets(item);
						}},LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Title"], message);
				}
			}
		
			GUI.Label(dividerRect, DividerImage,imageStyle);
			
			//spacer
			bool retVal = purchaseRect.Contains(Event.current.mousePosition);
			if(retVal == false && GUI.Button(rowRect, string.Empty, scrollViewDividerStyle) && myScrollView.selected) {}
	
			DropDown();
		}
	}
	
	void RedeemTickets(PurchaseItemData product) {
		// Builds a ticket redemption for this application item and asks for the updated profile in
		// the response.
		TicketUpdateRequest request = new TicketUpdateRequest();
		// Shows the loading indicator, overlay and title bar with a loading message while the
		// ticket update runs.
		request.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.ProfileUpdate"]);
		request.ActionType = TicketActionType.REDEEMED;
		request.ObjectId = product.Id;
		request.ObjectType = TicketObjectType.APPLICATION;
		request.PurchaseType = product.PurchaseType;
		// The item is attached as internal data so the callbacks can log its Id.
		request.InternalData = product;
		request.ReturnProfileResponse = true;
		
		//set up delegates
		
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		// The loading dialog is shown when the request begins and hidden when it ends, and the
		// error and completion callbacks show their own alerts.
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestError += delegate(APIRequest obj) {
			// A request error shows a no-connection alert and logs the failure.
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"],LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item_Failed,obj.GetInternalData<PurchaseItemData>().Id);
		};
		
		request.OnRequestCompletion += delegate(APIRequest obj) {
			Valtelor.Services.Responses.Common.ProfileResponse response = obj.GetResponse<Valtelor.Services.Responses.Common.ProfileResponse>();
			if(response != null && response.valid) {
				// On a valid response, the stored profile is rebuilt for the current account from
				// the returned profile and app info. The current profile is then fetched again by
				// the login account id, so the ticket balance drawn by OnGUI shows the new value.
				MenuManager.Instance.profiles.UpdateProfile(new Valtelor.UserProfile(MenuManager.Instance.profiles.currentProfile.accountId,
																				response.profileInfo,
																				response.appInfo,
																				null));

				MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());
				
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item_Success,obj.GetInternalData<PurchaseItemData>().Id);
			} else {
			
				// An invalid response shows its own message, or a generic server error if there is
				// no response. An empty message shows no alert.
				string message = response != null ? response.message : LocalizationManager.Instance["Dialog.Alert.ServerError.Message"];
				if(message != null && message.Length > 0 ) {
					DialogManager.Instance.ShowAlert(message);
				}
			
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item_Failed,obj.GetInternalData<PurchaseItemData>().Id);
			}
		};
		ValtelorAPI.UpdateTickets(request);
		// The attempt is logged once the request has been handed to UpdateTickets, apart from its
		// success or failure.
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item,product.Id);
	}

	void DropDown() {
		// This local copy shadows the field and is used only for the row height. The field is
		// reached through this.rowRect.
		Rect rowRect = resultsARRect.GetRectAR();
		
		// Each rect moves down by one row height. For example, with 100-unit rows the third item
		// is drawn 200 units below the first.
		this.rowRect.y += rowRect.height;
		imageRect.y += rowRect.height;
		nameRect.y += rowRect.height;
		purchaseRect.y += rowRect.height;
		dividerRect.y += rowRect.height;
	}
	
	void ShowZeroStateIAP() {
		string text = LocalizationManager.Instance["Menu.Shop.Tickets.ZeroState",LocalizationManager.Instance["App.TicketCurrency"]];

		GUIStyle style = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");
		
		// The empty-state text is centred across the whole scroll content area.
		GUI.Label(scrollAreaARRect.GetRectAR(), text, style);
	}
	
	void ShowZeroStateItems() {
		// Shown by ShowPacks when no "Theme - " items exist.
		string text = LocalizationManager.Instance["Menu.Shop.Items.ZeroState"];

		GUIStyle style = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");
		
		GUI.Label(scrollAreaARRect.GetRectAR(), text, style);
	}
}

/*
 * Lets the user choose a default theme from the built-in theme plus purchased themes, drawn as one
 * horizontal row inside a ScrollViewer. Activation starts a coroutine that shows a loading dialog,
 * waits for the store fetch, and then builds the theme list from the current profile's purchase
 * items. Clicking a tile does one of three things: it stores that theme as the user default, it
 * starts a download through a GetItem message and a ticket redeem request, or it asks the user to
 * log in. Request results and selections made during drawing only set flags, and Update acts on
 * them by rebuilding the list or closing the dialog. Deactivation releases the lists, the loading
 * dialog and the cached icons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;

public class DefaultThemeSelectorDialog : MonoBehaviour, IDialogRenderer
{
	//states
	private bool dialogActive = false;
	private int depth;
	
	//scroll view
	public ScrollViewer viewer;
	
	//the default theme
	public ThemeData defaultTheme;
	
	/// <summary>
	/// Always starts with defaultTheme, followed by each purchased theme that ThemeManager can
	/// resolve by name.
	/// </summary>
	private List<ThemeData> availableThemes = new List<ThemeData>();
	/// <summary>
	/// Purchase items whose names start with "Theme - ". They stay here even when no ThemeData
	/// matched them, and drawing searches them by name.
	/// </summary>
	private List<PurchaseItemData> availableThemePurchases = new List<PurchaseItemData>();
	
	/// <summary>
	/// Set by a successful ticket request; Update consumes it and rebuilds both lists so a redeemed
	/// theme shows its new quantity.
	/// </summary>
	private bool refresh;
	public ARRect overlayRect;
	//rect containing the scroll view viewer
	public ARRect scrollARRect;
	//button rect
	public ARRect buttonRect;
	
	private GUIStyle overlayStyle;
	
	private GUIStyle themeIconStyle;
	private GUIStyle themeTitleStyle;
	private GUIStyle scrollViewDividerStyle;
	private GUIStyle imageStyle;
	private GUIStyle completedStyle;
	public string themeTitleStyleName;
	
	//cancel button
	public ARRect cancelButtonRect;
	public Texture2D cancelTexture;
	public string cancelText;
	
	/// <summary>
	/// Set by SetDefaultTheme while tiles are drawn; Update closes the dialog once it sees the
	/// flag.
	/// </summary>
	private bool themeSelected;
	
	//actions
	private enum Action{OPEN, LOGIN, COMPLETE, DOWNLOAD};
	
	void Start()
	{
		defaultTheme.PrepareTheme();
	}
	
	void Update()
	{
		if(refresh)
		{
			InitThemes();
			refresh = false;
		}
		
		viewer.Update();
		if(themeSelected)
		{
			setActive(false);
		}
			
		
	}

	//DIALOG INTERFACE
	#region Dialog
	public int getDialogId()
	{
		return 10001;
	}

	public bool isActive()
	{
		return dialogActive;
	}
	
	public void setActive(bool active)
	{
		dialogActive = active;
		if(active)
		{
			Init();
			// Clearing before subscribing keeps RenderThemes attached only once when the dialog is
			// activated repeatedly.
			viewer.ClearRenderingEvents();
			viewer.onRenderList += RenderThemes;
			themeSelected = false;
		}
		else
		{
			// Stopping coroutines halts InitCoroutine if it is still waiting on the store fetch,
			// and its own HideDialog call then never runs, so the loading dialog is hidden here
			// instead.
			StopAllCoroutines();
			
			DialogManager.Instance.HideDialog<LoadingDialog>();
			viewer.ClearRenderingEvents();
			availableThemes.Clear();
			availableThemePurchases.Clear();
			
			// Resets the assets in the theme image cache and runs a generation 0 collection after
			// the preview icons are released.
			ImageCache cache = MenuManager.Instance.caches.getCache(ThemeManager.Instance.ImageResourceLocation);
			cache.ResetAllAssets();
			
			GC.Collect(0);
			
			themeSelected = false;
		}
	}
	
	public int getDepth()
	{
		return depth;
	}
	
	public void setDepth(int depth)
	{
		this.depth = depth;
	}
	#endregion Dialog
	
	private void Init()
	{
		StartCoroutine(InitCoroutine());		
	}
	
	private void InitRects()
	{
		buttonRect.parent = overlayRect;
		cancelButtonRect.parent = overlayRect;
		viewer.scrollARRect.parent = overlayRect;
	}
	
	private void InitStyles()
	{
		imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		// A copy of the skin's Image style, because SetThemeTexture overwrites its background for
		// each theme and must not change the shared style.
		themeIconStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("Image"));
		themeTitleStyle = DialogManager.Instance.dialogSkin.FindStyle(themeTitleStyleName);
		scrollViewDividerStyle = DialogManager.Instance.dialogSkin.FindStyle("ScrollViewItem");
		completedStyle = DialogManager.Instance.dialogSkin.FindStyle("ColumnButtonToggled");
	}
	
	private void InitThemes()
	{
		availableThemes.Clear();
		
		//available themes always include the default theme
		availableThemes.Add(defaultTheme);
		// FindAll returns a new list that replaces the previous one. For example, items named
		// "Theme - Ocean" and "Coins" leave only the first.
		availableThemePurchases = MenuManager.Instance.profiles.currentProfile.appInfo.purchaseItems.FindAll(obj => obj.Name.StartsWith("Theme - "));
		foreach (PurchaseItemData item in availableThemePurchases)
		{
			// Purchases without a matching ThemeData are skipped and get no tile.
			ThemeData theme = ThemeManager.Instance[item.Name];
			if(theme != null)
				availableThemes.Add(theme);
		}
	}
	
	private IEnumerator InitCoroutine()
	{
		InitRects();
		InitStyles();
		DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.FindingThemes"]);
		// InitThemes runs only after the store fetch coroutine has finished, so the profile's
		// purchase items are read after that fetch.
		yield return StartCoroutine(UpdaterService.Instance.StartIAPFetch());
		InitThemes();	
		
		DialogManager.Instance.HideDialog<LoadingDialog>();
	}
	
	public void Draw()
	{	
		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayRect.GetRectAR() , DrawWindow, string.Empty, overlayStyle);
	}

	public void showDialog(Dictionary<string, object> data)
    {

    }
	
	/// <summary>
	/// The title is centred between flexible spaces. viewer.Render draws the scroll view, whose
	/// onRenderList was pointed at RenderThemes in setActive.
	/// </summary>
	private void DrawWindow(int i)
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(LocalizationManager.Instance["Dialog.DefaultThemeSelector.Title"], themeTitleStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		if(GUI.Button(cancelButtonRect.GetRectAR(), new GUIContent(cancelText, cancelTexture)))
		{
			setActive(false);
		}
		
		viewer.Render();
	}
	
	private void RenderThemes()
	{
		// All tiles share one row, capped at the height of scrollARRect.
		GUILayout.BeginHorizontal(GUILayout.MaxHeight(scrollARRect.GetRectAR().height));
		foreach (ThemeData theme in availableThemes)
		{
			// A purchase item matches when its Name equals the theme's themeName. When none
			// matches, item is null and RenderTheme treats the tile as a plain open.
			PurchaseItemData themeItem = availableThemePurchases.Find(obj => 
			{
				return obj.Name == theme.themeName;
			});
			
			if(RenderTheme(theme, themeItem))
			{
				SetDefaultTheme(theme);
			}
			
		}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Draws one tile and returns true only when the user picks this theme as the default. The
	/// action is chosen before drawing. When logged in, an item with Quantity 0 gives DOWNLOAD and
	/// every other case gives OPEN. When logged out, every theme except the default gives LOGIN,
	/// and the default gives OPEN.
	/// </summary>
	private bool RenderTheme(ThemeData theme, PurchaseItemData item)
	{
		
		bool didSelect = false;
		string themeTitle =  theme.themeName;
		string prompt = string.Empty;
		Action action = Action.OPEN;
		
		if(MenuManager.Instance.LoginStatus)
		{
			if(item != null)
			{
				if(item.Quantity == 0)
				{
					action = Action.DOWNLOAD;
					prompt = LocalizationManager.Instance["Dialog.DefaultThemeSelector.Button.Download"];
				}
			}
			
		}		
		else if((System.Object) theme != (System.Object) defaultTheme )
		{
			action = Action.LOGIN;
			prompt = LocalizationManager.Instance["Dialog.DefaultThemeSelector.Button.LogIn"];
		}
		
		
		// The icon is loaded and assigned to themeIconStyle before this tile's boxes are drawn,
		// and the returned asset status also decides what OPEN does below.
		Valtelor.ImageAsset imageAsset = SetThemeTexture(theme);
		
		//title & theme icon
		GUILayout.BeginVertical();
		{
			//title
			GUILayout.Label(themeTitle, themeTitleStyle, GUILayout.ExpandWidth(true));
		
			//the texture that makes up the button
			GUILayout.BeginVertical(string.Empty, themeIconStyle,
									GUILayout.MinWidth(buttonRect.GetRectAR().width),
									GUILayout.MinHeight(buttonRect.GetRectAR().height));
			{
				GUILayout.BeginVertical(string.Empty, imageStyle,
							GUILayout.MinWidth(buttonRect.GetRectAR().width),
							GUILayout.MinHeight(buttonRect.GetRectAR().height));
				{
					GUILayout.FlexibleSpace();
					GUILayout.FlexibleSpace();
					if(!string.IsNullOrEmpty(prompt))
					{
						GUILayout.BeginHorizontal();
						{
							GUILayout.FlexibleSpace();
							GUILayout.FlexibleSpace();
							// The prompt is empty for OPEN, so no label appears. Otherwise the
							// label is at least 75% of buttonRect's width and 15% of its height.
							GUILayout.Label(prompt, completedStyle ,  GUILayout.MinWidth(buttonRect.GetRectAR().width * 0.75f), GUILayout.MinHeight(buttonRect.GetRectAR().height * 0.15f));
							GUILayout.FlexibleSpace();
							GUILayout.FlexibleSpace();
						}
						GUILayout.EndHorizontal();
					}
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndVertical();
		
			//description
			Rect lastRect = GUILayoutUtility.GetLastRect();
			GUILayout.Label(theme.description, themeTitleStyle, GUILayout.ExpandWidth(true));
			
			
			// lastRect is the icon box just closed, captured before the description label, so the
			// invisible button covers only the icon. A click counts only while viewer.selected is
			// true.
			if(GUI.Button(lastRect, string.Empty, scrollViewDividerStyle) && viewer.selected)
			{
			
				switch (action)
				{
				case Action.COMPLETE:
					didSelect = false;
					break;
				case Action.DOWNLOAD:
					// Quantity is checked again at click time before the download is posted.
					if(item != null && item.Quantity == 0)
					{
						DownloadTheme(item);
					}
					break;
				case Action.LOGIN:
					showLogInOrCreatePrompt();
					break;
				case Action.OPEN:
					// A finished icon selects the theme, and an in-progress or failed icon shows
					// an alert. Any other status selects only the default theme, so a non-default
					// theme in that state does nothing.
					if(imageAsset.assetStatus == Valtelor.AssetStatus.COMPLETE)
					{
						didSelect = true;
					}
					else if(imageAsset.assetStatus == Valtelor.AssetStatus.IN_PROGRESS)
					{
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Theme.PleaseWait"]);
					}
					else if(imageAsset.assetStatus == Valtelor.AssetStatus.FAILED)
					{
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Theme.ProblemDownloading"]);
					}
					else if((System.Object) theme == (System.Object) defaultTheme )
					{
						didSelect = true;
					}
					break;
				}
			}
		}
		GUILayout.EndVertical();
		return didSelect;
	}
	
	private Valtelor.ImageAsset SetThemeTexture(ThemeData theme)
	{
		string imageName = theme.GetImage ("icon");
		
		Valtelor.ImageAsset asset = MenuManager.Instance.caches.GetAsset(ThemeManager.Instance.ImageResourceLocation, imageName, true);
		
		themeIconStyle.normal.background = asset.GetImage();
		return asset;
	}

	private void DownloadTheme(PurchaseItemData theme)
	{
		// Login is checked again here, and a logged-out user gets the login prompt instead of a
		// posted message.
		if(!MenuManager.Instance.LoginStatus)
		{
			showLogInOrCreatePrompt();
		}
		else
		{
			MessageParams getItemParams = new MessageParams("GetItem");
			getItemParams["item"] = theme;
			getItemParams["itemType"] = "theme";
			// The callback value is the name of SendTicketRequest below, so the two have to stay
			// in step.
			getItemParams["callback"] = "SendTicketRequest";
			
			MessengerService.Instance.PostMessage(getItemParams, MessageMode.Immediate);
		}
	}
	
	/// <summary>
	/// Redeems one unit of the purchase item as a ticket update. InternalData carries the item so
	/// the handlers can read it back, and the loading dialog is tied to the request's begin and
	/// end.
	/// </summary>
	private void SendTicketRequest(PurchaseItemData theme)
	{
		Valtelor.TicketUpdateRequest request = new Valtelor.TicketUpdateRequest();
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Loading.DownloadingTheme"]);
		request.ActionType = Valtelor.TicketActionType.REDEEMED;
		request.ObjectId = theme.Id;
		request.ObjectType = Valtelor.TicketObjectType.APPLICATION;
		request.Count = 1;
		request.ReturnProfileResponse = true;
		request.PurchaseType = theme.PurchaseType;
		request.InternalData = theme;
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestError += obj =>
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
			
			PurchaseItemData failedTheme = obj.GetInternalData<PurchaseItemData>();			
			Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, failedTheme.Id);
		};
		// ReturnProfileResponse is set to true above, so replies to this request take the profile
		// branch; the AppResponse branch covers requests without it. On either branch a valid
		// response logs success and sets refresh, and an invalid one shows its message when that
		// message is non-empty and logs failure.
		request.OnRequestCompletion += obj =>
		{
			Valtelor.TicketUpdateRequest ticketRequest = obj as Valtelor.TicketUpdateRequest;
			PurchaseItemData requestedTheme = obj.GetInternalData<PurchaseItemData>();
							
			if(ticketRequest.ReturnProfileResponse)
			{
				Valtelor.Services.Responses.Common.ProfileResponse response = obj.GetResponse<Valtelor.Services.Responses.Common.ProfileResponse>();
				if(response != null)
				{
					// Rebuilds the stored profile from the returned profile and app info under the
					// current account id. currentProfile is then read back by the login account
					// id, so the next InitThemes sees the new purchase items.
					Valtelor.UserProfile profile = new Valtelor.UserProfile(
						MenuManager.Instance.profiles.currentProfile.accountId, 
						response.profileInfo, 
						response.appInfo, 
						null);
					
					MenuManager.Instance.profiles.UpdateProfile(profile, true);
					MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());
					
					if(response.valid)
					{					
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Success, requestedTheme.Id);
						refresh = true;
					}
					else
					{
						string message = response.message;
						if(message != null && message.Length > 0)
						{				
							DialogManager.Instance.ShowAlert(message);
						}
						
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, requestedTheme.Id);
					}
				}
				else
				{
					// Without a typed response, the generic response's message is shown, or a
					// generic server error alert when even that is missing; both paths log
					// failure.
					Valtelor.Services.Responses.ValtelorResponse sRes = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
					
					if(sRes != null)
					{
						string message = sRes.message;
						if(message != null && message.Length > 0)
						{				
							DialogManager.Instance.ShowAlert(message);
						}
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, requestedTheme.Id);
					}
					else
					{					
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, requestedTheme.Id);
					}				
				}
			}
			else
			{
				Valtelor.Services.Responses.Games.AppResponse response = obj.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
				if(response != null)
				{
					if(response.valid)
					{
						AppDataHelper helper = new AppDataHelper();
						helper.ParseAppResponse(response, null);
						helper.Clear();
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Success, requestedTheme.Id);
						
						refresh = true;
					}
					else
					{
						string message = response.message;
						if(message != null && message.Length > 0)
						{				
							DialogManager.Instance.ShowAlert(message);
						}
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, requestedTheme.Id);
					}
				}
				else
				{
					Valtelor.Services.Responses.ValtelorResponse sRes = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
					if(sRes != null)
					{
						string message = sRes.message;
						if(message != null && message.Length > 0)
						{				
							DialogManager.Instance.ShowAlert(message);
						}
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, requestedTheme.Id);
					}
					else
					{					
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
						Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item_Failed, requestedTheme.Id);
					}				
				}
			}
		};
		
		Valtelor.ValtelorAPI.UpdateTickets(request);
		
		// The purchase analytic is sent only for items with a non-empty Price, after the request
		// has been handed to UpdateTickets.
		if(!string.IsNullOrEmpty(theme.Price))
		{
			Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Purchase_Item, theme.Id);
		}
	}
	
	private void showLogInOrCreatePrompt()
	{	
		DialogManager.Instance.ShowChoice(
			LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Title"], 
			LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Message"], 
			false,
			true,
			LocalizationManager.Instance["Dialog.Choice.Positive.Login"],
			() =>
			{
				// Both choices clear the back stack before navigating, one to the login menu and
				// the other to the sign-up menu.
				MenuManager.Navigation.ClearBackStack();
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu);
			},
			LocalizationManager.Instance["Dialog.Choice.Negative.Signup"],
			() =>
			{
				MenuManager.Navigation.ClearBackStack();
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu);
			});		
	}
	
	private void SetDefaultTheme(ThemeData theme)
	{
		string themeName = string.Empty;
		// Casting both sides to System.Object forces a reference comparison, which bypasses any ==
		// overload on ThemeData. The default theme therefore keeps string.Empty, and every other
		// theme stores its themeName.
		if((System.Object) theme != (System.Object) defaultTheme )
		{
			themeName = theme.themeName;
		}
		
		ThemeManager.Instance.UserDefaultTheme = themeName;
		// Closing happens in the next Update, not inside this GUI pass.
		themeSelected = true;
	}
}

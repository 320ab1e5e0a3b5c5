/*
 * Shows a Unity IMGUI menu that lists the current profile's game packs as a horizontal row of
 * tiles, split into a standard tab and a themed tab. OnEnable copies the profile's packs into
 * three lists, loads pack textures and sums completed levels. Start hooks DrawPacks into the
 * ScrollViewer, which calls it back from inside ContainerWindow during OnGUI. Each tile decides
 * from login state, pack type, download flag and the completed-level total whether a press opens
 * the pack, prompts a login, redeems it with tickets, or does nothing. A successful redemption
 * marks the pack downloaded and, for themed packs, may start a second redemption for the matching
 * theme item.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using System;
using System.Collections.Generic;

public class DPSelectPackMenu : MonoBehaviour
{
	/// <summary>
	/// What a tile press does, chosen per pack in renderButton: OPEN navigates into the pack, LOGIN
	/// shows the login or sign-up prompt, DOWNLOAD redeems it with tickets, and COMPLETE does
	/// nothing until enough levels are finished.
	/// </summary>
	private enum Action
	{
		OPEN,
		LOGIN,
		COMPLETE,
		DOWNLOAD
	}
	
	public AdCycler adCycler;
	
	
	//ar rects
	public ARRect windowRect, bannerARRect, backButtonARRect, toggleButtonARRect, containerARRect, buttonRect, iconRect, dividerRect;
	/// <summary>
	/// These rects, together with ticketRect on the next line, get buttonRect as parent in
	/// InitRects, so they are placed relative to each pack tile.
	/// </summary>
	public ARRect titleRect, messageRect, descriptionRect, levelsRect, leftArrowRect, rightArrowRect, lockRect;
	/// <summary>
	/// scrollARRect is parented to the viewer's own scroll rect in Start, and its height caps the
	/// row that DrawPacks lays out.
	/// </summary>
	public ARRect ticketRect, TicketAreaRect, TicketRect, TicketCountRect, scrollARRect;
	//vector2
	public Vector2 leftTogglePos, rightTogglePos;
	public Vector2 leftButtonPos, middleButtonPos, rightButtonPos;
	//Textures
	public Texture2D leftArrowTexture, rightArrowTexture;	
	public Texture2D playTexture, dividerTexture, lockTexture;
	public Texture2D TicketImage;
	
	
	//Styles
	private GUIStyle containerWindowStyle, navButtonStyle, leftToggleStyle, rightToggleStyle;
	private GUIStyle bannerWindowStyle, imageStyle, titleStyle, packTitleStyle;
	private GUIStyle packDescriptionStyle, packLevelsStyle, loginStyle, completedStyle, scrollViewDividerStyle;	
	
	public ScrollViewer viewer;
	
	/// <summary>
	/// Filled once in Start from the three button positions, in left, middle, right order.
	/// </summary>
	private Vector2[] positions = new Vector2[3];
	
	/// <summary>
	/// Set by GoThroughMessages and read by the next Update, which reloads packs from the profile
	/// and then clears the flag.
	/// </summary>
	private bool refresh = false;
	
	/// <summary>
	/// Sum of completed levels over all packs, rebuilt on each OnEnable; a THRESHOLD pack unlocks
	/// once this reaches its costToReedeem.
	/// </summary>
	private int completedTotal = 0;
	
	/// <summary>
	/// packs holds every pack of the current profile; the two lists below split it by PackType,
	/// THEME into packsThemed and every other type into packsStandard. All three are refilled on
	/// each OnEnable.
	/// </summary>
	private List<DefaultGamePack> packs = new List<DefaultGamePack>();
	private List<DefaultGamePack> packsStandard = new List<DefaultGamePack>();
	private List<DefaultGamePack> packsThemed = new List<DefaultGamePack>();
	
	/// <summary>
	/// For states 0 and 1 the two flags mirror currentState after ChangeToggleState: state 0 sets
	/// left on and right off, state 1 the reverse.
	/// </summary>
	private bool rightToggleState = false;
	private bool leftToggleState = true;
	private int currentState = 0; //0 = standard; 1 = themed
	
	// Use this for initialization
	void Awake () 
	{
		// Starts disabled; the pack lists, textures and ad cycling are set up in OnEnable whenever
		// other code enables the menu.
		enabled = false;
	}
	
	void Start()
	{
		// Start runs once, so DrawPacks is added to onRenderList only once even though OnEnable
		// runs on every enable.
		positions[0] = leftButtonPos;
		positions[1] = middleButtonPos;
		positions[2] = rightButtonPos;
		
		// Chains the parents container, viewer scroll rect, then scrollARRect, so the row height
		// follows the container window's layout.
		viewer.scrollARRect.parent = containerARRect;
		scrollARRect.parent = viewer.scrollARRect;
		
		viewer.onRenderList += DrawPacks;
	}
	
	//disable or enable menu
	void OnEnable()
	{
		MenuManager.Instance.SetToDefaultMission();
		
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Packs_Viewed);
		
		// Clearing first keeps packs from piling up across repeated enables; with no current
		// profile all three lists stay empty and OnGUI skips the container window.
		packs.Clear();
		packsStandard.Clear();
		packsThemed.Clear();
		if(MenuManager.Instance.profiles.currentProfile != null)
		{
			packs.AddRange(MenuManager.Instance.profiles.currentProfile.packs);
		}
		
		foreach(DefaultGamePack pack in packs)
		{
			if(pack.PackType == PackType.THEME)
				packsThemed.Add(pack);
			else
				packsStandard.Add(pack);
		}
		
		// Loaded here and released in OnDisable, so pack textures are held only while the menu is
		// enabled.
		TextureManager.Instance.LoadPacks();
		
		InitRects();
		InitStyles();
		// Needs packs already filled, since it sums over that list.
		InitLevelCount();
		
		EnableCyclers(true);
	}
	
	void OnDisable()
	{
		// The null check lets the menu be disabled when no TextureManager instance exists,
		// skipping the unload.
		if (TextureManager.Instance != null)
			TextureManager.Instance.UnloadPacks();
		EnableCyclers(false);
	}
	
	private void InitRects()
	{
		titleRect.parent = buttonRect;
		descriptionRect.parent = buttonRect;
		levelsRect.parent = buttonRect;
		lockRect.parent = buttonRect;
		ticketRect.parent = buttonRect;
	}
	
	void InitStyles()
	{
		// The three text styles are copies, so forcing white text leaves the skin's own styles
		// unchanged; the remaining styles are the skin's objects themselves.
		packTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("PrimaryTextMedium"));
		packTitleStyle.normal.textColor = Color.white;
		packDescriptionStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryText2XSmall"));
		packDescriptionStyle.normal.textColor = Color.white;
		packLevelsStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryText2XSmall"));
		packLevelsStyle.normal.textColor = Color.white;
		bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
		containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
		navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		leftToggleStyle = MenuManager.Instance.menuSkin.FindStyle("NavButtonToggled");
		rightToggleStyle = MenuManager.Instance.menuSkin.FindStyle("NavButtonToggled");
		imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		// titleStyle is the skin's own LevelTitle object, so the background SetPackTexture writes
		// into it shows wherever that style is drawn, and each tile sets it right before drawing.
		titleStyle = MenuManager.Instance.menuSkin.FindStyle("LevelTitle");
		scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
		completedStyle = MenuManager.Instance.menuSkin.FindStyle("ColumnButtonToggled");
	}
	
	private void InitLevelCount()
	{
		completedTotal = 0;
		foreach(DefaultGamePack pack in packs)
		{
			completedTotal += pack.getLevelCompletedCount();
		}
	}
	
	public void EnableCyclers(bool enableThem)
	{
		// With no AdCycler assigned, enabling or disabling does nothing.
		if (adCycler != null)
			adCycler.EnableCycling = enableThem;
	}
	
	void Update()
	{
		// Only packs is refilled here; the standard and themed lists that DrawPacks draws keep the
		// entries from the last OnEnable.
		if(refresh)
		{
			packs.Clear();
			if(MenuManager.Instance.profiles.currentProfile != null)
			{
				packs.AddRange(MenuManager.Instance.profiles.currentProfile.packs);
			}
		}
		
		refresh = false;
		// The viewer is updated every frame, whether or not a refresh happened.
		viewer.Update();
	}
	
	void OnGUI ()
	{		
		GUI.skin = MenuManager.Instance.menuSkin;
		GUI.depth = 0;
		// Window ids are 1 banner, 2 pack container, 3 message title and 1000 background; the
		// background is drawn last, but BackgroundWindow pushes it behind the others.
		GUI.Window(1, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.SelectPack.Banner.Title"], bannerWindowStyle);
		
		if (TicketImage != null)
		{
			// Reads the profile without a null check, so this block expects a current profile
			// whenever TicketImage is set. The N0 format groups thousands with no decimals, e.g.
			// 12345 becomes 12,345 under an English culture.
			string text = MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString("N0");
			GUILayout.BeginArea(TicketAreaRect.GetRectAR());
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(TicketImage, imageStyle, GUILayout.Width(TicketRect.GetRectAR().width),GUILayout.Height(TicketRect.GetRectAR().height));
			GUILayout.Label(text, imageStyle);
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		
		// With no packs, the container window, and the ad drawn inside it, is skipped.
		if(packs.Count > 0)
			GUI.Window(2, containerARRect.GetRectAR(), ContainerWindow, string.Empty, containerWindowStyle);
		
		GUI.Window(3, messageRect.GetRectAR(), MessageWindow, LocalizationManager.Instance["Menu.SelectPack.MessageWindow.Title"], packTitleStyle);
		
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	private void MessageWindow(int id)
	{
	}
	
	void BackgroundWindow(int id)
	{
		// Lowers the depth and sends window 1000 to the back, so the full-screen background stays
		// behind the banner and pack windows.
		GUI.depth--;
		GUI.BringWindowToBack(id);		
	}
	
	void BannerWindow(int id)
	{		
		if(GUI.Button(backButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Back"],navButtonStyle))
		{
			ValtelorAPI.SendAnalytic("Select_Pack_Back_Pressed");
			MenuManager.Instance.onBack();
		}
		
		// newState starts at the current state and changes only when a toggle goes from off to on
		// this frame.
		int newState = currentState;
		
		bool newLeft = leftToggleState;
		// Clicking the left toggle while it is on returns false, but only an off-to-on change
		// counts, so the tab cannot be switched off by clicking it again.
		newLeft = GUI.Toggle(toggleButtonARRect.GetRectAR(leftTogglePos), leftToggleState, LocalizationManager.Instance["Menu.SelectPack.Button.Packs"], leftToggleStyle);
		
		if(newLeft && !leftToggleState)
		{
			newState = 0;
		}
		
		bool newRight = rightToggleState;
		// The themes toggle is drawn only when at least one themed pack exists, so with none the
		// player cannot pick state 1 here.
		if(packsThemed.Count > 0)
		{
			// Example: on the standard tab (left true, right false), a click on Themes returns
			// true against a stored false, so newState becomes 1 and ChangeToggleState sets left
			// false and right true.
			newRight = GUI.Toggle(toggleButtonARRect.GetRectAR(rightTogglePos), rightToggleState, LocalizationManager.Instance["Menu.SelectPack.Button.Themes"], rightToggleStyle);
			
			if(newRight && !rightToggleState)
			{
				newState = 1;
			}
		}
		
		ChangeToggleState(newState);
	}
	
	private void ChangeToggleState(int state)
	{
		// Called on every banner pass, so an unchanged state returns here without touching the
		// flags.
		if(currentState == state)
			return;
		
		currentState = state;
		
		switch(state)
		{
			case 0:
				leftToggleState = true;
				rightToggleState = false;
				break;
			case 1:
				leftToggleState = false;
				rightToggleState = true;
				break;
			// For any other value currentState is still stored, but both flags keep their old
			// values and GetPacksByState yields an empty list.
			default:
				
				break;
		}
	}
	
	void ContainerWindow(int id)
	{		
		// viewer.Render calls back into DrawPacks through onRenderList, so the pack tiles are
		// drawn inside this window's GUI context.
		viewer.Render();
		RenderAd();
	}
	
	/// <summary>
	/// Returns the stored list itself, not a copy, for states 0 and 1; any other state gets a new
	/// empty list.
	/// </summary>
	List<DefaultGamePack> GetPacksByState(int state)
	{
		List<DefaultGamePack> currentPacks = null;
		switch(state)
		{
			case 0:
				currentPacks = packsStandard;
				break;
			case 1:
				currentPacks = packsThemed;
				break;
			default:
				currentPacks = new List<DefaultGamePack>();
				break;
		}
		return currentPacks;
	}
	
	private void DrawPacks()
	{
		List<DefaultGamePack> currentPacks = GetPacksByState(currentState);
		
		// All tiles sit in one horizontal layout group capped at the scroll rect's height.
		GUILayout.BeginHorizontal(GUILayout.MaxHeight(scrollARRect.GetRectAR().height));
        for(int i = 0, length = currentPacks.Count;i < length; ++i)
		{			
			DefaultGamePack pack = currentPacks[i];
			if(renderButton(pack))
			{
				// PackId is set before navigating, so MenuManager holds the chosen pack when
				// LevelMenu opens.
				MenuManager.Instance.PackId = pack.packId;
				
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LevelMenu, true);
			}
		}
        GUILayout.EndHorizontal();
	}
	
	private bool renderButton(DefaultGamePack pack)
	{		
		// Only an OPEN press makes this true; the other actions run their side effect here and
		// still return false.
		bool returnValue = false;
		
		string packTile = pack.title;
		string buttonText = LocalizationManager.Instance["Menu.SelectPack.CompletedLevels.Formatted", pack.getLevelCompletedCount(), pack.Levels.Count];
		Action buttonAction = Action.OPEN;
			
		bool showRestore = false;
		
		// A logged-in, non-guest account with a nonzero id can get COMPLETE or DOWNLOAD; otherwise
		// any pack whose type is not NONE becomes LOGIN, and a NONE pack stays OPEN.
		if(MenuManager.Instance.LoginStatus && MenuManager.Instance.profiles.currentProfile.profileInfo.accountType != "GUEST" && MenuManager.Instance.LoginAccountId != 0)
		{
			// Example: with 12 levels completed across all packs and a THRESHOLD cost of 20, the
			// tile is locked with the threshold text; at 20 it falls through to OPEN. The next
			// branch catches only undownloaded packs of types other than BUILTIN, NONE and
			// THRESHOLD; downloaded ones stay OPEN.
			if(pack.PackType == PackType.THRESHOLD && completedTotal < pack.costToReedeem)
			{
				buttonAction = Action.COMPLETE;
				buttonText = LocalizationManager.Instance["Menu.SelectPack.Cost.Threshhold", pack.costToReedeem];
			}
			else if(pack.PackType != PackType.BUILTIN && pack.PackType != PackType.NONE && pack.PackType != PackType.THRESHOLD && !pack.downloaded)
			{
				buttonAction = Action.DOWNLOAD;
				
				// A zero cost shows the plain download text instead of a ticket price.
				if (pack.costToReedeem > 0)
				{			
					buttonText = LocalizationManager.Instance["Menu.SelectPack.Cost.Tickets", pack.costToReedeem, MenuManager.Instance.AppSettings.TicketCurrencyString];
				}
				else
				{
					buttonText = LocalizationManager.Instance["Menu.SelectPack.Cost.Download"];
				}
			}
		}
		else if(pack.PackType != PackType.NONE)
		{
			buttonAction = Action.LOGIN;
			buttonText = LocalizationManager.Instance["Menu.SelectPack.Cost.LogIn"];
		}
		
		
		// Must run before the titleStyle group below, since it swaps that shared style's
		// background to this pack's image.
		SetPackTexture(pack);
		GUILayout.BeginVertical();
		GUILayout.BeginVertical(string.Empty, titleStyle, GUILayout.MinWidth(buttonRect.GetRectAR().width), GUILayout.MinHeight(buttonRect.GetRectAR().height));
		
		// Any action other than OPEN draws the lock texture over the pack image.
		if(buttonAction != Action.OPEN)
		{
			GUILayout.BeginVertical(lockTexture, imageStyle, GUILayout.MinWidth(buttonRect.GetRectAR().width), GUILayout.MinHeight(buttonRect.GetRectAR().height));
		}
		else
		{
			GUILayout.BeginVertical(string.Empty, imageStyle, GUILayout.MinWidth(buttonRect.GetRectAR().width), GUILayout.MinHeight(buttonRect.GetRectAR().height));
		}
		GUILayout.FlexibleSpace();
		GUILayout.Label(packTile, packTitleStyle, GUILayout.ExpandWidth(true));
		GUILayout.FlexibleSpace();
		
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.FlexibleSpace();
		GUILayout.Label(buttonText, completedStyle, GUILayout.MinWidth(buttonRect.GetRectAR().width * 0.75f), GUILayout.MinHeight(buttonRect.GetRectAR().height * 0.15f));
		GUILayout.FlexibleSpace();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		GUILayout.EndVertical();
		// After the EndVertical calls, the last rect is the tile's titleStyle group, so an
		// empty-text button is laid over the whole tile; the press counts only while
		// viewer.selected is true.
		Rect buttonR = GUILayoutUtility.GetLastRect();
		if(GUI.Button(buttonR, string.Empty, scrollViewDividerStyle) && viewer.selected)
		{
			ValtelorAPI.SendAnalytic(string.Format("{0}_Pressed", pack.title));
			// A press on a COMPLETE tile still sends the press analytic but changes nothing.
			switch(buttonAction)
			{
			case Action.COMPLETE:
				returnValue = false;
				break;
			case Action.DOWNLOAD:
				DownloadPack(pack);
				break;
			case Action.LOGIN:
				ShowLogInOrCreatePrompt();
				break;
			case Action.OPEN:
				returnValue = true;
				break;
			}
		}
		
		if(showRestore)
		{	
			GUILayout.Box(string.Empty, GUIStyle.none);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button(LocalizationManager.Instance["Menu.SelectPack.Button.Restore"], completedStyle, GUILayout.MinWidth(buttonRect.GetRectAR().width * 0.75f), GUILayout.MinHeight(buttonRect.GetRectAR().height * 0.15f)) && viewer.selected)
			{			
				if(MenuManager.Instance.LoginStatus)
					performLogOut();
				else {
					MenuManager.Navigation.ClearBackStack();
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu, false);
				}
			}
			GUILayout.FlexibleSpace();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Box(string.Empty, GUIStyle.none);
		}
		// These flexible spaces and EndVertical close the outer vertical group opened before the
		// tile.
		GUILayout.FlexibleSpace();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		return returnValue;
	}
	
	private void SetPackTexture(DefaultGamePack pack)
	{
		// Uses backgroundLocation unless high resolution is on and an icon path is set; e.g. with
		// high resolution on and an empty iconLocation, the background path is still used.
		string imageLocation = pack.backgroundLocation;
		
		if(TextureManager.Instance.UseHighResolution && !string.IsNullOrEmpty(pack.iconLocation))
				imageLocation = pack.iconLocation;
		
		Texture2D texture = null;
		
		// A hit in the preloaded packTextures skips the cache lookups below.
		if(!string.IsNullOrEmpty(imageLocation) && TextureManager.Instance.packTextures.ContainsKey(imageLocation))
			texture = TextureManager.Instance.packTextures[imageLocation];
		
		if(texture == null)
		{
			bool useCache = true;
				// An empty location falls back to the key default and turns caching off for that
				// fetch.
				if(string.IsNullOrEmpty(imageLocation)) {
					imageLocation = "default";
					useCache = false;
				}
				
				var predef = MenuManager.Instance.caches.GetPredefinedAsset("PackImages",pack.title);
				// The fetch by location runs only when no valid predefined asset exists for the
				// pack title; otherwise texture stays null and the default pack texture is applied
				// below.
				if(predef.assetStatus == AssetStatus.INVALID)
				{
					var result = MenuManager.Instance.caches.GetAsset("PackImages", imageLocation, useCache);
					texture = result.GetImage();
				}
		}
		
		if (texture != null)
		{
			titleStyle.normal.background = texture;
		}
		else
		{
			// A pack with no usable image still gets a background, so a tile does not keep the
			// previous pack's image in the shared style.
			titleStyle.normal.background = TextureManager.Instance.defaultPackTexture;
		}
	}
	
	private void ShowLogInOrCreatePrompt()
	{
		// Both choices clear the navigation back stack and then open the login or the sign-up
		// menu, passing false as NavigateTo's second argument.
		DialogManager.Instance.ShowChoice(
			LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Title"], 
			LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Message"], 
			false, true, LocalizationManager.Instance["Dialog.Choice.Positive.Login"], 
			() => {
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu, false);
		},
			LocalizationManager.Instance["Dialog.Choice.Negative.Signup"], 
			() => {
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu, false);
		});
	}
	
	private void DownloadPack(DefaultGamePack pack)
	{
		
		// Repeats the login check made in renderButton and falls back to the same prompt.
		if(!MenuManager.Instance.LoginStatus)
		{
			ShowLogInOrCreatePrompt();
		}
		else
		{			
			// Both calls use Unity's SendMessage on this GameObject's components; with
			// DontRequireReceiver nothing happens, and no error is raised, if no component has the
			// method.
			SendMessage("SetPack", pack, SendMessageOptions.DontRequireReceiver);
			SendMessage("GetPack", "SendTicketRequest", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void RenderAd()
	{
		if (adCycler != null)
			adCycler.Render();
	}
	
	/// <summary>
	/// Redeems a pack with tickets; the pack travels as InternalData, and the completion handler
	/// reads it back through GetInternalData.
	/// </summary>
	void SendTicketRequest(DefaultGamePack pack)
	{		
		TicketUpdateRequest request = new TicketUpdateRequest();
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.DownloadPack"]);
		request.ActionType = TicketActionType.REDEEMED;
		request.ObjectId = pack.packId;
		request.ObjectType = TicketObjectType.PACK;
		request.PurchaseType = PurchaseType.VALTELOR;
		request.InternalData = pack;
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestError += (APIRequest obj) => { 
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Pack_Failed, pack.packId);
		};
		
		// With ReturnProfileResponse the server's profile replaces the stored one; otherwise an
		// AppResponse is parsed. In both, a valid body sets downloaded, so the next renderButton
		// pass shows the pack as OPEN; a missing body falls back to the generic response's
		// message, then to a localized server error.
		request.OnRequestCompletion += (APIRequest obj) => 
		{
			bool packChanged = false;
			TicketUpdateRequest req = obj as TicketUpdateRequest;
			DefaultGamePack pk = obj.GetInternalData<DefaultGamePack>();
			
			if(req.ReturnProfileResponse)
			{				
				Valtelor.Services.Responses.Common.ProfileResponse profileResponse = obj.GetResponse<Valtelor.Services.Responses.Common.ProfileResponse>();
				if(profileResponse != null)
				{
					// currentProfile is looked up again by LoginAccountId after UpdateProfile, so
					// it refers to the stored updated profile rather than the old object.
					MenuManager.Instance.profiles.UpdateProfile(new UserProfile(MenuManager.Instance.profiles.currentProfile.accountId, profileResponse.profileInfo, profileResponse.appInfo, null), true);
					MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());
					
					if(profileResponse.valid)
					{
						pk.downloaded = true;
						packChanged = true;
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Pack_Success, pk.packId);
					}
					else
					{
						string message = profileResponse.message;
						if(message != null && message.Length > 0) {
							DialogManager.Instance.ShowAlert(message);
						}
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, pk.packId);
					}
				} else {
					Valtelor.Services.Responses.ValtelorResponse errorResponse = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
					if(errorResponse != null) {
						string message = errorResponse.message;
						if(message != null && message.Length > 0) {
							DialogManager.Instance.ShowAlert(message);
						}
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, pk.packId);
					} else {
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, pk.packId);
					}
				}				
			}
			else
			{				
				Valtelor.Services.Responses.Games.AppResponse appResponse = obj.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
				if(appResponse != null)
				{
					if(appResponse.valid)
					{
						AppDataHelper helper = new AppDataHelper();
						helper.ParseAppResponse(appResponse, null);
						
						pk.downloaded = true;
						packChanged = true;
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Pack_Success, pk.packId);
					}
					else
					{
						string message = appResponse.message;
						if(message != null && message.Length > 0) {
							DialogManager.Instance.ShowAlert(message);
						}
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, pk.packId);
					}
				} else {
					Valtelor.Services.Responses.ValtelorResponse errorResponse = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
					if(errorResponse != null) {
						string message = errorResponse.message;
						if(message != null && message.Length > 0) {
							DialogManager.Instance.ShowAlert(message);
						}
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, pk.packId);
					} else {
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, pk.packId);
					}
				}				
			}
			
			// Only a newly downloaded themed pack goes on: the theme item is matched by the exact
			// name "Theme - " plus the pack title, and is redeemed only when its quantity is 0.
			if(packChanged && pk.PackType == PackType.THEME)
			{
				List<PurchaseItemData> items = MenuManager.Instance.profiles.currentProfile.appInfo.GetPurchaseItemsByType(PurchaseType.VALTELOR);
				PurchaseItemData theme = items.Find((item) =>
				                                      {
					return item.name ==  string.Format("Theme - {0}", pk.title);
				});
				
				if(theme != null && theme.quantity == 0)
				{
					// Runs as a coroutine, so DownloadTheme builds its request a frame after this
					// handler returns.
					StartCoroutine(DownloadTheme(theme));
				}
			}
		};
		
		
		// Download_Pack is logged as soon as the request is sent, and Purchase_Pack only for packs
		// with a ticket cost.
		ValtelorAPI.UpdateTickets(request);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Download_Pack, pack.packId);
		if (pack.costToReedeem > 0)
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Pack, pack.packId);
	}
	
	/// <summary>
	/// Handles an AppResponse from a pack request: a valid body is parsed with GoThroughMessages as
	/// the message callback, and a failure shows the raw response text under the server-error
	/// title.
	/// </summary>
	void TicketRequestResponse(APIRequest request)
	{	
		Valtelor.Services.Responses.Games.AppResponse response = request.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
		
		if(response != null && response.valid)
		{
			AppDataHelper helper = new AppDataHelper();
			helper.ParseAppResponse(response, GoThroughMessages);
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Download_Pack_Success, request.GetInternalData<DefaultGamePack>().packId);
			if (request.GetInternalData<DefaultGamePack>().costToReedeem > 0)
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Pack_Success, request.GetInternalData<DefaultGamePack>().packId);
		}
		else
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], request.Response);
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Download_Pack_Failed, request.GetInternalData<DefaultGamePack>().packId);
			if (request.GetInternalData<DefaultGamePack>().costToReedeem > 0)
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Pack_Failed, request.GetInternalData<DefaultGamePack>().packId);
		}
	}
	
	public void GoThroughMessages(MessageData message)
	{
		// Only this message code sets refresh; every other message is ignored.
		if(message.code == 2002)
		{
			refresh = true;
		}
	}

	/// <summary>
	/// Completion goes to onLogOutSuccess, which still checks the body; request errors go to
	/// OnLogoutFailed, and both failures show the same alert.
	/// </summary>
	public void performLogOut()
	{
		LogoutRequest request = new LogoutRequest();
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.Logout"]);
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestError += OnLogoutFailed;
		request.OnRequestCompletion += onLogOutSuccess;
		
		APIHandler.Instance.MakeAPIRequest(request);	
	}
	
	public void onLogOutSuccess(APIRequest obj)
	{
		Valtelor.Services.Responses.ValtelorResponse response = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
		if(response != null && response.valid)
		{
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Logged_Out);
			
			// Login state is cleared before a profile is loaded; profiles are tried in order: the
			// saved one for LoginAccountId, now 0, then the guest profile, then a new empty
			// UserProfile.
			MenuManager.Instance.LoginStatus = false;
            MenuManager.Instance.LoginAccountId = 0;
			
			UserProfile profile = null;
			
			if(!MenuManager.Instance.profiles.LoadProfileFromDisk(MenuManager.Instance.LoginAccountId, out profile))
			{
				if(!MenuManager.Instance.profiles.LoadGuestProfile(out profile))
				{
					profile = new UserProfile();
				}
			}
			
			MenuManager.Instance.profiles.currentProfile = profile;
			
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu, false);
		}
		else
		{
			ShowLogoutFailure();
		}
	}
	
	void OnLogoutFailed(APIRequest obj)
	{
		ShowLogoutFailure();
	}
	
	void ShowLogoutFailure()
	{
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LogoutError.Title"], LocalizationManager.Instance["Dialog.Alert.LogoutError.Message"]);
	}
	
	private IEnumerator DownloadTheme(PurchaseItemData product)
	{
		// Waits one frame before building the request.
		yield return null;
		
		TicketUpdateRequest request = new TicketUpdateRequest();
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.DownloadingTheme"]);
		request.ActionType = TicketActionType.REDEEMED;
		// Redeems the theme item as an APPLICATION object using the item's own id and purchase
		// type.
		request.ObjectId = product.Id;
		request.ObjectType = TicketObjectType.APPLICATION;
		request.PurchaseType = product.PurchaseType;
		request.InternalData = product;
		
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestError += (APIRequest obj) => 
		{ 
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item_Failed, obj.GetInternalData<PurchaseItemData>().Id);
		};
		
		request.OnRequestCompletion += (APIRequest obj) => 
		{
			var ticketResponse = obj.GetResponse<Valtelor.Services.Responses.Common.ProfileResponse>();
			// A missing profile body is treated as a failed redemption.
			if(ticketResponse != null && ticketResponse.valid)
			{
				MenuManager.Instance.profiles.UpdateProfile(new UserProfile(MenuManager.Instance.profiles.currentProfile.accountId, ticketResponse.profileInfo, ticketResponse.appInfo, null), true);
				MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item_Success, obj.GetInternalData<PurchaseItemData>().Id);
			}
			else
			{
				// A null body falls back to the localized server-error message, so an alert is
				// still shown.
				string message = ticketResponse != null ? ticketResponse.message : LocalizationManager.Instance["Dialog.Alert.ServerError.Message"];
				if(message != null && message.Length > 0)
				{
					DialogManager.Instance.ShowAlert(message);
				}
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item_Failed, obj.GetInternalData<PurchaseItemData>().Id);
			}
		};
		ValtelorAPI.UpdateTickets(request);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Item, product.Id);
	}
}

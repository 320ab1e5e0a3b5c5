/*
 * Shows one selected photo, video or badge at full size with its caption, using the item type and
 * item that MenuManager holds as variables. OnEnable reads the selection, fills the title, caption
 * and URLs for that type, and shows a loading dialog. Update polls the "Photos" image cache each
 * frame and hides the dialog once the image has completed, failed or been marked invalid. OnGUI
 * draws a banner with a back button, the content area and a background window; for videos, a tap
 * on the content plays the movie URL. A Facebook share method picks a configured link for the
 * current type.
 */
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class ContentPreviewMenu : MonoBehaviour {
    public Vector2 backButtonPosition;
    public Vector2 emailButtonPosition;
    public Vector2 shareButtonPosition;
    public ARRect windowRect;
    public ARRect bannerARRect;
    public ARRect navButtonARRect;
    public ARRect containerARRect;
    public ARRect contentRect;
    public ARRect contentDescriptionRect;
    public ARRect videoPlayButtonRect;
    
    GUIStyle navButtonStyle;
    GUIStyle bannerWindowStyle;
    GUIStyle containerWindowStyle;
    GUIStyle contentStyle;
    GUIStyle contentDescriptionStyle;
    
    public string contentDescriptionStyleName;
    public Color contentDescriptionColor;
    
    string bannerTitle = string.Empty;
    string descriptionText = string.Empty;
    string selectedItemType = string.Empty;
    string textureURL = string.Empty;
    string thumbnailURL = string.Empty;
    public string movieURL = string.Empty;
    
    private Texture2D displayTexture;
    public Texture2D defaultDisplayTexture;
    public Texture2D mediaPlayTexture;
    
    public string linkFBphoto = string.Empty;
    public string linkFBvideo = string.Empty;
    public string linkFBbadge = string.Empty;
    public string emailDownloadURL = string.Empty;
    
     void OnEnable() {
        // Every enable starts from empty fields, so nothing from the previously shown item
        // remains; an unrecognised item type leaves them empty.
        bannerTitle = string.Empty;
        descriptionText = string.Empty;
        selectedItemType = string.Empty;
        textureURL = string.Empty;
        thumbnailURL = string.Empty;
        movieURL = string.Empty;

        if (MenuManager.Instance != null)
        {
            selectedItemType = MenuManager.Instance.GetVariable<string>("SelectedItemType");
        }        
        // Parents the caption rect to the container, so its position is relative to the content
        // window.
        contentDescriptionRect.parent = containerARRect;
     

        switch (selectedItemType) {
            // Images and videos both read an Asset, and videos also take the attached asset URL as
            // the movie to play. Badges read an AchievementProgressResponse and use its title and
            // icon images.
            case "IMAGE":
                Asset imageAsset = MenuManager.Instance.GetVariable<Asset>("SelectedItem");
                bannerTitle = LocalizationManager.Instance["Menu.ContentPreview.Banner.Photo"];
                descriptionText = imageAsset.getCaption();
                textureURL = imageAsset.fullURL;
                thumbnailURL = imageAsset.thumbnailURL;
                ValtelorAPI.SendAnalytic("Content_Preview_Menu_Photo_Item_Viewed", imageAsset.assetId);
                        
                break;
            case "VIDEO":
                Asset videoAsset = MenuManager.Instance.GetVariable<Asset>("SelectedItem");
                bannerTitle = LocalizationManager.Instance["Menu.ContentPreview.Banner.Video"];
                descriptionText = videoAsset.getCaption();
                textureURL = videoAsset.fullURL;
                thumbnailURL = videoAsset.thumbnailURL;
                movieURL = videoAsset.getAttachedAssetURL();
                ValtelorAPI.SendAnalytic("Content_Preview_Menu_Video_Item_Viewed", 
                    videoAsset.assetId);
                    
                break;
            case "BADGE":
                AchievementProgressResponse badgeAchievementResponse = MenuManager.Instance.GetVariable<AchievementProgressResponse>("SelectedItem");
                bannerTitle = LocalizationManager.Instance["Menu.ContentPreview.Banner.Badge"];
                descriptionText = badgeAchievementResponse.title;
                textureURL = badgeAchievementResponse.icon.fullURL;
                thumbnailURL = badgeAchievementResponse.icon.thumbnailURL;
                ValtelorAPI.SendAnalytic("Content_Preview_Menu_Badge_Item_Viewed", 
                    badgeAchievementResponse.achievementTierId);
                    
                break;
                
        }
        
        // Stays visible until Update sees the image reach a final status, or until the menu is
        // disabled.
        DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.LoadingContent"]);
        
    }
    
    void Awake() {
    }
    
    void Start () {
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
        containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
        contentStyle = MenuManager.Instance.menuSkin.FindStyle("DigitalContent");
        // A new GUIStyle copied from the named skin style, so setting its text colour does not
        // change the style shared through the skin.
        contentDescriptionStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle(contentDescriptionStyleName));
        contentDescriptionStyle.normal.textColor = contentDescriptionColor;
    }
    
    void OnDisable(){
        // Keeps the loading dialog from outliving the menu if the image never finishes.
        DialogManager.Instance.HideDialog<LoadingDialog>();
    }

    void Update () {		
        if (textureURL != null)
        {
            // Queried every frame, and GetImage is read each time, so the texture shown follows
            // the cache entry's current image.
            ImageAsset content = MenuManager.Instance.caches.GetAsset("Photos", textureURL);
            displayTexture = content.GetImage();
            // Any of these three statuses ends the wait. The loading dialog is hidden, but polling
            // continues.
            if (content.assetStatus == AssetStatus.COMPLETE ||
                content.assetStatus == AssetStatus.FAILED ||
                content.assetStatus == AssetStatus.INVALID)
            {
                DialogManager.Instance.HideDialog<LoadingDialog>();
            }
        }else{
            displayTexture = defaultDisplayTexture;
        }
	}
    
    void OnGUI() {
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.depth = 0;
        GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow, bannerTitle, bannerWindowStyle);
        GUI.Window(1, containerARRect.GetRectAR(), ContainerWindow, string.Empty, containerWindowStyle);
        // Background window, which BackgroundWindow sends behind the others.
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }
    
    void BannerWindow(int id) {
        GUI.depth--;
        if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
            GoBack();
        }
    }
    
     void BackgroundWindow(int id) {
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }
    
    void ContainerWindow(int id) {
        GUI.depth--;
        GUI.Label(contentDescriptionRect.GetRectAR(), descriptionText, contentDescriptionStyle);
        
        
        // The content is drawn as a button so it can be tapped; the click only has an effect for
        // videos.
        bool retVal = GUI.Button(contentRect.GetRectAR(), displayTexture, contentStyle);
        
        if( selectedItemType == "VIDEO" ) {
            // Play icon laid over video content, using the same style as the content.
            GUI.Label(videoPlayButtonRect.GetRectAR(),mediaPlayTexture,contentStyle);
        }
        
        if(retVal && selectedItemType == "VIDEO" ) {
            ValtelorAPI.SendAnalytic("Content_Menu_Video_Played");
            // Plays movieURL through EtceteraContainer, passing fixed values for the remaining
            // options.
            EtceteraContainer.Instance.PlayMovie(movieURL, true, true, false, EtceteraAndroid.ScalingMode.aspectFit, true);
        }
    }
    
    void GoBack() {
        ValtelorAPI.SendAnalytic("Content_Preview_Menu_Back_Pressed");
        // Hides a loading dialog that may still be open before returning to the previous menu.
        DialogManager.Instance.HideDialog("LoadingDialog");
        MenuManager.Instance.onBack();
    }
    
    void showOfflineAlert() {
    	DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Sorry.Title"], 
    		LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
    }
    
    //shares the asset to the FB wall
    public void onFacebookShare() {
        // Each item type shares its own configured link; any other type shares an empty link.
        string downloadURL = string.Empty;
        switch (selectedItemType) {
            case "IMAGE":
                downloadURL = this.linkFBphoto;break;
            case "VIDEO":
                downloadURL = this.linkFBvideo;break;
            case "BADGE":
                downloadURL = this.linkFBbadge;break;
        }
        
        // The full-size image URL is shared as the picture, together with the localized name,
        // caption and description.
        FacebookContainer.Instance.performShareToWall(downloadURL, 
        	this.textureURL,
        	LocalizationManager.Instance["Menu.Content.FBShare.Name"],
        	LocalizationManager.Instance["Menu.Content.FBShare.Caption"], 
			LocalizationManager.Instance["Menu.Content.FBShare.Description"]);
		ValtelorAPI.SendAnalytic("Content_Shared_FB");
    }
    
    private void onEmailShare() {
        string to = string.Empty;
        string subject = LocalizationManager.Instance["Menu.ContentPreview.Email.Subject.Formatted", MenuManager.Instance.AppSettings.AppName];
        string body = LocalizationManager.Instance["Menu.ContentPreview.Email.BodyFormat"];
        string repl = this.thumbnailURL;
        string repl2 = this.thumbnailURL;
        string repl3 = this.emailDownloadURL;
        string textBody = string.Format(body, repl, repl2, repl3, MenuManager.Instance.AppSettings.AppName);
        ValtelorAPI.SendAnalytic("Content_Shared_Email");
        EtceteraContainer.Instance.SendEmail(to, subject, textBody, true);
    }
}

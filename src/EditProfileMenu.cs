/*
 * Runs an immediate-mode GUI screen where the signed-in player edits their display name and
 * profile picture, then sends the change to the backend API. OnEnable takes a snapshot of the
 * current profile and clears pending edits. OnGUI draws a banner with Back and Save buttons, a
 * container holding the name field, and a background window. Save calls performEditProfile, which
 * first uploads a pending picture through PublishVisualAsset and runs again when that request
 * ends, sending the edit with the new asset id. The image-loading coroutines fill
 * profilePictureToUpload and assetToUpload for the next Save, and newName, assetId and
 * assetToUpload are reset when the edit request ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class EditProfileMenu : MonoBehaviour
{
    #region Private Fields
    /// <summary>
    /// Style for the Back and Save buttons, looked up from the menu skin each time the component is
    /// enabled.
    /// </summary>
    private GUIStyle navButtonStyle;
    private GUIStyle middleCenterTextStyle;
    private GUIStyle middleLeftTextStyle;
    #endregion Private Fields
    #region Public Fields
    /// <summary>
    /// Layout values set in the inspector; each ARRect becomes the Rect passed to GUI calls through
    /// GetRectAR, sometimes with one of the Vector2 positions.
    /// </summary>
    public ARRect windowRect;
    public ARRect bannerRect;
    public Vector2 backButtonPosition = new Vector2();
    public Vector2 settingsButtonPosition = new Vector2();
    /// <summary>
    /// One button rect shared by Back and Save, placed by backButtonPosition and
    /// settingsButtonPosition.
    /// </summary>
    public ARRect navButtonARRect;
    public ARRect containerRect;
    public ARRect nameEditTextRect;
    public Vector2 nameEditTextPosition = new Vector2();
    public ARRect nameTextRect;
    public Vector2 nameTextPosition = new Vector2();
    public ARRect submitRect;
    public ARRect doodleBorderARRect;
    public Vector2 changePictureBorderPosition = new Vector2();
    public Vector2 changeNameBorderPosition = new Vector2();
    /// <summary>
    /// Also sets the starting size of textures created by the image-loading coroutines.
    /// </summary>
    public ARRect profilePictureARRect;
    public Vector2 profilePicturePosition = new Vector2();
    public ARRect pictureTextARRect;
    public Vector2 pictureTextPosition = new Vector2();
    public ARRect arrowARRect;
    public Vector2 arrowFriendsPosition = new Vector2();
    public Texture2D profilePicture;
    /// <summary>
    /// Preview of a picture chosen for upload; while set, drawProfileImage shows it instead of the
    /// cached profile image.
    /// </summary>
    public Texture2D profilePictureToUpload;
    public Texture2D placeholderProfilePicture;
    public Texture2D doodleBorder;
    public Texture2D arrow;
    #endregion Public Fields
    #region Private Fields
    /// <summary>
    /// Name typed by the user; empty means no name is sent.
    /// </summary>
    private String newName = string.Empty;
    #endregion Private Fields
    #region Private Fields
    ProfileInfoData profileInfo;

    /// <summary>
    /// Upload state: 0 means nothing uploaded yet, a positive value is the id from a successful
    /// upload, and -1 marks a failed upload.
    /// </summary>
    private Int64 assetId;
    /// <summary>
    /// PNG bytes waiting to be uploaded on the next Save.
    /// </summary>
    private byte[] assetToUpload;
    #endregion Private Fields

    public bool allowImageUpload = true;

    #region Unity Methods
    private void Awake()
    {
        // Starts disabled so OnGUI draws nothing until this menu is enabled, which runs OnEnable.
        this.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        // Snapshot of the current profile, used for its image key when no new picture is pending.
        this.profileInfo = MenuManager.Instance.profiles.currentProfile.profileInfo;
        // Clears any edit left from an earlier visit so a reopened screen starts with no pending
        // name or picture.
        this.newName = string.Empty;
        this.assetId = 0;
        this.profilePictureToUpload = null;
        this.assetToUpload = null;

        this.navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        this.middleCenterTextStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
        // Copied rather than shared so changing the alignment leaves the skin's style untouched;
        // middleCenterTextStyle still uses that style centered.
        this.middleLeftTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
        this.middleLeftTextStyle.alignment = TextAnchor.MiddleLeft;
    }

    void OnGUI()
    {
        GUI.skin = MenuManager.Instance.menuSkin;
        // All three windows are redrawn every GUI pass; ids 1, 2 and 1000 must stay distinct so
        // each window is tracked separately.
        GUI.Window(1, bannerRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.EditProfile.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
        GUI.Window(2, containerRect.GetRectAR(), ContainerWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
        GUI.Window(1000, this.windowRect.GetRectAR(), this.BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }
    #endregion Unity Methods
    #region Private Methods
    private void BackgroundWindow(int id)
    {
        GUI.depth--;
        // Keeps this window behind the banner and container even though it is declared last.
        GUI.BringWindowToBack(id);
    }

    void BannerWindow(int id)
    {
        GUI.depth--;

        if (GUI.Button(this.navButtonARRect.GetRectAR(this.backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], this.navButtonStyle))
        {
            // Hides any loading dialog left open before leaving the screen.
            DialogManager.Instance.HideDialog("LoadingDialog");
            ValtelorAPI.SendAnalytic("My_Profile_Edit_Back_Pressed");

            MenuManager.Instance.onBack();
        }

        // The pending name and picture stay in their fields until the edit request ends.
        if (GUI.Button(this.navButtonARRect.GetRectAR(this.settingsButtonPosition), LocalizationManager.Instance["Menu.EditProfile.Button.Save"], this.navButtonStyle))
        {
            DialogManager.Instance.HideDialog("LoadingDialog");
            ValtelorAPI.SendAnalytic("My_Profile_Edit_Save_Pressed");

            this.performEditProfile();
        }
    }

    void ContainerWindow(int id)
    {
        GUI.depth--;

        // Drawn before the field so the field sits on top of the border.
        GUI.DrawTexture(this.doodleBorderARRect.GetRectAR(this.changeNameBorderPosition), this.doodleBorder);


        // The hint label is drawn first and the text field over it, so the hint shows only while
        // the field is empty and disappears with the first typed character.
        if (this.newName.Equals(string.Empty))
        {
            GUI.Label(this.nameTextRect.GetRectAR(this.nameTextPosition), LocalizationManager.Instance["Menu.EditProfile.SubmitName"], this.middleCenterTextStyle);
        }
        
        // TextField returns the edited string each pass; assigning it back is what keeps the typed
        // text.
        this.newName = GUI.TextField(this.nameEditTextRect.GetRectAR(this.nameEditTextPosition), this.newName, this.middleLeftTextStyle);
    }
    #endregion Private Methods
    #region Public Methods
    public void drawProfileImage()
    {
        // A pending upload wins over the stored picture, so the user sees their choice before
        // saving.
        if (this.profilePictureToUpload != null)
        {
            GUI.DrawTexture(this.profilePictureARRect.GetRectAR(this.profilePicturePosition), this.profilePictureToUpload, ScaleMode.StretchToFill);
        }
        else
        {

            // The image comes from the "ProfileImages" cache, keyed by the profile's image value;
            // profileInfo is refreshed after a successful edit, so this follows the new picture.
            ImageAsset pimg = MenuManager.Instance.caches.GetAsset("ProfileImages", this.profileInfo.getProfileImage());
            GUI.DrawTexture(this.profilePictureARRect.GetRectAR(this.profilePicturePosition), pimg.GetImage(), ScaleMode.StretchToFill);
        }

    }

    public void performEditProfile()
    {
        // A picture is waiting and has not been uploaded, so upload first; PublishVisualAsset's
        // end handler calls this method again. For example, once the upload returns id 42, the
        // second call skips both guards and sends the typed name, if any, with AssetId 42.
        if (this.assetId == 0 && this.assetToUpload != null)
        {
            //upload the image and then do the edit for us
            PublishVisualAsset(assetToUpload);
            return;
        }
        else if (assetId == 0 && string.IsNullOrEmpty(this.newName))
        {
            //do nothing, we don't have anything to update. completely bad case here.
            return;
        }// end else if... bad case

        // Also reached with assetId -1 after a failed upload, because -1 is nonzero; the request
        // then carries only the name, if any.
        ProfileEditRequest request = new ProfileEditRequest();
        if (!string.IsNullOrEmpty(this.newName))
        {
            request.Name = this.newName;
        }
        // Only positive ids are sent, so the -1 failure marker never goes out as an asset.
        if (this.assetId > 0)
        {
            request.AssetId = this.assetId;
        }
        // set up the request info
        request.OnRequestCompletion += onEditProfileSuccess;
        request.OnRequestError += ServerDown;
        request.OnRequestBegin += (obj) =>
        {
            DialogManager.Instance.ShowLoading(obj);
        };

        // Resets the pending name, asset id and bytes so the next Save starts fresh;
        // profilePictureToUpload is not reset here, so the preview stays.
        request.OnRequestEnd += (obj) =>
        {
            // clear the data
            this.newName = String.Empty;
            this.assetId = 0;
            this.assetToUpload = null;

            DialogManager.Instance.HideLoading(obj);
        };

        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.EditProfile"]);

        ValtelorAPI.ProfileEdit(request);
    }

    /// <summary>
    /// Handles the edit response: a null response is ignored, a valid one updates the stored
    /// profile, and an invalid one shows a timed notice.
    /// </summary>
    private void onEditProfileSuccess(APIRequest request)
    {
        ProfileInfoResponse response = request.GetResponse<ProfileInfoResponse>();
        if (response != null)
        {
            if (response.valid == true)
            {
                // Compared before UpdateProfile replaces the current profile; afterwards both
                // sides would hold the new name.
                if (!MenuManager.Instance.profiles.currentProfile.profileInfo.display.Equals(response.display))
                {
                    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Profile_Changed_Name);
                }

                // Reads the id set by the upload; the edit request's end handler resets it to 0,
                // so this counts only when completion runs before end.
                if (this.assetId > 0)
                {
                    ValtelorAPI.SendAnalytic("My_Profile_Edit_Change_Profile_Picture_Success");
                }

                // update the profiles
                MenuManager.Instance.profiles.UpdateProfile(new UserProfile(PlayerPrefs.GetInt("LoggedInAccountId", 0), response, null, null), true);
                // repull the profile we're using from the manager
                MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());
                // Refreshes the local snapshot so drawProfileImage uses the new image key; the
                // profile is stored under the PlayerPrefs account id (default 0) and fetched back
                // by LoginAccountId, so those ids must agree.
                this.profileInfo = MenuManager.Instance.profiles.currentProfile.profileInfo;

                // alert the user
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Success.Title"], LocalizationManager.Instance["Dialog.Alert.Success.Message"]);
            }
            else
            {
                // Invalid response: reported with the profile-fetch failure tag, a two-second
                // notice with an empty callback, and the server message logged when non-empty.
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Profile_Get_Failed);
                DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.EditProfile"], () => { });

                if (response.message.Length > 0)
                {
                    Debug.Log(response.message.ToString());
                }
                return;
            }
        }
    }

    /// <summary>
    /// Error handler for the edit request: logs the raw response and tells the user the server is
    /// unavailable.
    /// </summary>
    private void ServerDown(APIRequest request)
    {
        Debug.Log(request.Response);
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }

    /// <summary>
    /// Polls once per frame until the download finishes or reports an error, then loads the result
    /// into a new texture; the starting size comes from the picture rect, but LoadImageIntoTexture
    /// gives the texture the image's own size.
    /// </summary>
    IEnumerator PerformLoadImage(WWW www)
    {
        Debug.Log("LOAD IMAGE: " + www.url.ToString());
        while (!www.isDone && www.error == null)
        {
            yield return null;
        }
        this.profilePicture = new Texture2D((int)this.profilePictureARRect.GetRectAR(this.profilePicturePosition).width, (int)this.profilePictureARRect.GetRectAR(this.profilePicturePosition).height, TextureFormat.ARGB32, false);
        www.LoadImageIntoTexture(this.profilePicture);
    }

    /// <summary>
    /// Waits for the download through yield return www; on success the image becomes the preview
    /// and its PNG encoding becomes assetToUpload, leaving assetId at 0 so the next Save uploads it
    /// first.
    /// </summary>
    IEnumerator PerformLoadImageFromDisk(WWW www)
    {
        Debug.Log("LOAD IMAGE: " + www.url.ToString());
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            this.profilePictureToUpload = new Texture2D((int)this.profilePictureARRect.GetRectAR(this.profilePicturePosition).width, (int)this.profilePictureARRect.GetRectAR(this.profilePicturePosition).height, TextureFormat.ARGB32, false);
            www.LoadImageIntoTexture(this.profilePictureToUpload);
            this.assetToUpload = this.profilePictureToUpload.EncodeToPNG();
            Debug.Log("IMAGE BYTES: " + this.assetToUpload.ToString());
        }
        else
        {
            // Clearing the preview makes drawProfileImage fall back to the cached picture.
            Debug.Log("Image Error: " + www.error);
            this.profilePictureToUpload = null;
            ValtelorAPI.SendAnalytic("My_Profile_Edit_Change_Profile_Picture_Failed");
        }
    }

    /// <summary>
    /// LoadImage decodes the PNG and gives the new texture the source's dimensions, which is what
    /// lets SetPixels accept the source's pixel array; the source must be readable for GetPixels
    /// and EncodeToPNG.
    /// </summary>
    IEnumerator PerformLoadImageFromDisk(Texture2D texture)
    {
        // Waits one frame before copying and another before encoding.
        yield return null;

        this.profilePictureToUpload = new Texture2D((int)this.profilePictureARRect.GetRectAR(this.profilePicturePosition).width, (int)this.profilePictureARRect.GetRectAR(this.profilePicturePosition).height, TextureFormat.ARGB32, false);

        profilePictureToUpload.LoadImage(texture.EncodeToPNG());
        profilePictureToUpload.SetPixels(texture.GetPixels());
        yield return null;

        // Encoded from the copy, so assetToUpload matches the preview; assetId stays 0, so Save
        // uploads it.
        this.assetToUpload = this.profilePictureToUpload.EncodeToPNG();
        Debug.Log("IMAGE BYTES: " + this.assetToUpload.ToString());
    }

    /// <summary>
    /// The end handler re-enters performEditProfile, which moves on to the edit only if an outcome
    /// handler has already moved assetId off 0; assetToUpload is still set, so a 0 there would
    /// start another upload.
    /// </summary>
    public void PublishVisualAsset(byte[] imageData)
    {
        var request = new PublishMediaImageRequest();
        request.Image = imageData;

        // ShowLoading receives the request itself, as the lambda in performEditProfile passes it.
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestCompletion += PublishVisualAssetResponse;
        request.OnRequestError += (obj) =>
        {
            assetId = -1;
            Debug.Log("Image Upload failed: " + obj.Response);
        };

        request.OnRequestEnd += (obj) => {
            performEditProfile();
        };
        // The failed and invalid handlers mark the upload failed and alert the user; the error
        // handler only logs.
        request.OnRequestFailed += (obj) =>
        {
            assetId = -1;
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
        };
        request.OnRequestInvalid += (obj) =>
        {
            assetId = -1;
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ImageUploadError.Title"], LocalizationManager.Instance["Dialog.Alert.ImageUploadError.Message"]);
        };

        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.UploadImage"]);

        ValtelorAPI.PublishMediaImage(request);
    }

    /// <summary>
    /// Completion handler for the upload: a valid response stores the new asset id, while an
    /// invalid or null response hides the loading dialog, logs, reports the failure, sets -1 and
    /// alerts.
    /// </summary>
    private void PublishVisualAssetResponse(APIRequest request)
    {
        Debug.Log("Image publish completed!");
        AssetResponse response = request.GetResponse<AssetResponse>();

        if (response != null)
        {
            if (response.valid)
            {
                // A positive id here makes the re-entered performEditProfile send it as AssetId.
                assetId = response.assetId;
                Debug.Log("Asset ID: " + assetId);
                ValtelorAPI.SendAnalytic("My_Profile_Edit_Change_Profile_Picture_Uploaded");
            }
            else
            {
                Debug.Log("Media Response was invalid: " + request.Response);

                // Log failed upload
                ValtelorAPI.SendAnalytic("My_Profile_Edit_Change_Profile_Picture_Upload_Failed");

                DialogManager.Instance.HideLoading(request);

                assetId = -1;
                // Shows the server's own message rather than a localized text.
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ImageUploadError.Title"], response.message.ToString());
            }
        }
        else
        {
            Debug.Log("Media Response was null or couldn't be converted to AssetResponse!");
            
            // Log failed upload
            ValtelorAPI.SendAnalytic("My_Profile_Edit_Change_Profile_Picture_Upload_Failed");
            
            DialogManager.Instance.HideLoading(request);

            assetId = -1;
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
        }
    }
    #endregion Public Methods
}

/*
 * Renders a full-screen dialog where the player names, describes and publishes the active level,
 * then sends it to the server with read permissions built from the audience in selectedMap.
 * setActive(true) runs Init, which counts the selected connections into an audience label, a
 * congratulation message and the assignMission flag, and loads the level's name and description.
 * Each frame, Draw opens a window whose callback, DrawWindow, edits local copies and writes them
 * back to MenuManager.Instance.ActiveLevel. Pressing Publish validates the text, optionally
 * uploads the level's screenshot first, then PublishLevel posts the level. PublishLevelResponse
 * attaches the new level to its local pack and offers a Facebook wall share.
 */
using System;
using System.Collections.Generic;
using Valtelor;
using UnityEngine;

public class PublishDialog : MonoBehaviour, IDialogRenderer
{
    /// <summary>
    /// Both buttons come from the single buttonRect, placed once at okPos and once at cancelPos
    /// through GetRectAR(Vector2).
    /// </summary>
    public Vector2 okPos = new Vector2(0.5f, 0.5f);
    public Vector2 cancelPos = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// These rects only resolve correctly after Init has parented them: dialogRect under
    /// overlayRect, and every other rect under dialogRect.
    /// </summary>
    public ARRect overlayRect;
    public ARRect dialogRect;
    public ARRect titleRect;
    public ARRect nameLabelRect;
    public ARRect nameFieldRect;
    public ARRect descriptionLabelRect;
    public ARRect descriptionAreaRect;
    public ARRect audienceLabelRect;
    public ARRect audienceFieldRect;
    public ARRect wordOrderLabelRect;
    public ARRect fixedToggleRect;
    public ARRect fixedLabelRect;
    public ARRect randomizeToggleRect;
    public ARRect randomizeLabelRect;
    public ARRect buttonRect;
    /// <summary>
    /// Passed as the maxLength of the name TextField, so typing stops at this many characters.
    /// </summary>
    public int levelNameMaxLength = 24;
    public Texture2D toggleSelected;
    public Texture2D toggleUnselected;
    private GUIStyle titleStyle;
    private GUIStyle overlayStyle;
    private GUIStyle dialogStyle;
    private GUIStyle imageStyle;
    private string audience = string.Empty;
    /// <summary>
    /// Static and shared by all instances, and this class only reads it. Init reads its values to
    /// count the audience. PublishLevel reads both its keys (such as the EVERYONE and ALL_FRIENDS
    /// entries) and its values to build permissions.
    /// </summary>
    public static Dictionary<string, ConnectionEntity> selectedMap;
    public string defaultAudienceResponse = string.Empty;
    /// <summary>
    /// Entries are localization keys indexed by the 3-bit mask from SetDisplayString, so up to
    /// eight entries (indexes 0 to 7) can be used.
    /// </summary>
    public List<string> audienceResponses = new List<string>();
    /// <summary>
    /// Congratulation text chosen in Init and shown only after a valid publish response.
    /// </summary>
    private string display = string.Empty;
    /// <summary>
    /// Set in Init when any friend or group was selected. PublishLevel copies it onto the level
    /// only while the save payload is built.
    /// </summary>
    private bool assignMission = false;
    private string levelName = string.Empty;
    private string levelDescription = string.Empty;
    private bool dialogActive;
    private int depth;

    public int getDialogId()
    {
        return 206;
    }

    public bool isActive()
    {
        return dialogActive;
    }

    /// <summary>
    /// Opening rebuilds all derived state through Init. Closing, whether by Cancel or after
    /// Publish, resets the PublishLevel player preference to 0.
    /// </summary>
    public void setActive(bool active)
    {
        dialogActive = active;
        if (active)
        {
            Init();
        }
        else
        {
            PlayerPrefs.SetInt("PublishLevel", 0);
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

    /// <summary>
    /// Must run before the first Draw, because it parents the rects and fetches the GUIStyles that
    /// DrawWindow uses.
    /// </summary>
    private void Init()
    {
        assignMission = false;

        dialogRect.parent = overlayRect;
        titleRect.parent = dialogRect;
        nameLabelRect.parent = dialogRect;
        nameFieldRect.parent = dialogRect;
        descriptionAreaRect.parent = dialogRect;
        descriptionLabelRect.parent = dialogRect;
        audienceLabelRect.parent = dialogRect;
        audienceFieldRect.parent = dialogRect;
        wordOrderLabelRect.parent = dialogRect;
        fixedLabelRect.parent = dialogRect;
        fixedToggleRect.parent = dialogRect;
        randomizeLabelRect.parent = dialogRect;
        randomizeToggleRect.parent = dialogRect;
        buttonRect.parent = dialogRect;

        overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
        titleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
        dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
        imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");

        // Only EVERYONE, FRIEND and GROUP entries are counted. Null entries and other types, such
        // as ALL_FRIENDS or ALL_GROUPS, are skipped, so they add nothing to these counts.
        int everyone = 0, friends = 0, groups = 0;
        audience = string.Empty;

        List<ConnectionEntity> connections = new List<ConnectionEntity>();
        if (selectedMap != null)
        {
            connections = new List<ConnectionEntity>(selectedMap.Values);
        }
        foreach (ConnectionEntity c in connections)
        {
            if (c == null)
                continue;
            if (c.type == ConnectionType.EVERYONE)
            {
                everyone++;
            }
            else if (c.type == ConnectionType.FRIEND)
            {
                friends++;
            }
            else if (c.type == ConnectionType.GROUP)
            {
                groups++;
            }
        }

        Debug.Log(string.Format("everyone: {0} friends: {1} groups: {2}", everyone, friends, groups));
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // EVERYONE overrides the rest, and friends and groups are joined by ", ". For example,
        // friends = 2 and groups = 1 gives the formatted friends text, then ", ", then the
        // formatted groups text. All zeros gives the private label.
        if (everyone == 0 && friends == 0 && groups == 0)
        {
            sb.Append(LocalizationManager.Instance["Dialog.Publish.Audience.Private"]);
        }
        else if (everyone > 0)
        {
            sb.Append(LocalizationManager.Instance["Dialog.Publish.Audience.Everyone"]);
        }
        else
        {
            if (friends > 0)
            {
                sb.Append(LocalizationManager.Instance["Dialog.Publish.Audience.Friends.Formatted", friends]);
            }
            if (friends > 0 && groups > 0)
            {
                sb.Append(", ");
            }
            if (groups > 0)
            {
                sb.Append(LocalizationManager.Instance["Dialog.Publish.Audience.Groups.Formatted", groups]);
            }
        }

        audience = sb.ToString();
        display = SetDisplayString(everyone, friends, groups);

        // Selecting EVERYONE alone does not set the flag; at least one friend or group must be
        // counted.
        if (friends > 0 || groups > 0)
        {
            assignMission = true;
        }

        // With no active level, the name falls back to a localized default and the description is
        // empty. DrawWindow then never writes them back.
        if (MenuManager.Instance.ActiveLevel != null)
        {
            levelName = MenuManager.Instance.ActiveLevel.LevelName;
            levelDescription = MenuManager.Instance.ActiveLevel.LevelDescription;
        }
        else
        {
            levelName = LocalizationManager.Instance["Core.Level.DefaultName"];
            levelDescription = string.Empty;
        }
    }

    /// <summary>
    /// The window spans the whole screen with the overlay style, so it covers everything beneath
    /// it. Its id, 206, comes from getDialogId.
    /// </summary>
    public void Draw()
    {
        GUI.skin = DialogManager.Instance.dialogSkin;
        GUI.depth = getDepth();
        Rect r = new Rect(0, 0, Screen.width, Screen.height);
        GUI.Window(getDialogId(), r, DrawWindow, string.Empty, overlayStyle);
    }

    /// <summary>
    /// Reads the level size and randomize flag from the active level every frame. The edits made in
    /// this frame are written back only at the end.
    /// </summary>
    private void DrawWindow(int id)
    {
        int levelSize = 0;
        bool randomize = false;
        if (MenuManager.Instance.ActiveLevel != null)
        {
            levelSize = MenuManager.Instance.ActiveLevel.GameObjects.Count;
            randomize = MenuManager.Instance.ActiveLevel.randomize;
        }

        Rect r = dialogRect.GetRectAR();
        GUI.BeginGroup(r, string.Empty, dialogStyle);

        r = titleRect.GetRectAR();
        GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.Title"], titleStyle);
        r = nameLabelRect.GetRectAR();
        GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.Name"]);
        r = nameFieldRect.GetRectAR();
        levelName = GUI.TextField(r, levelName, levelNameMaxLength);
        r = descriptionLabelRect.GetRectAR();
        GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.Description"]);
        r = descriptionAreaRect.GetRectAR();
        // The description is capped at 200 characters.
        levelDescription = GUI.TextField(r, levelDescription, 200);
        r = audienceLabelRect.GetRectAR();
        GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.Audience"]);
        r = audienceFieldRect.GetRectAR();
        GUI.Label(r, audience);

        // The word-ordering choice is drawn only when the active level has at least one
        // GameObject; a null level counts as size 0.
        if (levelSize > 0)
        {
            r = wordOrderLabelRect.GetRectAR();
            GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.Ordering"]);

            // The two image buttons act as a radio pair: the selected texture marks the current
            // mode, and clicking either one sets the local randomize flag, which is saved at the
            // end of this method.
            if (randomize)
            {
                r = fixedToggleRect.GetRectAR();
                if (GUI.Button(r, toggleUnselected, imageStyle))
                {
                    randomize = false;
                }
                r = randomizeToggleRect.GetRectAR();
                if (GUI.Button(r, toggleSelected, imageStyle))
                {
                    randomize = true;
                }
            }
            else
            {
                r = fixedToggleRect.GetRectAR();
                if (GUI.Button(r, toggleSelected, imageStyle))
                {
                    randomize = false;
                }

                r = randomizeToggleRect.GetRectAR();
                if (GUI.Button(r, toggleUnselected, imageStyle))
                {
                    randomize = true;
                }
            }

            r = fixedLabelRect.GetRectAR();
            GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.MyOrder"]);
            r = randomizeLabelRect.GetRectAR();
            GUI.Label(r, LocalizationManager.Instance["Dialog.Publish.Randomize"]);
        }

        // OnPublishPressed runs before the write-back below, so it validates the name and
        // description written back on the previous frame.
        r = buttonRect.GetRectAR(okPos);
        if (GUI.Button(r, LocalizationManager.Instance["Dialog.Publish.Button.Publish"]))
        {
            OnPublishPressed();
        }
        r = buttonRect.GetRectAR(cancelPos);
        if (GUI.Button(r, LocalizationManager.Instance["Dialog.Publish.Button.Cancel"]))
        {
            setActive(false);
        }

        GUI.EndGroup();

        // The write-back also runs in the frame where Cancel or Publish closed the dialog, so
        // those edits stay on the level.
        if (MenuManager.Instance.ActiveLevel != null)
        {
            MenuManager.Instance.ActiveLevel.LevelName = levelName;
            MenuManager.Instance.ActiveLevel.LevelDescription = levelDescription;
            MenuManager.Instance.ActiveLevel.randomize = randomize;
        }
    }

    /// <summary>
    /// Empty or null levelName or levelDescription on the active level only shows an alert and
    /// keeps the dialog open. Otherwise the dialog closes right after the publish chain starts.
    /// </summary>
    private void OnPublishPressed()
    {
        if(MenuManager.Instance.ActiveLevel.levelName == null || MenuManager.Instance.ActiveLevel.levelName.Equals(string.Empty) || MenuManager.Instance.ActiveLevel.levelDescription == null || MenuManager.Instance.ActiveLevel.levelDescription.Equals(string.Empty))
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Publish.NeedText.Message"]);
        }
        else
        {
            DefaultGameLevel activeLevel = MenuManager.Instance.ActiveLevel;

            // This analytic uses the level's current GameLevelId, before the server assigns one in
            // PublishLevelResponse.
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Saved, activeLevel.GameLevelId);

            // The image is uploaded first only when the level has an image record with assetId 0
            // and non-empty display bytes. Otherwise the level is published directly.
            if (activeLevel.image != null && activeLevel.image.assetId == 0 && activeLevel.displayImageData != null && activeLevel.displayImageData.Length > 0)
            {
                PublishVisualAsset(activeLevel.displayImageData);
            }
            else
            {
                PublishLevel();
            }

            setActive(false);
        }
    }

    /// <summary>
    /// Uploads the screenshot bytes. Completion and error both continue to PublishLevel, so the
    /// level is still published when the upload does not succeed.
    /// </summary>
    public void PublishVisualAsset(byte[] imageData)
    {
        PublishMediaImageRequest request = new PublishMediaImageRequest();
        request.Image = imageData;
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestCompletion += PublishVisualAssetResponse;
        request.OnRequestError += PublishVisualAssetError;
        // On a failed or invalid request only an alert is shown, and PublishLevel is not called
        // from these handlers.
        request.OnRequestFailed += (obj) =>
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
        };
        request.OnRequestInvalid += (obj) =>
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.PublishingError.Title"], LocalizationManager.Instance["Dialog.Alert.PublishError.NoScreenShot"]);
        };
        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.PublishLevel"]);
        ValtelorAPI.PublishMediaImage(request);
    }

    /// <summary>
    /// A valid response stores the asset id, caption and URLs on the level's image. An invalid
    /// response hides the loading dialog and shows the server message. A null response shows a
    /// server error.
    /// </summary>
    private void PublishVisualAssetResponse(APIRequest request)
    {
        Valtelor.Services.Responses.Common.AssetResponse response = request.GetResponse<Valtelor.Services.Responses.Common.AssetResponse>();

        if(response != null)
        {
            if(response.valid)
            {
                MenuManager.Instance.ActiveLevel.image.assetId = response.assetId;
                MenuManager.Instance.ActiveLevel.image.caption = response.getCaption();
                MenuManager.Instance.ActiveLevel.image.fullURL = response.getFullURL();
                MenuManager.Instance.ActiveLevel.image.thumbnailURL = response.getThumbnailURL();
            }
            else
            {
                DialogManager.Instance.HideLoading(request);
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.PublishError.Title"], response.message.ToString());
            }
        }
        else
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
        }

        // Reached in all three cases above, so publishing goes on with or without the uploaded
        // asset data.
        PublishLevel();
    }

    private void PublishVisualAssetError(APIRequest request)
    {
        PublishLevel();
    }

    /// <summary>
    /// Rebuilds the level's permissions from scratch. Visibility is always PUBLIC,
    /// publicPermissions is replaced and the per-user list is cleared, so earlier choices never
    /// carry over.
    /// </summary>
    public void PublishLevel()
    {
        MenuManager.Instance.ActiveLevel.visibility = PermissionsVisibility.PUBLIC.ToString();
        MenuManager.Instance.ActiveLevel.publicPermissions = new PermissionsData();
        MenuManager.Instance.ActiveLevel.permissions.Clear();

        // With no selection, public read is false, leaving only the owner's access.
        if (selectedMap == null || selectedMap.Count == 0)
        {
            MenuManager.Instance.ActiveLevel.publicPermissions.read = false;
        }
        else
        {
            // The key is the enum name joined with "_-1", for example "EVERYONE_-1".
            if (selectedMap.ContainsKey(ConnectionType.EVERYONE + "_-1"))
            {
                MenuManager.Instance.ActiveLevel.publicPermissions.read = true;
            }

            bool rewritePermissions = false;
            // One friendGroup entry stands for all friends. rewritePermissions then makes the loop
            // skip the individual FRIEND entries.
            if (selectedMap.ContainsKey(ConnectionType.ALL_FRIENDS + "_-2"))
            {
                UserPermissionsData up = new UserPermissionsData();
                up.permissions = new PermissionsData();
                up.permissions.read = true;
                up.friendGroup = true;
                MenuManager.Instance.ActiveLevel.permissions.Add(up);
                rewritePermissions = true;
            }
            // EVERYONE, ALL_FRIENDS and ALL_GROUPS were handled by key above, or not at all, so
            // they are skipped. GROUP entries are always added one by one.
            foreach (ConnectionEntity connection in selectedMap.Values)
            {
                if (connection.type == ConnectionType.EVERYONE
                    || connection.type == ConnectionType.ALL_FRIENDS
                    || connection.type == ConnectionType.ALL_GROUPS)
                {
                    continue;
                }
                else if (connection.type == ConnectionType.FRIEND)
                {
                    if (rewritePermissions) continue;
                    UserPermissionsData up = new UserPermissionsData();
                    up.permissions = new PermissionsData();
                    up.permissions.read = true;
                    up.connection = connection.connection;
                    MenuManager.Instance.ActiveLevel.permissions.Add(up);
                }
                else if (connection.type == ConnectionType.GROUP)
                {
                    UserPermissionsData up = new UserPermissionsData();
                    up.permissions = new PermissionsData();
                    up.permissions.read = true;
                    up.connectionGroup = connection.connectionGroup;
                    MenuManager.Instance.ActiveLevel.permissions.Add(up);
                }
            }
        }

        // Set only around payload creation and cleared right after GetAppResponse, so the flag is
        // true on the level only while the helper builds the data.
        MenuManager.Instance.ActiveLevel.assignMission = assignMission;

        AppDataHelper helper = new AppDataHelper();
        helper.SetLevel(0, 0, -1, MenuManager.Instance.ActiveLevel.GameLevelId, "SAVE");

        string data = helper.GetAppResponse();

        MenuManager.Instance.ActiveLevel.assignMission = false;

		// The loading indicator is shown and hidden through the begin and end events. Both error
		// and failure report through PublishLevelError.
		AppDataPostRequest request = new AppDataPostRequest();
        request.Data = data;
		request.UseCachedData = false;
        request.AddResponseGroups(ResponseGroup.MISSION_DEFAULT_LEVELS_SAVED, ResponseGroup.PROFILE);
        request.OnRequestCompletion += PublishLevelResponse;
        request.OnRequestError += PublishLevelError;
        request.OnRequestFailed += PublishLevelError;
        request.OnRequestBegin += ShowIndicator;
        request.OnRequestEnd += HideIndicator;

        APIHandler.Instance.MakeAPIRequest(request);
    }

    /// <summary>
    /// A valid response is parsed into the local profile data before the new level is attached.
    /// </summary>
    private void PublishLevelResponse(APIRequest request)
    {
        Valtelor.Services.Responses.Games.AppResponse response = request.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();

        if(response != null && response.valid)
        {
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Published, MenuManager.Instance.ActiveLevel.GameLevelId);

            AppDataHelper helper = new AppDataHelper();
            helper.ParseAppResponse(response);
            helper.Clear();

            // Only messages with code 6003 are used, and their updateValue must parse as an int to
            // be the new level id. Messages that fail to parse are ignored.
            foreach (MessageData message in MenuManager.Instance.profiles.messageList)
            {
                if (message.code == 6003)
                {
                    // The initial value is always overwritten by TryParse, which sets it to 0 when
                    // parsing fails. In that case the block is skipped.
                    int levelId = MenuManager.Instance.LevelId;
                    if (int.TryParse(message.updateValue, out levelId))
                    {
                        Dictionary<string, int> ids = helper.GetIds(message);

                        DefaultGamePack pack = null;
                        // Mission and game ids both 0 means the pack hangs directly off the
                        // profile. Otherwise it is found through mission, then game, and each
                        // missing link logs an error and skips the message.
                        if (ids["mission"] == 0 && ids["game"] == 0)
                        {
                            pack = MenuManager.Instance.profiles.currentProfile.getGamePackById(ids["pack"]);
                        }
                        else
                        {
                            DefaultMission mission = MenuManager.Instance.profiles.currentProfile.getMissionByID(ids["mission"]);
                            if (mission == null)
                            {
                                Debug.LogError(string.Format("Skipping adding level because mission {0} does not exist locally!", ids["mission"]));
                                continue;
                            }

                            DefaultGame game = mission.getGameById(ids["game"]);
                            if (game == null)
                            {
                                Debug.LogError(string.Format("Skipping adding level because game {0} does not exist locally!", ids["game"]));
                                continue;
                            }

                            pack = game.getPackById(ids["pack"]);
                        }

                        if (pack == null)
                        {
                            Debug.LogError(string.Format("Skipping adding level because pack {0} does not exist locally!", ids["pack"]));
                        }
                        else
                        {
                            // The active level takes the server id and joins the pack, and
                            // MenuManager's current ids are moved to that level.
                            MenuManager.Instance.ActiveLevel.GameLevelId = levelId;
                            pack.Levels.Add(MenuManager.Instance.ActiveLevel);

                            MenuManager.Instance.MissionId = ids["mission"];
                            MenuManager.Instance.GameId = ids["game"];
                            MenuManager.Instance.PackId = ids["pack"];
                            MenuManager.Instance.LevelId = levelId;
                        }
                    }
                }
            }

            // A second Level_Saved analytic is sent, now with MenuManager.LevelId, which the loop
            // above may have updated.
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Saved, MenuManager.Instance.LevelId);

            // The sequence is the congratulation alert, then the share choice. Both Yes (after the
            // Facebook share) and No end in GoToCreateScreen.
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Congratulations.Title"], display, () =>
            {
                DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.ShareLevel.Title"], LocalizationManager.Instance["Dialog.Choice.ShareLevel.Message"], false, false, LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], () =>
                {
                    // authorOverride, when non-empty, replaces Author as the name shown in the
                    // share.
                    string authorName = MenuManager.Instance.ActiveLevel.Author;
                    if (!string.IsNullOrEmpty(MenuManager.Instance.ActiveLevel.authorOverride))
                    {
                        authorName = MenuManager.Instance.ActiveLevel.authorOverride;
                    }
                    FacebookContainer.Instance.performShareLevelToWall(MenuManager.Instance.LevelId, MenuManager.Instance.ActiveLevel.image, MenuManager.Instance.ActiveLevel.levelName, authorName, FacebookContainer.Instance.prependDescription + MenuManager.Instance.ActiveLevel.levelDescription);
                    GoToCreateScreen();
                }, LocalizationManager.Instance["Dialog.Choice.Negative.No"], GoToCreateScreen);
            });
        }
        else
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
        }
    }

    /// <summary>
    /// Shows the raw request.Response string as the alert message.
    /// </summary>
    private void PublishLevelError(APIRequest request)
    {
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.PublishError.Title"], request.Response);
    }

    private void ShowIndicator(APIRequest request)
    {
        DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.PublishLevel"]);
    }

    private void HideIndicator(APIRequest request)
    {
        DialogManager.Instance.HideDialog("LoadingDialog");
    }

    /// <summary>
    /// Builds a mask: bit 0 for everyone, bit 1 for friends, bit 2 for groups. For example, friends
    /// = 3 and groups = 1 gives 0b110 = 6, so audienceResponses[6] is localized. If the list has 6
    /// or fewer entries, defaultAudienceResponse is returned unlocalized.
    /// </summary>
    public string SetDisplayString(int everyone, int friends, int groups)
    {
        string result = defaultAudienceResponse;

        int total = 0;

        total |= (everyone > 0 ? 1 : 0);
        total |= (friends > 0 ? 1 : 0) << 1;
        total |= (groups > 0 ? 1 : 0) << 2;

        if(total < audienceResponses.Count)
        {
            result = LocalizationManager.Instance[audienceResponses[total]];
        }

        return result;
    }

    /// <summary>
    /// Navigates back to the MySavedLevels screen.
    /// </summary>
    private void GoToCreateScreen()
    {
        MenuManager.Navigation.NavigateBack(MenuManager.Navigation.MySavedLevels);
    }

    public void showDialog(Dictionary<string, object> data)
    {

    }
}

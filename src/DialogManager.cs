/*
 * Keeps one persistent dialog coordinator that finds every object tagged "Dialog", indexes each
 * IDialogRenderer component on it by its class name, and draws the active ones on each OnGUI pass,
 * bringing the lowest-depth window to the front. Callers show dialogs in two ways. The
 * string-based overloads post CreateDialog or DestroyDialog messages through MessengerService,
 * carrying a prefab and fields. The typed overloads fetch a renderer from the table, set its depth
 * and content, and activate it. The manager also answers LoadMenuScene and LoadGameScene messages;
 * for a game scene it polls the persistent data folder for level and object files before loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using System;

[RequireComponent(typeof(MessageListener))]
public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Registered in Awake for the two scene-loading messages; the RequireComponent attribute makes
	/// sure the component exists on this object.
	/// </summary>
	private MessageListener listener;
	/// <summary>
	/// Applied to GUI.skin before each active dialog draws, and read through Instance by dialogs
	/// such as FlagDialog for their styles.
	/// </summary>
	public GUISkin dialogSkin;
	public GUISkin dialogConfigSkin;

	public GameObject alertDialogPrefab;

	public GameObject confirmDialogPrefab;

	public GameObject loadingDialogPrefab;

    public GameObject timedDialogPrefab;

    /// <summary>
    /// Holds the asynchronous load started by BeginLoad on devices above memoryThreshold; the
    /// synchronous branch leaves it unchanged.
    /// </summary>
    AsyncOperation sync;

    /// <summary>
    /// Keyed by each renderer's runtime class name, which is the same string GetDialog&lt;T&gt;
    /// builds from typeof(T).Name. It is rebuilt from scratch by every initDialogs call.
    /// </summary>
    private Dictionary<string, IDialogRenderer> dialogTable;

    /// <summary>
    /// Read every frame in Update, which forces Time.timeScale to 0 or 1 from it and so overrides
    /// any time scale set elsewhere.
    /// </summary>
    public bool freezeGame;

    /// <summary>
    /// Compared with SystemInfo.systemMemorySize, which Unity reports in megabytes. With the
    /// default 768, a 1024 MB device loads scenes asynchronously and a 512 MB device loads them
    /// synchronously.
    /// </summary>
    public int memoryThreshold = 768;

    private static DialogManager instance = null;

    public static DialogManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // A second manager destroys its own object and returns before touching instance, so the
        // first manager and its table stay in charge.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Built in Awake so the table exists before other scene objects run their Start methods
        // and call GetDialog.
        initDialogs();

        listener = GetComponent<MessageListener>();
        listener.AddMessageAction("LoadMenuScene", LoadMenuScene);
        listener.AddMessageAction("LoadGameScene", LoadGameScene);

        // The manager outlives scene changes, so the dialog table has to be refilled after each
        // load; OnLevelWasLoaded does that.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
    }

    void OnLevelWasLoaded(int i)
    {
        // Guards against a duplicate whose Destroy is still pending, so only the surviving manager
        // rescans the new scene's tagged dialogs.
        if (this == Instance)
        {
            initDialogs();
        }
    }

    public bool DialogActive { get; set; }

    /// <summary>
    /// Computed on demand by polling isActive on every table entry, unlike DialogActive, which
    /// Update refreshes once per frame.
    /// </summary>
    public int ActiveDialogCount
    {
        get
        {
            int count = 0;
            foreach(IDialogRenderer d in dialogTable.Values)
            {
                if (d.isActive())
                    count++;
            }

            return count;
        }
    }
    private void initDialogs()
    {
        // A fresh dictionary drops every entry from the previous scan. FindGameObjectsWithTag
        // returns only objects active in the hierarchy, so a dialog object that is disabled at
        // scan time stays out of the table until the next scan.
        dialogTable = new Dictionary<string, IDialogRenderer>();
        List<GameObject> dialogGos = new List<GameObject>(GameObject.FindGameObjectsWithTag("Dialog"));
        foreach (GameObject go in dialogGos)
        {
            MonoBehaviour[] comps = go.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour comp in comps)
            {
                // The null check skips components whose script is missing, which Unity returns as
                // null entries. A later component with the same class name overwrites an earlier
                // one, so only one instance per dialog class is reachable.
                if (comp != null && comp is IDialogRenderer)
                {
                    IDialogRenderer dialog = comp as IDialogRenderer;
                    dialogTable[dialog.GetType().Name] = dialog;
                }
            }
        }
    }

	void Update()
    {
        if (freezeGame)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        // Builds the table lazily if no scan has produced one yet.
        if (dialogTable == null)
        {
            initDialogs();
        }

        // DialogActive is reset and recomputed every frame, so any value set through its public
        // setter lasts only until the next Update.
        DialogActive = false;
        foreach(IDialogRenderer dialog in dialogTable.Values)
        {
            if(dialog.isActive())
            {
                DialogActive = true;
            }
        }
	}

    void OnGUI()
    {
        if(dialogTable == null)
        {
            initDialogs();
        }

        // Tracks the active dialog with the smallest depth value. Because the comparison is <=, a
        // tie goes to the dialog that comes later in dictionary enumeration.
        IDialogRenderer depthDialog = null;

        foreach(IDialogRenderer dialog in dialogTable.Values)
        {
            if(dialog.isActive())
            {
                // Setting cursorColor writes into the shared dialogSkin asset's settings, so every
                // text field drawn with this skin gets a black cursor.
                GUI.skin = dialogSkin;
                GUI.skin.settings.cursorColor = Color.black;
                dialog.Draw();
                // Use() marks the current Repaint event as consumed, which changes its type for
                // any code that reads it later in this pass.
                if (Event.current.type == EventType.Repaint)
                {
                    Event.current.Use();
                }

                // Example: active dialogs at depths -100, -200 and int.MinValue + 1 leave the
                // achievement dialog, at int.MinValue + 1, selected, so its window is fronted.
                if(depthDialog == null)
                {
                    depthDialog = dialog;
                }
                else if(dialog.getDepth() <= depthDialog.getDepth())
                {
                    depthDialog = dialog;
                }

            }
        }
        if(depthDialog != null)
        {
            // Fronting by getDialogId works only if each renderer passes that same id to
            // GUI.Window in its Draw, as FlagDialog does with 301.
            GUI.BringWindowToFront(depthDialog.getDialogId());
        }
    }

    /// <summary>
    /// Table key, a renderer class name, used by ShowWinnerDialog. Because the lookup goes by this
    /// string rather than by a type parameter, the winner dialog class can be changed in the
    /// inspector.
    /// </summary>
    public string WinnerDialog = "WinnerDialog";

    #region class ErrorDialog : IDialogRenderer
    /// <summary>
    /// Returned by GetDialog for unknown names so callers get an object instead of null. isActive
    /// always returns false, so OnGUI never draws or fronts it; its depth is int.MaxValue, and its
    /// setters and Draw only log.
    /// </summary>
    public class ErrorDialog : IDialogRenderer
    {
        public int getDialogId()
        {
            return -1;
        }

        public bool isActive()
        {
            return false;
        }

        public void setActive(bool active)
        {
            Debug.Log("You are accessing a default dialog in response to an error!");
        }

        public int getDepth()
        {
            return int.MaxValue;
        }

        public void setDepth(int depth)
        {
            Debug.Log("You are accessing a default dialog in response to an error!");
        }

        public void Draw()
        {
            Debug.Log("You are accessing a default dialog in response to an error!");
        }

        public void showDialog(Dictionary<string, object> data)
        {
        }
    }
    #endregion

    #region ShowAlert methods

    public void ShowAlert(string message)
    {
        ShowAlert(null, message);
    }

    /// <summary>
    /// The string-based overloads only post a CreateDialog message; the listener that builds the
    /// prefab decides when it appears. The callers pass a title and a message.
    /// </summary>
    public void ShowAlert(string title, string message)
    {
        // ConfirmMessage carries a message name for the receiver; these overloads always send
        // alertDialogConfirmed.
        MessageParams msg = new MessageParams("CreateDialog");
        msg["Prefab"] = alertDialogPrefab;
        msg["Message"] = message;
        msg["Title"] = title;
        msg["ConfirmMessage"] = "alertDialogConfirmed";
        MessengerService.Instance.PostMessage(msg);
    }

    #endregion

    #region ShowConfirm methods

    public void ShowConfirm(string message)
    {
        // Sends the default message name confirmDialogConfirmed. Through the overload below, the
        // labels and the cancel message are posted as null.
        ShowConfirm(message, "confirmDialogConfirmed");
    }

    public void ShowConfirm(string message, string onConfirm)
    {
        ShowConfirm(message, null, onConfirm, null, null);
    }

    public void ShowConfirm(string message, string confirmLabel, string onConfirm, string cancelLabel, string onCancel)
    {
        MessageParams msg = new MessageParams("CreateDialog");
        msg["Prefab"] = confirmDialogPrefab;
        msg["Message"] = message;
        msg["ConfirmLabel"] = confirmLabel;
        msg["CancelLabel"] = cancelLabel;
        msg["ConfirmMessage"] = onConfirm;
        msg["CancelMessage"] = onCancel;
        MessengerService.Instance.PostMessage(msg);
    }

    #endregion

    #region ShowLoading

    public void ShowLoading()
    {
        // The localized default text is looked up on every call rather than cached.
        string loadingMessage = LocalizationManager.Instance["Dialog.Loading.DefaultMessage"];
        ShowLoading(loadingMessage, "loadingComplete");
    }

    public void ShowLoading(string message)
    {
        ShowLoading(message, "loadingComplete");
    }

    public void ShowLoading(string message, string onComplete)
    {
        MessageParams msg = new MessageParams("CreateDialog");
        msg["Prefab"] = loadingDialogPrefab;
        msg["Message"] = message;
        // The completion name goes under OnCloseMessage, not under the ConfirmMessage key that the
        // alert, confirm and timed overloads use.
        msg["OnCloseMessage"] = onComplete;
        MessengerService.Instance.PostMessage(msg);
    }

    public void UpdateLoading(string message)
    {
        MessageParams msg = new MessageParams("UpdateLoadingMessage");
        msg["Message"] = message;
        MessengerService.Instance.PostMessage(msg);
    }

    public void HideLoading(Valtelor.APIRequest request)
    {
        HideLoading();
    }

    public void HideLoading()
    {
        // DestroyDialog names the same loadingDialogPrefab that ShowLoading sends, so the receiver
        // can match the two. It is queued with MessageMode.LateUpdate instead of the default
        // posting mode.
        MessageParams msg = new MessageParams("DestroyDialog");
        msg["Prefab"] = loadingDialogPrefab;
        MessengerService.Instance.PostMessage(msg, MessageMode.LateUpdate);
    }
    #endregion

    #region  ShowTimedDialog
    public void ShowTimedDialog(float duration, string message)
    {
        ShowTimedDialog(duration, message, "timedDialogComplete");
    }

    public void ShowTimedDialog(float duration, string message, string onComplete)
    {
        MessageParams msg = new MessageParams("CreateDialog");
        msg["Prefab"] = timedDialogPrefab;
        msg["Message"] = message;
        // Duration is stored boxed as a float, so the receiver has to read it back as a float.
        msg["Duration"] = duration;
        msg["ConfirmMessage"] = onComplete;
        MessengerService.Instance.PostMessage(msg);
    }
    #endregion

    public void ShowLoadLevel(string levelname)
    {
        ShowLoadLevel(levelname, null, null);
    }

    public void ShowLoadLevel(string levelname, System.Action onBeginLoad)
    {
        ShowLoadLevel(levelname, null, onBeginLoad);
    }

    public void ShowLoadLevel(string levelname, string scene)
    {
        ShowLoadLevel(levelname, scene, null);
    }

    /// <summary>
    /// onBeginLoad, when given, runs just before loading begins, and levelname is passed to
    /// BeginLoad, which ignores it.
    /// </summary>
    public void ShowLoadLevel(string levelname, string scene, System.Action onBeginLoad)
    {
        if (onBeginLoad != null)
        {
            onBeginLoad();
        }
        BeginLoad(levelname, scene);
    }

    public void BeginLoad(string level, string scene)
    {
        // Only a null scene falls back to AppSettings.GameScene; an empty string is passed to the
        // loader unchanged.
        if (scene == null)
        {
            scene = MenuManager.Instance.AppSettings.GameScene;
        }

        // The comparison is strictly greater-than, so a device reporting exactly 768 MB takes the
        // synchronous branch.
        if (SystemInfo.systemMemorySize > memoryThreshold)
        {
            sync = Application.LoadLevelAsync(scene);
        }
        else
        {
            Application.LoadLevel(scene);
        }
    }

    #region Dialog Manager 2013
    public void ShowAlert(string message, Action onConfirm)
    {
        // The title comes from localization. This form sends a delegate under ConfirmAction
        // instead of a message name under ConfirmMessage.
        ShowAlert(LocalizationManager.Instance["Dialog.Alert.Default.Title"], message, onConfirm);
    }

    public void ShowAlert(string title, string message, Action onConfirm)
    {
        MessageParams msg = new MessageParams("CreateDialog");
        msg["Prefab"] = alertDialogPrefab;
        msg["Message"] = message;
        msg["Title"] = title;
        msg["ConfirmAction"] = onConfirm;
        MessengerService.Instance.PostMessage(msg);
    }
    #endregion

    #region Tutorial View
    public void ShowTutorial(string tutorialName, Action onConfirm = null)
    {
        // GetTutorial's result may be null, and the four-argument overload treats null as nothing
        // to show.
        ShowTutorial(MenuManager.Instance.tutorials.GetTutorial(tutorialName), onConfirm, null);
    }

    public void ShowTutorial(string tutorialName, Action onConfirm, Action onPreviouslyViewed)
    {
        ShowTutorial(MenuManager.Instance.tutorials.GetTutorial(tutorialName), onConfirm, onPreviouslyViewed);
    }

    public void ShowTutorial(Tutorial tutorial, Action onConfirm)
    {
        ShowTutorial(tutorial, onConfirm, null);
    }

    public void ShowTutorial(Tutorial tutorial, Action onConfirm, Action onPreviouslyViewed)
    {
        if (tutorial == null)
            return;

        // A disabled tutorial is treated as already seen: only onPreviouslyViewed runs and no
        // dialog appears.
        if (!TutorialContainer.IsTutorialEnabled(tutorial.tutorialId))
        {
            if (onPreviouslyViewed != null)
                onPreviouslyViewed();
            return;
        }

        TutorialDialog dialog = GetDialog<TutorialDialog>();
        // At depth -150, tutorials are fronted over dialogs at -100 and -7 but lose to those at
        // -200 when OnGUI picks the front window.
        dialog.setDepth(-150);
        dialog.tutorial = tutorial;
        if (onConfirm != null)
        {
            // Subscribed with +=, so the delegate is added to any handlers the dialog already
            // holds rather than replacing them.
            dialog.onConfirmPressed += onConfirm;
        }

        dialog.setActive(true);
    }
    #endregion

    #region ChoiceDialog
    public void ShowChoice(string title, string message, bool stackedButtons, bool displayCancelX, string leftButtonTitle, Action leftButtonAction,
                        string rightButtonTitle, Action rightButtonAction)
    {
        // The dialog is activated before its buttons and handlers are set. All of this runs within
        // one call, so the next OnGUI pass sees the full setup.
        ChoiceDialog dialog = GetDialog<ChoiceDialog>();
        dialog.setDepth(-200);
        dialog.setTitle(title);
        dialog.setMessage(message);
        dialog.setActive(true);

        dialog.setStackButtons(stackedButtons);
        dialog.setDisplayCancelX(displayCancelX);
        dialog.setButton1(leftButtonTitle);
        dialog.setButton2(rightButtonTitle);

        dialog.onLeftPressed += leftButtonAction;
        dialog.onRightPressed += rightButtonAction;
    }
    #endregion
    #region MultiButtonDialog
    public void ShowMultibuttonDialog(string title, bool displayCancelX, List<string> buttons, params Action[] actions)
    {
        // The list is copied to an array and handed to the array overload.
        ShowMultibuttonDialog(title, displayCancelX, buttons.ToArray(), actions);
    }

    public void ShowMultibuttonDialog(string title, bool displayCancelX, string[] buttons, params Action[] actions)
    {
        MultibuttonDialog dialog = GetDialog<MultibuttonDialog>();
        dialog.setDepth(-200);
        dialog.setTitle(title);
        dialog.setDisplayCancelX(displayCancelX);
        dialog.setButtonNames(buttons);
        dialog.setButtonActions(actions);

        dialog.setActive(true);
    }
    #endregion

    #region ConfirmDialog
    public void ShowConfirm(ConfirmDialog.ConfirmResponse response, string title, string message, bool stackedButtons, string button1, string button2)
    {
        ConfirmDialog dialog = GetDialog<ConfirmDialog>();
        dialog.setDepth(-200);
        dialog.setTitle(title);
        dialog.setMessage(message);
        dialog.setActive(true);

        dialog.setStackButtons(stackedButtons);
        dialog.setButton1(button1);
        dialog.setButton2(button2);

        dialog.onReponse += response;
    }

    public void ShowConfirm(ConfirmDialog.ConfirmResponse response, string title, string message)
    {
        // Defaults: side-by-side buttons with localized OK and Cancel labels.
        ShowConfirm(response, title, message, false,
            LocalizationManager.Instance["Dialog.Confirm.Positive.OK"], LocalizationManager.Instance["Dialog.Confirm.Negative.Cancel"]);
    }

    public void ShowConfirm(ConfirmDialog.ConfirmResponse response, string message)
    {
        ShowConfirm(response, LocalizationManager.Instance["Dialog.Confirm.Default.Title"], message, false,
            LocalizationManager.Instance["Dialog.Confirm.Positive.OK"], LocalizationManager.Instance["Dialog.Confirm.Negative.Cancel"]);
    }

    public void ShowHintConfirm(ConfirmDialog.ConfirmResponse response, string title, string message, bool stackedButtons, string button1, string button2)
    {
        // Same setup as the typed ShowConfirm, but it looks up HintConfirmDialog, which also shows
        // the player's ticket balance.
        HintConfirmDialog dialog = GetDialog<HintConfirmDialog>();
        dialog.setDepth(-200);
        dialog.setTitle(title);
        dialog.setMessage(message);
        dialog.setActive(true);

        dialog.setStackButtons(stackedButtons);
        dialog.setButton1(button1);
        dialog.setButton2(button2);

        dialog.onReponse += response;
    }

    public void ShowHintConfirm(ConfirmDialog.ConfirmResponse response, string title, string message)
    {
        ShowHintConfirm(response, title, message, false,
            LocalizationManager.Instance["Dialog.Confirm.Positive.OK"], LocalizationManager.Instance["Dialog.Confirm.Negative.Cancel"]);
    }

    public void ShowHintConfirm(ConfirmDialog.ConfirmResponse response, string message)
    {
        ShowHintConfirm(response, LocalizationManager.Instance["Dialog.HintConfirm.Default.Title"], message, false,
            LocalizationManager.Instance["Dialog.Confirm.Positive.OK"], LocalizationManager.Instance["Dialog.Confirm.Negative.Cancel"]);
    }

    #endregion

    #region Loading Dialog
    public void ShowLoading(bool overlaid, bool showIndicator, bool tilebarEnabled, string message)
    {
        ShowLoading(message);
    }

    public void ShowLoading(Valtelor.APIRequest request)
    {
        // APILoadingData attached to the request supplies the text when it is present; otherwise
        // the localized default is shown.
        APILoadingData data = request.GetExternalData<APILoadingData>();
        string message = LocalizationManager.Instance["Dialog.Loading.DefaultMessage"];
        if (data != null)
        {
            message = data.LoadingMessage;
        }

        ShowLoading(message);
    }
    #endregion

    #region Timed Dialog

    public void ShowTimedDialog(float duration, string message, Action onCompleteDelegate)
    {
        MessageParams msg = new MessageParams("CreateDialog");
        msg["Prefab"] = timedDialogPrefab;
        msg["Message"] = message;
        msg["Duration"] = duration;
        // Sends a delegate under OnCompleteDelegate, where the string overload sends a message
        // name under ConfirmMessage.
        msg["OnCompleteDelegate"] = onCompleteDelegate;
        MessengerService.Instance.PostMessage(msg);
    }
    #endregion

    public void ShowWinnerDialog(bool showInstantReplay)
    {
        // An empty WinnerDialog name stops here with an error log instead of falling through to
        // ErrorDialog.
        if (string.IsNullOrEmpty(WinnerDialog))
        {
            Debug.LogError("DialogManager: Winner Dialog string is not set!");
            return;
        }
        Dictionary<string, object> dialogData = new Dictionary<string, object>();
        dialogData.Add("showInstantReplay", showInstantReplay);
        // Unlike the typed dialogs, depth and activation are left to the renderer's showDialog,
        // which receives the flags and callbacks under these keys.
        IDialogRenderer dialog = GetDialog(WinnerDialog);
        dialog.showDialog(dialogData);
    }

    public void ShowWinnerDialog(bool showInstantReplay, Action onMainMenu, Action onPlayAgain, Action onNextLevel, Action onCommentRate, Action onInstantReplay)
    {
        if (string.IsNullOrEmpty(WinnerDialog))
        {
            Debug.LogError("DialogManager: Winner Dialog string is not set!");
            return;
        }

        Dictionary<string, object> dialogData = new Dictionary<string, object>();
        dialogData.Add("showInstantReplay",showInstantReplay);
        // Null callbacks are still added, so every key is always present in dialogData.
        dialogData.Add("onMainMenu", onMainMenu);
        dialogData.Add("onPlayAgain", onPlayAgain);
        dialogData.Add("onNextLevel", onNextLevel);
        dialogData.Add("onCommentRate", onCommentRate);
        dialogData.Add("onInstantReplay", onInstantReplay);

        IDialogRenderer dialog = GetDialog(WinnerDialog);
        dialog.showDialog(dialogData);
    }

    #region TicketsDialog
    public void ShowTicketsDialog()
    {
        TicketsDialog dialog = GetDialog<TicketsDialog>();
        dialog.setDepth(-100);
        dialog.setActive(true);
    }
    #endregion

	#region FlagDialog
	public void ShowFlagDialog(Valtelor.FlagObjectType objType, long objId)
	{
		FlagDialog dialog = GetDialog<FlagDialog>();
		dialog.objType = objType;
		dialog.objId = objId;
		dialog.setDepth(-100);
		dialog.setActive(true);
	}
	#endregion

    #region SignIn Dialog
    public void ShowSignInDialog(bool signInView)
    {
        SignInDialog dialog = GetDialog<SignInDialog>();
        dialog.signInView = signInView;
        // Depth -7 is the highest of the depths set here, so the sign-in window loses the front to
        // any of the other dialogs that is active at the same time.
        dialog.setDepth(-7);
        dialog.setActive(true);
    }
    #endregion

    #region AchievementDialog
    public void ShowAchievementDialog(Texture2D achivementPic, string title, string message)
    {
        AchievementDialog dialog = GetDialog<AchievementDialog>();
        // A null picture keeps whatever texture the dialog already had.
        if(achivementPic != null)
        {
            dialog.achievementTexture = achivementPic;
        }
        dialog.setTitle(title);
        dialog.setMessage(message);

        // int.MinValue + 1 is the lowest depth assigned anywhere here, so OnGUI fronts the
        // achievement dialog over every other dialog shown through this manager.
        dialog.setDepth(int.MinValue + 1);
        dialog.setActive(true);
    }
    #endregion

    #region Generic Dialogs
    public void ShowDialog<DialogType>(int depth) where DialogType : IDialogRenderer
    {
        IDialogRenderer dialog = GetDialog<DialogType>();
        // Activation comes before the depth is set; both happen before the next OnGUI pass, which
        // reads them.
        dialog.setActive(true);
        dialog.setDepth(depth);
    }
    public void HideDialog<DialogType>() where DialogType : IDialogRenderer
    {
        IDialogRenderer dialog = GetDialog<DialogType>();
        dialog.setActive(false);
    }

    public void HideDialog(string activeDialog)
    {
        IDialogRenderer dialog = GetDialog(activeDialog);
        dialog.setActive(false);
    }

    public DialogType GetDialog<DialogType>() where DialogType : IDialogRenderer
    {
        // This works only if the renderer is registered under DialogType's own class name; a
        // subclass instance is stored under the subclass name, not under its base's name.
        return (DialogType)GetDialog(typeof(DialogType).Name);
    }

    public IDialogRenderer GetDialog(string activeDialog)
    {
        // An unknown name logs an error and returns a new ErrorDialog, so calls through
        // IDialogRenderer members keep running.
        if (!dialogTable.ContainsKey(activeDialog))
        {
            Debug.LogError(activeDialog + " does not exist in the dialog table!");
            return new ErrorDialog();
        }
        return dialogTable[activeDialog];
    }
    #endregion

    private void LoadMenuScene(MessageParams m)
    {
        MenuIdentifier mId = m.GetParameter<MenuIdentifier>("MenuIdentifier");
        // The scene comes from the message's MenuIdentifier; no level name is passed for menus.
        ShowLoadLevel(string.Empty, mId.sceneName);
    }

    private void LoadGameScene(MessageParams m)
    {
        // The loading dialog is requested before the coroutine starts. HideLoading at the end of
        // CheckLevelIsOnDisk removes it on both the success path and the error path.
        ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.LoadLevel.Loading.Formatted", string.Empty]);

        StartCoroutine(CheckLevelIsOnDisk(m));
    }

    private IEnumerator CheckLevelIsOnDisk(MessageParams m)
    {
        bool running = true;
        bool exit = false;
        // With maxWait 20 and delay 1, each failed check waits one second and subtracts 1. After
        // the 20th failed check maxWait reaches 0, and the next pass gives up, so the wait lasts
        // about 20 seconds.
        float maxWait = 20;
        float delay = 1;
        do
        {
            if (maxWait <= 0)
            {
                exit = true;
                break;
            }

            // Read again on every pass; a null level ends the wait as an error.
            DefaultGameLevel level = MenuManager.Instance.ActiveLevel;

            bool levelOK = true;
            bool objectsOk = true;

            if (level == null)
            {
                exit = true;
                break;
            }
            //Check that the level was written
            if (MenuManager.Instance.AppSettings.GamePlayRequiresLevelData && level.gameLevelId != 0)
            {
                // A level id of 0 skips the file check and leaves levelOK true. Example: level 42
                // is looked for at PersistentDataPath/GameLevels/42.
                string filepath = string.Format("{0}/{1}/{2}", MenuManager.Instance.PersistentDataPath, "GameLevels", level.gameLevelId);
                levelOK = System.IO.File.Exists(filepath);
            }

            //Check that the level's objects were written
            if (MenuManager.Instance.AppSettings.GamePlayRequiresObjectData)
            {
                // A level with no objects can never pass the object check, so it fails at once
                // instead of waiting out the timeout.
                if (level.GameObjects.Count > 0)
                {
                    foreach (DefaultGameLevelObject go in level.GameObjects)
                    {
                        string filepath = string.Format("{0}/{1}/{2}", MenuManager.Instance.PersistentDataPath, "GameObjects", go.gameObjectId);
                        // &= keeps objectsOk false once any object file is missing, while every
                        // file is still checked.
                        objectsOk &= System.IO.File.Exists(filepath);
                    }
                }
                else
                {
                    Debug.Log(string.Format ("Level #{0} has no DefaultGameLevelObjects and Gameplay requires object data", level.GameLevelId));
                    exit = true;
                    break;
                }
            }

            if (levelOK && objectsOk)
            {
                running = false;
            }
            else
            {
                maxWait -= delay;
                yield return new WaitForSeconds (delay);
            }

        }while(running);

        // exit is set only by the timeout, a null level, or a level that lacks the required
        // objects.
        if (!exit)
        {
            string levelName = m.GetParameter<string>("LevelName");
            MenuIdentifier mId = m.GetParameter<MenuIdentifier>("MenuIdentifier");
            ShowLoadLevel(levelName, mId.sceneName);
        }
        else
        {
            //error loading level
            ShowAlert (LocalizationManager.Instance["Dialog.LoadLevel.LoadGame.Error"], () =>
            {
                // Confirming the error alert navigates the menus back to the top.
                MenuManager.Navigation.NavigateBackToTop();
            });
        }
        HideLoading();


    }
}

/*
 * Shows a rating dialog where the player picks thumbs up or down and may type a comment for the
 * current level. Pressing OK sends a like request and a comment request for
 * MenuManager.Instance.LevelId, each only when it has something to send. If either was sent, a
 * short timed confirmation appears. setActive(true) runs Init, which resets the choice and
 * comment, and the dialog closes on either button.
 */
using System.Collections.Generic;
using Valtelor;
using UnityEngine;

public class RateDialog : MonoBehaviour, IDialogRenderer
{
    public ARRect overlayARRect;
    public ARRect dialogARRect;
    public ARRect titleARRect;
    public ARRect dividerARRect;
    public ARRect thumbsUpButtonARRect;
    public ARRect thumbsDownButtonARRect;
    public ARRect thumbsUpARRect;
    public ARRect thumbsDownARRect;
    public ARRect labelARRect;
    public ARRect messageARRect;
    public ARRect okButtonARRect;
    public ARRect cancelButtonARRect;

    public Texture2D dividerTexture;
    public Texture2D thumbsUpTexture;
    public Texture2D thumbsDownTexture;

    private bool dialogActive;
    private int depth;
    private GUIStyle overlayStyle;
    private GUIStyle dialogStyle;
    private GUIStyle titleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle leftTextStyle;
    private GUIStyle leftTextSelectedStyle;

    /// <summary>
    /// Init replaces these defaults with localized text every time the dialog opens.
    /// </summary>
    private string title = "did you like this level?";
    private string comment = "enter comment:";
    private string levelComment = string.Empty;
    /// <summary>
    /// -1 means no choice, 1 means thumbs up and 0 means thumbs down. Its value picks the
    /// highlighted button style and whether a like request is sent.
    /// </summary>
    private int like = -1;

    public int getDialogId()
    {
        return 207;
    }

    public bool isActive()
    {
        return dialogActive;
    }

    /// <summary>
    /// Unlike opening, closing runs no cleanup, so the entered values stay until the next Init
    /// clears them.
    /// </summary>
    public void setActive(bool active)
    {
        dialogActive = active;
        if (active)
        {
            Init();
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
    /// Parents every rect under dialogARRect, which sits under overlayARRect, and loads styles. The
    /// choice and comment are cleared so each opening starts fresh.
    /// </summary>
    private void Init()
    {
        dialogARRect.parent = overlayARRect;
        dividerARRect.parent = dialogARRect;
        titleARRect.parent = dialogARRect;
        thumbsUpButtonARRect.parent = dialogARRect;
        thumbsDownButtonARRect.parent = dialogARRect;
        thumbsUpARRect.parent = dialogARRect;
        thumbsDownARRect.parent = dialogARRect;
        labelARRect.parent = dialogARRect;
        messageARRect.parent = dialogARRect;
        okButtonARRect.parent = dialogARRect;
        cancelButtonARRect.parent = dialogARRect;

        overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
        dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
        titleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
        subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle("Subtitle");
        leftTextStyle = DialogManager.Instance.dialogSkin.FindStyle("LeftText");
        leftTextSelectedStyle = DialogManager.Instance.dialogSkin.FindStyle("SelectedLeftText");

        levelComment = string.Empty;
        like = -1;

        title = LocalizationManager.Instance["Dialog.Rate.LikedLevel"];
        comment = LocalizationManager.Instance["Dialog.Rate.EnterComment"];
    }

    public void Draw()
    {
        GUI.depth = getDepth();
        GUI.Window(getDialogId(), overlayARRect.GetRectAR(), RatingWindow, string.Empty, overlayStyle);
    }

    private void RatingWindow(int id)
    {
        GUI.BeginGroup(dialogARRect.GetRectAR(), string.Empty, dialogStyle);

        GUI.Label(titleARRect.GetRectAR(), title, titleStyle);

        // The button matching the current choice is drawn with the selected text style. The other
        // uses the plain one.
        GUIStyle style = leftTextStyle;
        if(like == 1)
        {
            style = leftTextSelectedStyle;
        }
        // The counts shown come from the CurrentLikesCount and CurrentDislikesCount player
        // preferences, which default to 0 when unset. They are not changed by this dialog.
        if(GUI.Button(thumbsUpButtonARRect.GetRectAR(), LocalizationManager.Instance["App.Likes.Display.Formatted", PlayerPrefs.GetInt("CurrentLikesCount"), LocalizationManager.Instance["App.Likes"]], style))
        {
            like = 1;
        }
        GUI.DrawTexture(thumbsUpARRect.GetRectAR(), thumbsUpTexture);

        style = leftTextStyle;
        if(like == 0)
        {
            style = leftTextSelectedStyle;
        }
        if(GUI.Button(thumbsDownButtonARRect.GetRectAR(), LocalizationManager.Instance["App.Dislikes.Display.Formatted", PlayerPrefs.GetInt("CurrentDislikesCount"), LocalizationManager.Instance["App.Dislikes"]], style))
        {
            like = 0;
        }
        GUI.DrawTexture(thumbsDownARRect.GetRectAR(), thumbsDownTexture);

        GUI.Label(labelARRect.GetRectAR(), comment, subtitleStyle);
        // Comments are capped at 500 characters.
        levelComment = GUI.TextField(messageARRect.GetRectAR(), levelComment, 500);

        if (GUI.Button(okButtonARRect.GetRectAR(), LocalizationManager.Instance["Dialog.Rate.Button.OK"]))
        {
            bool request = false;

            int levelid = MenuManager.Instance.LevelId;
            // A like is sent only when a choice was made and the level id is positive. Like is
            // true only for thumbs up.
            if (like >= 0 && levelid > 0)
            {
                LikePostRequest likePostRequest = new LikePostRequest();
                likePostRequest.LikableType = FlagObjectType.GAME_LEVEL;
                likePostRequest.LikableId = levelid;
                likePostRequest.Like = (like == 1 ? true : false);

                AnalyticDefinedTags tag = AnalyticDefinedTags.Level_Liked;
                if(like == 0)
                {
                    tag = AnalyticDefinedTags.Level_Disliked;
                }
                ValtelorAPI.SendAnalytic(tag, MenuManager.Instance.LevelId);

                likePostRequest.OnRequestCompletion += PerformLikeLevel;
                APIHandler.Instance.MakeAPIRequest(likePostRequest);

                request = true;
                // hasLiked is set as soon as the request is issued, before any server response,
                // and only when an active level exists.
                if (MenuManager.Instance.ActiveLevel != null)
                {
                    MenuManager.Instance.ActiveLevel.hasLiked = likePostRequest.Like;
                }
            }

            // The comment is sent only when non-empty and the level id is positive. It does not
            // depend on the like choice.
            if (levelComment.Length > 0 && levelid > 0)
            {
                CommentPostRequest commentPostRequest = new CommentPostRequest();
                commentPostRequest.Comment = levelComment;
                commentPostRequest.CommentableType = FlagObjectType.GAME_LEVEL;
                commentPostRequest.CommentableId = levelid;
                commentPostRequest.OnRequestCompletion += PerformCommentLevel;
                APIHandler.Instance.MakeAPIRequest(commentPostRequest);

                request = true;
            }
            // The confirmation appears for 2 seconds only if at least one request went out.
            // Otherwise OK just closes the dialog.
            if (request)
            {
                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Rate"], () => { });
            }

            setActive(false);
        }

        if (GUI.Button(cancelButtonARRect.GetRectAR(), LocalizationManager.Instance["Dialog.Rate.Button.Cancel"]))
        {
            setActive(false);
        }

        GUI.EndGroup();
    }

    private void ServerDown(APIRequest request)
    {
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }

    private void PerformLikeLevel(APIRequest request)
    {
    }

    private void PerformCommentLevel(APIRequest request)
    {
    }

    public void showDialog(Dictionary<string, object> data)
    {

    }
}

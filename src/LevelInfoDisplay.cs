/*
 * Draws one level's summary entry with Unity's immediate-mode GUILayout: the title, the owner line
 * and a row of like, dislike and play counts on the left, an arrow image centred vertically on the
 * right, and a separator image underneath. An invisible button is then laid over the whole entry,
 * and a click sends "LevelPressed" with the level to this GameObject, but only while selected is
 * true. The styles are looked up in MenuManager's skin in OnEnable, so DisplayLevelInfo depends on
 * that having run first.
 */
using UnityEngine;

public class LevelInfoDisplay : MonoBehaviour
{
    public Texture2D levelSeparator;
    public Texture2D arrow;
    /// <summary>
    /// Sets the size of the right-hand arrow column; its width is taken off maxWidth to give the
    /// width of the text column.
    /// </summary>
    public ARRect arrowRect;
    public Color likeTextColor = new Color(0, 0.44f, 0);
    public Color dislikeTextColor = Color.red;

    public float maxWidth;

	/// <summary>
	/// Gates the click only: the covering button is still drawn when this is false, but a press
	/// does nothing.
	/// </summary>
	public bool selected;
	
    private GUIStyle levelTitleStyle;
    private GUIStyle levelAuthorStyle;
	private GUIStyle likeStyle;
	private GUIStyle imageStyle;
	private GUIStyle dividerStyle;
	private GUIStyle scrollViewDividerStyle;
	
    void OnEnable()
    {
		scrollViewDividerStyle =  MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
		imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		dividerStyle = MenuManager.Instance.menuSkin.FindStyle("divider");
        levelTitleStyle =  MenuManager.Instance.menuSkin.FindStyle("Title");
        // The author and count styles are copies, so changing their alignment, and the text colour
        // later on, leaves the shared skin styles untouched; the title style is the shared
        // instance and is not modified.
        levelAuthorStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Subtitle"));
        levelAuthorStyle.alignment = TextAnchor.MiddleLeft;
		likeStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Subtitle"));
        likeStyle.alignment = TextAnchor.MiddleLeft;
    }
    	
    public void DisplayLevelInfo(DefaultGameLevel result)
	{
        string levelName = result.LevelName;
        if (string.IsNullOrEmpty(levelName))
        {
            levelName = LocalizationManager.Instance["Core.Level.Untitled"];
        }
		
		// The singular key is used only for exactly one; zero and every other count take the
		// plural.
		string likeLocalized = result.likesCount == 1? LocalizationManager.Instance["App.Like"] : LocalizationManager.Instance["App.Likes"];
		string dislikeLocalized = result.dislikesCount == 1? LocalizationManager.Instance["App.Dislike"] : LocalizationManager.Instance["App.Dislikes"];
		
        float arrowWidth = arrowRect.GetRectAR().width;
        float arrowHeight = arrowRect.GetRectAR().height;
        float listWidth =  maxWidth - arrowWidth;

        string title = LocalizationManager.Instance["App.LevelName.Formatted", levelName, result.Author];
        float titleHeight = levelTitleStyle.CalcHeight(new GUIContent(title), listWidth);

        string author = LocalizationManager.Instance["App.User.OwnedBy.Formatted", levelName, result.Author];
        float authorHeight = levelAuthorStyle.CalcHeight(new GUIContent(author), listWidth);

        string likes = LocalizationManager.Instance["App.Likes.Display.Formatted", result.likesCount, likeLocalized];
        string dislikes = LocalizationManager.Instance["App.Dislikes.Display.Formatted", result.dislikesCount, dislikeLocalized];
        string plays = LocalizationManager.Instance["App.Plays.Display.Formatted", result.downloadCount];
        // The height of the counts row is estimated from the plays text alone, measured at a fifth
        // of the text column width.
        float likeHeight = likeStyle.CalcHeight(new GUIContent(plays), listWidth / 5);
        
        // Each empty box above and below the arrow takes half of the height the text has beyond
        // the arrow, which centres the arrow; for example, text heights 30 + 20 + 20 = 70 with a
        // 30-high arrow give two boxes 20 high.
        float boxHeight = (titleHeight + authorHeight + likeHeight - arrowHeight) / 2;

        GUILayout.BeginVertical (GUILayout.MaxWidth(maxWidth));
            GUILayout.BeginHorizontal();
                GUILayout.BeginVertical(GUILayout.MaxWidth (listWidth));
                    GUILayout.Label(title, levelTitleStyle);
                    GUILayout.BeginHorizontal (); 
                        GUILayout.Label(author, levelAuthorStyle);
                    GUILayout.EndHorizontal();                    
					GUILayout.BeginHorizontal (GUILayout.Width(listWidth)); 
                    
                        // The colour is saved, switched for the likes and dislikes labels, and
                        // then restored, so the plays label and any later user of the style see
                        // the original colour.
                        var c = likeStyle.normal.textColor;
                        likeStyle.normal.textColor = likeTextColor;
                        GUILayout.Label(likes, likeStyle);
                        likeStyle.normal.textColor = dislikeTextColor;
                        GUILayout.Label(dislikes, likeStyle);
                        likeStyle.normal.textColor = c;

                        GUILayout.Label(plays, likeStyle);
                    
					GUILayout.EndHorizontal();                
                GUILayout.EndVertical(); 
                
				GUILayout.BeginVertical(GUILayout.Width(arrowWidth));
                	GUILayout.Box(string.Empty, imageStyle, GUILayout.Height(boxHeight));
					GUILayout.Label(arrow, imageStyle, GUILayout.ExpandWidth (false));
					GUILayout.Box(string.Empty, imageStyle, GUILayout.Height(boxHeight));
				GUILayout.EndVertical();
            GUILayout.EndHorizontal();
			
			GUILayout.Label (levelSeparator, dividerStyle, GUILayout.MaxWidth (maxWidth));
			
		GUILayout.EndVertical(); 
			
		// Called after the outer EndVertical, this returns the rect of the whole entry, so the
		// button covers all of it; it is drawn after the content so that it lies on top.
		Rect lastRect = GUILayoutUtility.GetLastRect();
        if (GUI.Button(lastRect, string.Empty, scrollViewDividerStyle) && selected)
		{
            SendMessage("LevelPressed", result);            
		}
    }
}

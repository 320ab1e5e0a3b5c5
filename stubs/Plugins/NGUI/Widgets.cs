// Stand-in for NGUI's drawable widgets (UIWidget, UILabel, UISprite, UITexture) and UIAtlas/UIPanel: plain data, no drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
}

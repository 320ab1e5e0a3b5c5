/*
 * Lays out an owner preview window with a picture, a title and a description, and holds the
 * account it describes in Owner. On Start every item takes its style from the shared menu skin,
 * and the three items are added to the window in that order. Each OnGUI pass then renders the
 * window, which is the only drawing done here.
 */
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class OwnerPreviewLayout : BaseLayout
{
    public WindowLayoutItem ownerWindow;
    public TextureLayoutItem ownerPic;
    public LabelLayoutItem title;
    public LabelLayoutItem description;
    AccountShortResponse owner;
    public AccountShortResponse Owner
    {
        get
        {
            return owner;
        }
        set
        {
            owner = value;
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    private void Start()
    {
        InitLayoutItems();
    }

    private void OnGUI()
    {
        ownerWindow.Render();
    }

    public override void InitARRects()
    {
    }

    public override void InitStyles()
    {

    }

    public override void InitLayoutItems()
    {
        ownerWindow.InitStyles(MenuManager.Instance.menuSkin);
        ownerPic.InitStyles(MenuManager.Instance.menuSkin);
        title.InitStyles(MenuManager.Instance.menuSkin);
        description.InitStyles(MenuManager.Instance.menuSkin);

        ownerWindow.AddChild(ownerPic);
        ownerWindow.AddChild(title); 
        ownerWindow.AddChild(description);
    }
}

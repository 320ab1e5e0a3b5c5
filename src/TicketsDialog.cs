/*
 * Draws a modal, scrollable list of ticket packs that can be bought in-app, with loading and empty
 * states. Opening the dialog finds the scene's InAppPurchaseScript, hooks Render into the scroll
 * viewer, resolves text and styles, and starts a product fetch unless one is running. Each frame,
 * Render picks the view from the purchase script's state: a spinner while fetching, a zero-state
 * message when there are no products, otherwise rows sorted by price. A buy click asks for
 * confirmation, then starts the purchase and closes the dialog. Closing removes the viewer's
 * render events and posts "TicketDialogClosed".
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using P31.Widgets;

public class TicketsDialog : MonoBehaviour, IDialogRenderer
{
	private InAppPurchaseScript inApp;

	public float rotationSpeed = 1.0f;
    public Texture2D dividerTexture;
	public Texture2D separatorTexture;
	public Texture2D loadingTexture;
	/// <summary>
	/// Spinner angle in degrees; it grows by rotationSpeed on each ShowLoading call and is reset to
	/// 0 by setActive.
	/// </summary>
	private float currentRotation;

	public ScrollViewer viewer = new ScrollViewer();

	public ARRect overlayRect;
	public ARRect dialogRect;
	public ARRect titleRect;
	public ARRect cancelXARRect;
	public ARRect dividerTitleRect;

	public ARRect loadingImageRect;
	public ARRect loadingMessageRect;

	public ARRect resultsARRect;
	public ARRect resultImageARRect;
	public ARRect resultNameARRect;
	public ARRect resultPurchaseARRect;
	public ARRect resultDividerARRect;

	private Rect imageRect;
	private Rect nameRect;
	private Rect purchaseRect;
	private Rect dividerRect;
	private String currentMsg;

	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle titleStyle;
	private GUIStyle cancelXStyle;
	private GUIStyle shopButtonStyle;
	private GUIStyle nameStyle;
	private GUIStyle imageStyle;
	private GUIStyle subtitleStyle;
	private GUIStyle scrollViewDividerStyle;
	private bool dialogActive;
	private int depth;

	public string Title { get; set; }
    public string Loading { get; set; }
    public string Message { get; set; }
	
	public int getDialogId()
	{
		// Fixed id, passed to GUI.Window as the window id in Draw.
		return 300;
	}
	
	public bool isActive()
	{
	       return dialogActive;
	}
	
	/// <summary>
	/// Opening runs Init again, which adds Render to the viewer once more. Closing clears all of
	/// the viewer's render events, so repeated open and close cycles do not stack handlers.
	/// </summary>
	public void setActive(bool active)
	{
		dialogActive = active;

		if( active )
		{
			Init();
		}
		else
		{
			viewer.ClearRenderingEvents();
			MessengerService.Instance.PostMessage( "TicketDialogClosed" );
		}

		currentRotation = 0;
	}
	
	public int getDepth()
	{
		return depth;
	}
	
	public void setDepth(int depth)
	{
		this.depth = depth;
	}

	private void Init()
	{
		// Takes the first InAppPurchaseScript found in the scene. Render and the buy callback both
		// read it through inApp.
		inApp = (InAppPurchaseScript)GameObject.FindObjectOfType(typeof(InAppPurchaseScript));

		viewer.onRenderList += Render;

	    string ticketCurrencyName = LocalizationManager.Instance["App.TicketCurrency"];
        Title = LocalizationManager.Instance["Dialog.Tickets.Title.Formatted", ticketCurrencyName];
        Loading =  LocalizationManager.Instance["App.InAppPurchase.FetchingProducts"];

		InitRects();
		InitSytles();

		// Starts a fetch only when none is in progress, so reopening during a fetch does not start
		// a second one.
		if( !inApp.FetchingProducts ) inApp.Init( false, false );
	}

	private void InitRects()
	{
		// Links each rect to its container, so the dialog, the scroll area and each product row
		// resolve inside their parents.
		dialogRect.parent = overlayRect;
		dividerTitleRect.parent = dialogRect;
		titleRect.parent = dialogRect;
		cancelXARRect.parent = dialogRect;

        loadingImageRect.parent = viewer.scrollARRect;
        loadingMessageRect.parent = viewer.scrollARRect;
		viewer.scrollARRect.parent = dialogRect;
		viewer.scrollViewARRect.parent = viewer.scrollARRect;
		resultsARRect.parent = viewer.scrollARRect;
		resultImageARRect.parent = resultsARRect;
		resultNameARRect.parent = resultsARRect;
		resultPurchaseARRect.parent = resultsARRect;
		resultDividerARRect.parent = resultsARRect;
	}

	private void InitSytles()
	{
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
		// Title and name styles are copies, so changing their alignment does not alter the shared
		// skin styles.
		titleStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextMedium"));
		titleStyle.imagePosition = ImagePosition.TextOnly;
		titleStyle.alignment = TextAnchor.UpperCenter;
		imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
		nameStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
		nameStyle.alignment = TextAnchor.MiddleLeft;
		subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle("Subtitle");
		cancelXStyle = DialogManager.Instance.dialogSkin.FindStyle("CancelXButton");
		shopButtonStyle = MenuManager.Instance.menuSkin.FindStyle("ShopButton");
        scrollViewDividerStyle = DialogManager.Instance.dialogSkin.FindStyle("ScrollViewItem");
	}

	void Update()
	{
			viewer.Update();
	}

    public void Draw()
    {
        // Sets GUI.depth before GUI.Window so the dialog layers at the depth the dialog manager
        // gave it.
        GUI.depth = this.getDepth();

        GUI.Window(this.getDialogId(), overlayRect.GetRectAR(), this.DrawWindow, string.Empty, overlayStyle);
    }

    private void DrawWindow(int id)
    {
        Rect rect = dialogRect.GetRectAR();
        GUI.BeginGroup(rect, dialogStyle);

        GUI.Label(titleRect.GetRectAR(), Title, titleStyle);
        // The cancel X closes through setActive(false), so it clears render events and posts the
        // close message, just like any other close.
        if (GUI.Button(cancelXARRect.GetRectAR(), string.Empty, cancelXStyle))
            setActive(false);
        viewer.Render();

        GUI.EndGroup();
    }

	private void ShowLoading()
	{
		Rect r = loadingImageRect.GetRectAR();
		// Rotates around the centre of the loading rect. GUI.matrix is set back to identity
		// afterwards so the label below is drawn unrotated.
		GUIUtility.RotateAroundPivot(this.currentRotation, new Vector2(r.x + (r.width / 2), r.y + (r.height / 2)));
		GUI.DrawTexture(r, loadingTexture);
		this.currentRotation += this.rotationSpeed;
		GUI.matrix = Matrix4x4.identity;
		
		GUI.Label( loadingMessageRect.GetRectAR(), LocalizationManager.Instance[ "API.Load.ProductSearch" ], subtitleStyle );
	}

	private void ShowZeroStateIAP()
	{
		string noProductsMessage = LocalizationManager.Instance[ "Dialog.Tickets.ZeroState" ];
		GUIStyle stateStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label(noProductsMessage, stateStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
    /// <summary>
    /// Sorts the products by price.
    /// Returns int which shows the comparison between two PurchaseItemData products.
    /// </summary>
    /// <param name="one">One.</param>
    /// <param name="two">Two.</param>
    private int sortProductsByPrice(PurchaseItemData one, PurchaseItemData two)
    {
        float first = 0, second = 0;
        float.TryParse(one.Price, out first);
        float.TryParse(two.Price, out second);

        if(first == second)
        {
            return 0;
        }
        else if(first < second)
        {
            return -1;
        }

        return 1;
    }

	private void DisplayIAPProducts(List<PurchaseItemData> products)
	{
		// Copies the row sub-rects into fields once per call. Every product row uses these sizes.
		imageRect = resultImageARRect.GetRectAR();
		nameRect = resultNameARRect.GetRectAR();
		purchaseRect = resultPurchaseARRect.GetRectAR();
		dividerRect = resultDividerARRect.GetRectAR();

        // Sorts a copy so the purchase script's own list keeps its order.
        List<PurchaseItemData> productCopy = new List<PurchaseItemData>(products);
        productCopy.Sort(sortProductsByPrice);

		foreach( PurchaseItemData product in productCopy )
		{
			// Products granting zero or fewer tickets get no row.
			if( product.Tickets <= 0 )
				continue;

			Valtelor.ImageAsset asset = MenuManager.Instance.caches.GetAsset( "PurchaseItems", product.image.thumbnailURL );

			GUILayout.BeginVertical( GUILayout.Width( viewer.scrollViewARRect.GetRectAR().width ) );

			float nameHeight = this.nameStyle.CalcHeight( new GUIContent( product.Name ), this.nameRect.width );
			// The row height is the tallest of the wrapped name, the image and the buy button.
			// Each column is centred inside it with equal boxes above and below, each (maxHeight -
			// column height) / 2 high. For example, maxHeight 80 and image height 60 give 10 above
			// and 10 below.
			float maxHeight = Mathf.Max( new float[] { nameHeight, imageRect.height, purchaseRect.height } );
			
			GUILayout.BeginHorizontal( GUILayout.Height( maxHeight ) );

			float diffHeight = 0;
			// Image
			diffHeight = ((maxHeight - imageRect.height) / 2);
			GUILayout.BeginVertical( GUILayout.Width( imageRect.width ) );
			GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ), GUILayout.ExpandWidth( false ) );
            GUILayout.Label(asset.GetImage(), imageStyle, GUILayout.Width(imageRect.width), GUILayout.Height(imageRect.height));
			GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ), GUILayout.ExpandWidth( false ) );
			GUILayout.EndVertical();

			diffHeight = ((maxHeight - nameHeight) / 2);
			GUILayout.BeginVertical( GUILayout.Width( nameRect.width ) );
			GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ) );
			GUILayout.Label( product.Name, nameStyle, GUILayout.Width( nameRect.width ) );
			GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ) );
			GUILayout.EndVertical();

			diffHeight = ((maxHeight - purchaseRect.height) / 2);
			GUILayout.BeginVertical( GUILayout.Width( purchaseRect.width ) );

			// A PurchaseLimit of 0 means no limit. Otherwise, once Quantity reaches the limit, the
			// button shows the purchased text and its click is ignored.
			if( product.PurchaseLimit != 0 && product.Quantity >= product.PurchaseLimit )
			{
				GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ));
				GUILayout.Button(LocalizationManager.Instance["App.InAppPurchase.Purchased"], shopButtonStyle, GUILayout.Width(purchaseRect.width), GUILayout.Height(purchaseRect.height));
				GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ) );
			}
			else
			{
				GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ) );
                // A click acts only while viewer.selected is true.
                if(GUILayout.Button(product.Price, shopButtonStyle, GUILayout.Width(purchaseRect.width), 
                                    GUILayout.Height(purchaseRect.height)) && viewer.selected )
                {
						// Copies the loop variable into a local so the confirm callback keeps this
						// row's product.
						PurchaseItemData item = product;
						DialogManager.Instance.ShowConfirm((ok) => {
							if (ok) 
							{
								inApp.PurchaseProduct( item );
								setActive( false );
							}
						}, LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Title"],
					   LocalizationManager.Instance["Dialog.Confirm.InAppPurchase.Message.Formatted",
					   	item.Name, 
						item.Price]);
                }
				GUILayout.Box( string.Empty, GUILayout.Height( diffHeight ) );
			}

			GUILayout.EndVertical();
			
			GUILayout.EndHorizontal();

			GUILayout.Label( separatorTexture, imageStyle );

			GUILayout.EndVertical();

			// GetLastRect returns the rect of the whole row group just closed. The divider style
			// is drawn over it as a button whose result is not used.
			Rect t = GUILayoutUtility.GetLastRect();

		    GUI.Button( t, string.Empty, scrollViewDividerStyle );

		}	
	}

	private void DropDown()
	{
		Rect r = resultsARRect.GetRectAR();

		imageRect.y += r.height;
		nameRect.y += r.height;
		purchaseRect.y += r.height;
		dividerRect.y += r.height;
	}

	private void Render()
	{
			// Loading takes priority. Products are shown only when the fetch is finished and the
			// list is non-null and non-empty.
			if( inApp.FetchingProducts )
				ShowLoading();
			else if( inApp.products == null || inApp.products.Count == 0 )
				ShowZeroStateIAP();
			else
				DisplayIAPProducts(inApp.products);
	}

	public void showDialog(Dictionary<String, object> data) {}
}

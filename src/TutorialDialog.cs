/*
 * Shows a paged tutorial in a dialog, with a scroll viewer for page content, an ad cycler,
 * previous and next buttons, and a confirm button. Opening enables ads in the cycler and turns off
 * other ads through AdDisabler, loads page textures, and shows page 0. Page buttons only record
 * pendingPageNum, and Update moves pageNum to it, resets the scroll and refreshes the current page
 * and title. The viewer calls RenderMessage to lay out the current page's items, with image above,
 * below, beside, alone, or text only. Confirm may disable the tutorial, then closes the dialog and
 * raises onConfirmPressed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using P31.Widgets;

public class TutorialDialog : MonoBehaviour, IDialogRenderer
{
	public ARRect overlayRect;
	public ARRect dialogRect;
	public ARRect dividerRect;
	public ARRect subtitleRect;
	public ARRect buttonRect;
	public ARRect prevRect;
	public ARRect nextRect;

	public ScrollViewer viewer;

	public string buttonText = string.Empty;
	public string prevText = string.Empty;
	public string nextText = string.Empty;

	public Valtelor.AdCycler adCycler;
	public ARRect adRect;

	private string currentMsg;

	private GUIStyle titleStyle;
	private GUIStyle subtitleStyle;
	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle imageStyle;

	private AdDisabler adDisabler;
	
	private bool dialogActive;
	private int depth;
	private string title;
	private string message;

	public Tutorial tutorial { get; set; }
	public Page CurrentPage { get; set; }
	private int PageCount
	{
		// Returns 0 when there is no tutorial or no page list, which hides the next button and
		// stops Update from reading a page.
		get
		{
			if( tutorial == null )
				return 0;
			if( null == tutorial.pages )
				return 0;
			return tutorial.pages.Count;
		}
	}

	private int pendingPageNum = 0;
	public int pageNum = 0;

	public int getDialogId()
	{
		return 302;
	}
	
	public bool isActive()
	{
		return dialogActive;
	}
	
	/// <summary>
	/// The viewer's events are cleared before RenderMessage is added, so reopening never draws a
	/// page twice. Closing drops the tutorial, and Update then skips page handling.
	/// </summary>
	public void setActive(bool active)
	{
		dialogActive = active;
		
		if (active)
		{
			if (!this.adCycler.isEnabled)
				this.adCycler.enable();
			
			Init();

			viewer.ClearRenderingEvents();
			viewer.onRenderList += RenderMessage;
		}
		else
		{
			if (this.adCycler.isEnabled)
				this.adCycler.disable();

			viewer.ClearRenderingEvents();
			tutorial = null;
		}

		// AdDisabler is looked up lazily and is optional. While the dialog is open, ads are
		// disabled through it and enabled again on close.
		if( adDisabler == null )
			adDisabler = GetComponent<AdDisabler>();

		if( adDisabler != null )
		{
			if( active )
				adDisabler.disableAds();
			else 
				adDisabler.enableAds();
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

	public string getTitle()
	{
		return title;
	}
	
	public void setTitle(string title)
	{
		this.title = title;
	}
	
	public string getMessage()
	{
		return message;
	}

	public void setMessage(string message)
	{
		this.message = message;
	}
	
	private void Init()
	{
		dialogRect.parent = overlayRect;
		dividerRect.parent = dialogRect;
		subtitleRect.parent = dialogRect;
		buttonRect.parent = dialogRect;
		nextRect.parent = dialogRect;
		prevRect.parent = dialogRect;
		viewer.scrollARRect.parent = dialogRect;

		// Opening always starts at the top of the scroll area.
		viewer.scrollPosition = Vector2.zero;

		subtitleStyle = new GUIStyle( DialogManager.Instance.dialogSkin.FindStyle("Subtitle") );
		subtitleStyle.alignment = TextAnchor.UpperCenter;
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
		imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
		
		// Only the pending page is reset here. If pageNum was left elsewhere, the next Update
		// moves it back to 0.
		pendingPageNum = 0;

		if( tutorial != null )
		{
			//set texture
			HandleTextures( true );

			// With zero pages there is no current page and no title.
			if (PageCount > 0)
			{
				this.title = tutorial.pages[0].title;
				this.CurrentPage = tutorial.pages[0];
			}
			else
			{
				this.title = string.Empty;
				this.CurrentPage = null;
			}
		}
		else
		{
			// With no tutorial there is nothing to show, so Init closes the dialog again.
			HandleTextures( false );
			setActive( false );
		}
		

	}

	/// <summary>
	/// Only items with an imagePath are affected. Their textures are loaded with Resources.Load or
	/// released and set to null. Items that use remote imageData are left alone.
	/// </summary>
	private void HandleTextures( bool load )
	{
		if( tutorial == null || tutorial.pages == null )
			return;

		foreach( Page p in tutorial.pages )
		{
			foreach( PageItem pi in p.messages )
			{
				if( !string.IsNullOrEmpty( pi.imagePath ) )
				{
					if( load )
					{
						pi.image = Resources.Load( pi.imagePath ) as Texture2D;
					}
					else
					{
                        Resources.UnloadAsset(pi.image);
						pi.image = null;
					}
				}
			}
		}
	}

	public void Draw()
	{
		GUI.depth = this.getDepth();
		GUI.Window(this.getDialogId(), overlayRect.GetRectAR(), this.DrawWindow, string.Empty, overlayStyle);
	}

	private void DrawWindow(int id)
	{
		Rect rect = dialogRect.GetRectAR();
		GUI.BeginGroup(rect, string.Empty, dialogStyle);

		rect = dividerRect.GetRectAR();

		adCycler.Render( adRect.GetRectAR() );

		rect = subtitleRect.GetRectAR();
		GUI.Label(rect, title, subtitleStyle);

		viewer.Render();

		rect = prevRect.GetRectAR();
		// Page turns only set pendingPageNum; Update applies them, so the page never changes
		// mid-draw.
		if( pageNum > 0 && GUI.Button( rect, prevText ) )
		{
			PreviousPage();
		}

		rect = nextRect.GetRectAR();
		if( pageNum + 1 < PageCount && GUI.Button( rect, nextText ) )
		{
			NextPage();
		}

		rect = buttonRect.GetRectAR();
		if (GUI.Button(rect, buttonText))
		{	
			// A positive tutorialId is disabled unless the tutorial's object type is GAME_LEVEL.
			if( tutorial.tutorialId > 0 && tutorial.ObjectType != Valtelor.TicketObjectType.GAME_LEVEL )
				 TutorialContainer.DisableTutorial( tutorial.tutorialId );
			setActive(false);
			adCycler.disable();
			if (null != onConfirmPressed) onConfirmPressed();
				// The handler list is cleared after every confirm press, so each subscriber fires
				// at most once.
				onConfirmPressed = null;
		}
		GUI.EndGroup();
	}
	
	public event Action onConfirmPressed = null;

	private void PreviousPage()
	{
		this.pendingPageNum = pageNum-1;
	}

	private void NextPage()
	{
		// Advances from the pending value, so several clicks before Update each add one.
		this.pendingPageNum = ++pendingPageNum;
	}

	void Update()
	{
		if( tutorial != null )
		{
			if( pendingPageNum != pageNum )
			{
				pageNum = pendingPageNum;
				viewer.scrollPosition = Vector2.zero;
			}

			// The range check keeps an out-of-range pageNum from indexing past the page list.
			if( pageNum < PageCount )
			{
				this.CurrentPage = tutorial.pages[pageNum];
				this.title = CurrentPage.title;
			}
		}

			viewer.Update();
	}

	private void RenderMessage()
	{
		if( CurrentPage == null )
			return;
		foreach( PageItem pi in CurrentPage.messages )
		{
			if( pi != null )
			{
				// The image rect is parented to the dialog only while the item is drawn, then
				// detached so each item's rect does not stay linked.
				pi.imageRect.parent = dialogRect;
				RenderPageItem(pi );
				pi.imageRect.parent = null;
			}

		}

	}

	private void RenderPageItem( PageItem item )
	{
		Rect r = item.imageRect.GetRectAR();
		// The scale is captured before a remote image can resize the rect, so the first frame
		// after it loads still uses the old size.
		Vector2 scale = new Vector2( r.width, r.height );
		
		// Remote images are fetched only for items with no texture and no resource path. The rect
		// becomes half the texture size, so a 512x256 image is shown at 256x128. If GetImage
		// returns null, the fetch is tried again on the next draw.
		if( null == item.image && string.IsNullOrEmpty( item.imagePath ) && null != item.imageData )
		{
			Valtelor.ImageAsset asset = MenuManager.Instance.caches.GetAsset( "TutorialImages", item.imageData.fullURL );
            item.image = asset.GetImage();
			// image dimensions are divided by 2
			if( item.image != null )
			{
				item.imageRect.rect.width = item.image.width / 2;
				item.imageRect.rect.height = item.image.height / 2;
			}

		}
		
		// A position that no case matches draws nothing.
		switch( item.imagePosition )
		{
		case PageItem.ImageLocation.IMAGE_ABOVE:
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			RenderImage( item, scale );
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			RenderText(item.Text, TextAnchor.UpperCenter);
			break;
			
		case PageItem.ImageLocation.IMAGE_BELOW:
			RenderText(item.Text, TextAnchor.UpperCenter);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			RenderImage( item, scale );
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			break;
			
		case PageItem.ImageLocation.IMAGE_ONLY:
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			RenderImage( item, scale );
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			break;
			
		case PageItem.ImageLocation.TEXT_ONLY:
			RenderText(item.Text, TextAnchor.UpperCenter);
			break;
			
		case PageItem.ImageLocation.IMAGE_LEFT:
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			RenderImage( item, scale );
			GUILayout.EndVertical();
			RenderText(item.Text, TextAnchor.MiddleLeft);
			
			GUILayout.EndHorizontal();
			break;
			
		case PageItem.ImageLocation.IMAGE_RIGHT:
			GUILayout.BeginHorizontal();
			RenderText(item.Text, TextAnchor.MiddleRight);
			GUILayout.BeginVertical();
			RenderImage( item, scale );
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			break;
		}
	}

	private void RenderImage( PageItem item, Vector2 scale )
	{
		if( null != item.image )
			GUILayout.Label(item.image, imageStyle, GUILayout.Width( scale.x ), GUILayout.Height( scale.y ), GUILayout.ExpandHeight(true ) );
	}

	private void RenderText( string text, TextAnchor alignment )
	{
		if( !string.IsNullOrEmpty( text ) )
		{
			// The alignment on the shared style is changed only for this label and then restored,
			// so other text keeps UpperCenter.
			TextAnchor oldAlign = subtitleStyle.alignment;
			subtitleStyle.alignment = alignment;
			GUILayout.Label(text, subtitleStyle, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
			subtitleStyle.alignment = oldAlign;
		}
	}
	
	public void showDialog(Dictionary<String, object> data) {}
}

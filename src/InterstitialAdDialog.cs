/*
 * Shows a full-screen interstitial ad through an AdCycler while the dialog is active. Activation
 * asks ValtelorAdManager for the next ad service and picks the presentation from it. The VALTELOR
 * service draws inside an overlay window with a cancel button, while ADMOB, CHARTBOOST, INMOBI and
 * IAD draw the ad directly, with no overlay or cancel button. The dialog closes on the cancel
 * button, on an AdClicked message for the cycler's current ad, or through setActive(false), which
 * also disables the cycler.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MessageListener))]
public class InterstitialAdDialog : MonoBehaviour, IDialogRenderer
{
	public Valtelor.AdCycler adCycler;
	public ARRect overlayRect;
	public ARRect adRect;
	public ARRect cancelRect;
	
	public Texture2D cancelTexture;
	
	private GUIStyle overlayStyle;
	private GUIStyle cancelStyle;
	
	public float cancelButtonDelay;

	private MessageListener listener;
	private bool showCancelButton;
	private bool dialogActive;
	private int depth;
	
	void Start()
	{
		listener = GetComponent<MessageListener>();
		// AdClicked lets a click on the displayed ad close the dialog.
		listener.AddMessageAction("AdClicked", AdClicked);

		if(adCycler != null)
		{
			adCycler.oneAdPerEnable = true;
			adCycler.adType = Valtelor.AdLayoutType.click_full;
			
		}
	}

	public int getDialogId()
	{
		// The same id is used by GUI.Window and by DialogManager's BringWindowToFront.
		return 10001;
	}

	public bool isActive()
	{
		return dialogActive;
	}

	public void setActive(bool active)
	{
		dialogActive = active;
		if(active)
		{
			Init();
		}
		else
		{
			if(adCycler != null)
			{
				adCycler.oneAdPerEnable = true;
				// Cycling is stopped and the cycler disabled, so no ad keeps cycling after the
				// dialog closes.
				adCycler.EnableCycling = false;
				adCycler.disable();
			}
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

	private void Init()
	{
		Valtelor.AdServices nextAdService = ValtelorAdManager.Instance.NextAdService(Valtelor.AdLayoutType.click_full);
		Debug.Log(string.Format("InterstitialAdDialog: Attempting loading of ad service {0}", nextAdService.ToString()));
		
   	    ValtelorAdManager.Instance.NextAdService(Valtelor.AdLayoutType.click_full);
		
		// The chosen service changes only the styles and the cancel button. A service not listed
		// here leaves the styles from the previous activation in place.
		switch(nextAdService)
		{
			case Valtelor.AdServices.VALTELOR:
				InitStyles(false);
				showCancelButton = true;
				// Invoke calls ShowCancelButton after cancelButtonDelay, and it sets the flag to
				// true.
				Invoke("ShowCancelButton", cancelButtonDelay);
				break;
			case Valtelor.AdServices.ADMOB:
				InitStyles(true);
				showCancelButton = false;
				break;
			case Valtelor.AdServices.CHARTBOOST:
				InitStyles(true);
				showCancelButton = false;
				break;
		
			case Valtelor.AdServices.INMOBI:
				InitStyles(true);
				showCancelButton = false;
				break;
			
			case Valtelor.AdServices.IAD:
				InitStyles(true);
				showCancelButton = false;
				break;
			default:
				break;
		}
		
		InitRects();

		if(adCycler != null)
		{
			adCycler.cycleAtStartup = false;
			adCycler.EnableCycling = false;
			adCycler.oneAdPerEnable = true;
			adCycler.adType = Valtelor.AdLayoutType.click_full;
			adCycler.renderSelf = false;
			adCycler.enable();
		}
	}
	
	private void InitStyles(bool noOverlay)
	{
		if(noOverlay)
		{
			// A null overlayStyle makes Draw render the ad directly instead of opening a window.
			overlayStyle = null;
		}
		else
		{
			overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		}

		cancelStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
	}

	private void InitRects()
	{
	}

	public void Draw()
	{
		GUI.depth = getDepth();
		if(overlayStyle != null)
		{
			GUI.Window(getDialogId(), overlayRect.GetRectAR(), DrawWindow, string.Empty, overlayStyle);
		}
		else
		{
			// This branch draws no window and no cancel button, so the dialog closes only on an ad
			// click or an outside setActive(false).
			adCycler.Render(adRect.GetRectAR());
		}
	}

	private void DrawWindow(int id)
	{
		if(showCancelButton)
		{
			if(GUI.Button(cancelRect.GetRectAR(), cancelTexture, cancelStyle))
			{
				setActive(false);
			}
		}

		if(adCycler != null)
		{
			adCycler.Render(adRect.GetRectAR());
		}
	}
	
	public void showDialog(Dictionary<string, object> data)
	{
	}
	
	private void ShowCancelButton()
	{
		showCancelButton = true;
	}

	private void AdClicked(MessageParams message)
	{
		Valtelor.AdWrapper adWrapper = message.GetParameter<Valtelor.AdWrapper>("AdWrapper");
		// Clicks on other ads are ignored; only the cycler's current ad closes this dialog.
		if(adCycler != null && adCycler.CurrentAd == adWrapper)
		{
			//Our ad was clicked
			this.setActive(false);
		}
	}
}

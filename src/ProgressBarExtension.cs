/*
 * Draws a progress bar window with an optional caption. SetProgression sets a clamped target, and
 * Update moves Progress toward it either at once or by timedIncrementAmount per frame. OnGUI draws
 * the filled part by clipping a full-width texture to Progress times the bar width.
 */
using UnityEngine;
using BDFramework;

public class ProgressBarExtension : MonoBehaviour {

	private float targetProgress = 0;
	
	// ===================================================================
	//  Setup the Rects that will be used to render the GUI.
	// ===================================================================
	public ARRect windowRect;
	public Texture underlayProgress;
	public ARRect underlayRect;
	public Texture centerProgress;
	public ARRect progressTextRect;
	public Texture2D TextUnderlay;

	private GUIStyle progressTextStyle;
	private GUIStyle progressBarStyle;
	private GUIStyle windowStyle;
	
	public bool timedIncrement = false;
	public float timedIncrementAmount;
	
	public 	float Progress {get;set;}
	public string ProgressText {get;set;}
	
	// Use this for initialization
	void Start () {
		// Styles are copied from the menu skin so swapping the caption background leaves the
		// skin's ProgressBar style untouched; windowStyle is the skin's own object.
		progressTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("ProgressBar"));
		progressTextStyle.normal.background = TextUnderlay;
		progressBarStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("ProgressBar"));
		windowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
	}
	
	void Update () {
		if (timedIncrement) {
			// The step is per frame, not per second, so the fill speed follows the frame rate.
			Progress = Mathf.Min(targetProgress, Progress + timedIncrementAmount);
		}else{
			Progress = targetProgress;
		}
	}
	
	void OnGUI () {
		GUI.skin = MenuManager.Instance.menuSkin;
		
		GUI.Window (1, windowRect.GetRectAR(), DrawProgress, string.Empty, windowStyle);
	}
	
	void DrawProgress(int id) {
		
		Rect underlayRectAR = underlayRect.GetRectAR();
		
		GUI.BeginGroup(underlayRectAR);
		
		if (underlayProgress != null) {
			GUI.Box(new Rect(0, 0, underlayRectAR.width, underlayRectAR.height), underlayProgress, progressBarStyle);
		}
	
		// The inner group clips to the filled width, e.g. a 300-wide bar at Progress 0.4 shows the
		// first 120 pixels of the full-width texture.
		GUI.BeginGroup(new Rect(0,0, underlayRectAR.width*Progress, underlayRectAR.height));
		
		GUI.Box(new Rect(0, 0, underlayRectAR.width, underlayRectAR.height), centerProgress, progressBarStyle);
		
		GUI.EndGroup();
		
		GUI.EndGroup();
	
		if (ProgressText != null) {
			GUI.Label(progressTextRect.GetRectAR(), ProgressText, progressTextStyle);
		}
	}
	
	public void SetProgression(float progress, string text)
	{
		if (timedIncrement) {
			// Finishes any running fill at the previous target before the new target is set.
			Progress = targetProgress;
		}
		targetProgress = Mathf.Clamp01(progress);
		ProgressText = text;
	}
	
	bool LoadComplete ()
	{
		return Progress >= 1;
	}
}

/*
 * Serves the how-to screen: a video button plays a clip named in names through the PlayVideo
 * player and hides it after the returned duration, a document button opens a page under the app's
 * host, and PlayVideoURL plays a URL through EtceteraContainer with the inspector settings.
 */
using System;
using System.Collections;
using UnityEngine;
using Valtelor;

public class HowToActions : MonoBehaviour
{
	public string[] names;
	
	// don't use this, use EtceteraContainer instead
	public PlayVideo videoPlayer;
	
	public void Awake()
	{
		GameController.SetActiveRecursively(videoPlayer.gameObject, false);	
	}
	
	public void OnClickVideo(string item)
	{
		Debug.Log("OnClickVideo " + item);
		
		int index = 0;
		// The item string is an index into names, e.g. "2" plays names[2]; a non-numeric value
		// returns without playing anything.
		bool worked = Int32.TryParse(item, out index);
		if (!worked) return;
		
		videoPlayer.movieFilename = names[index];
		
		GameController.SetActiveRecursively(videoPlayer.gameObject, true);
		// Play's return value times the hide: the coroutine deactivates the player after that many
		// seconds.
		float duration = videoPlayer.Play();
		StartCoroutine(HideVideoPlayer(duration));
	}
	
	public void OnClickDocument(string name)
	{
		Debug.Log("OnClickDocument " + name);
		ValtelorIO.OpenURL(MenuManager.Instance.AppSettings.HostMachine + "/game/fingerfootball/" + name);
	}
	
	IEnumerator HideVideoPlayer(float duration)
	{
		yield return new WaitForSeconds(duration);
		GameController.SetActiveRecursively(videoPlayer.gameObject, false);
	}
	
	public bool landscape = true;
	public bool portrait;
	public EtceteraAndroid.ScalingMode scaleMode = EtceteraAndroid.ScalingMode.AspectFit;
	public bool showControls;
	public bool closeVideoOnTouch = true;
	
	public string overviewMovieURL;
	public string kickoffsMovieURL;
	public string diceMovieURL;
	public string fieldMovieURL;
	public string runsPassesMovieURL;

	public void PlayVideoURL(string url)
	{
		EtceteraContainer.Instance.PlayMovie(url, showControls, landscape, portrait, scaleMode, closeVideoOnTouch);
	}
	
	public void OnClickBack()
	{
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}
}

using UnityEngine;

/// <summary>
/// Plays a movie from the app's files on the device's movie player; Play returns how long it runs.
/// </summary>
public class PlayVideo : MonoBehaviour
{
	public string movieFilename;
	/// <summary>
	/// Length in seconds of the movies played here.
	/// </summary>
	public float movieLength = 30f;

	public float Play()
	{
		EtceteraContainer.Instance.PlayMovie(movieFilename, true, true, false, EtceteraAndroid.ScalingMode.AspectFit, true);
		return movieLength;
	}
}

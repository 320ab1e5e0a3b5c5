using UnityEngine;

/// <summary>
/// Applies the sound-effects volume of the settings and keeps it in PlayerPrefs "SOUND_VALUE",
/// which the game scenes read.
/// </summary>
public static class VolumeSettings
{
	public static void SetVolume()
	{
		float volume = ApplicationSettings.Instance.VolumeSFX;
		AudioListener.volume = volume;
		if (PlayerPrefs.GetFloat(FFConstants.SOUND_VALUE, 1) != volume)
			PlayerPrefs.SetFloat(FFConstants.SOUND_VALUE, volume);
	}
}

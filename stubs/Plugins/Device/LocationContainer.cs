// Stand-in for the game's location service: the position comes from env vars GAME_LATITUDE/GAME_LONGITUDE (default 0).
using System;
using System.Globalization;
using UnityEngine;

public class LocationContainer : MonoBehaviour
{
	private static LocationContainer instance;

	public static LocationContainer Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("LocationContainer");
				DontDestroyOnLoad(go);
				go.AddComponent<LocationContainer>();
			}
			return instance;
		}
	}

	public float LastLatitude;
	public float LastLongitude;

	void Awake()
	{
		instance = this;
		StartService();
	}

	public void StartService()
	{
		LastLatitude = Read("GAME_LATITUDE");
		LastLongitude = Read("GAME_LONGITUDE");
	}

	/// <summary>Stopping keeps the last known position, as the device does.</summary>
	public void StopService()
	{
	}

	private static float Read(string name)
	{
		float value;
		return float.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}
}

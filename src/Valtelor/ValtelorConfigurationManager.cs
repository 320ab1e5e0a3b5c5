using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valtelor
{
	public interface IMasterConfigurationProcessor
	{
	}

	/// <summary>
	/// The configuration options a factory script gives ValtelorConfigurationManager.
	/// </summary>
	[Serializable]
	public class ValtelorConfigurationSettings
	{
		public bool UpdateOnStartup;
		public float UpdateIntervalSeconds;
		public string LowerAppVersionBrandSupport = string.Empty;
		public string MinAppVersionSupported = string.Empty;
		public bool UseBrandServerConfiguration;
		public bool UseDefaultResourcesConfiguration = true;
		public bool UseDefaultDiscConfiguration;
		public bool UseDefaultServerConfiguration;
	}

	/// <summary>
	/// One configured value: its key, content type (image, string, ...) and value (for images a
	/// URL, mapped to a Resources path when a mapping exists).
	/// </summary>
	public class ConfigOption
	{
		public string key;
		public string contentType;
		public string value;

		public override string ToString()
		{
			return string.Format("{0} ({1}): {2}", key, contentType, value);
		}
	}

	/// <summary>
	/// The app's master configuration: content keys with their selected options. This stand-alone
	/// game uses its default configuration (each key's content from Resources); Init loads it and
	/// raises onMasterConfigurationLoaded every time.
	/// </summary>
	public class ValtelorConfigurationManager : SingletonScript<ValtelorConfigurationManager>, IMasterConfigurationProcessor
	{
		public bool UpdateOnStartup;
		public float UpdateIntervalSeconds;
		public string LowerAppVersionBrandSupport;
		public string MinAppVersionSupported;
		public bool UseBrandServerConfiguration;
		public bool UseDefaultResourcesConfiguration = true;
		public bool UseDefaultDiscConfiguration;
		public bool UseDefaultServerConfiguration;

		public event Action<IMasterConfigurationProcessor> onMasterConfigurationLoaded;
		public event Action<Exception> onMasterConfigurationLoadedException;
		public event Action<string> onMasterConfigurationLoadedFailure;
		public event Action<string> onMasterConfigurationLoadedInvalid;

		private Dictionary<string, ConfigOption> options = new Dictionary<string, ConfigOption>();
		private Dictionary<string, string> urlMap = new Dictionary<string, string>();

		public override void Init()
		{
			base.Init();
			onMasterConfigurationLoaded.SafeFire(this);
		}

		public void SetContentTypeForKey(string key, string contentType)
		{
			options[key] = new ConfigOption { key = key, contentType = contentType, value = string.Empty };
		}

		public void MapLiveURLToResourceURL(string liveURL, string resourceURL)
		{
			urlMap[liveURL] = resourceURL;
		}

		public List<string> GetKeys()
		{
			return new List<string>(options.Keys);
		}

		public string GetSelectedIndexForKey(string key)
		{
			return "0";
		}

		public ConfigOption GetSelectedConfigOptionForKey(string key)
		{
			ConfigOption option;
			options.TryGetValue(key, out option);
			return option;
		}

		/// <summary>
		/// The key's image from Resources ("resources://" paths, or a live URL mapped to one); an
		/// exception in the answer when the key has none, so the caller uses its own default.
		/// </summary>
		public void FetchImageForKey(string key, Action<TextureFetchResponse> callback)
		{
			TextureFetchResponse response = new TextureFetchResponse { Identifier = key };
			ConfigOption option = GetSelectedConfigOptionForKey(key);
			string location = option == null ? null : option.value;
			if (!string.IsNullOrEmpty(location) && urlMap.ContainsKey(location))
				location = urlMap[location];
			if (!string.IsNullOrEmpty(location) && location.StartsWith("resources://"))
				response.Resource = Resources.Load(location.Substring("resources://".Length)) as Texture2D;
			if (response.Resource == null)
				response.Exception = new Exception("No configured image for " + key);
			callback.SafeFire(response);
		}
	}

	/// <summary>
	/// Whether the current challenge (a mission's timed game) was completed.
	/// </summary>
	public class ValtelorChallengeSingleton : SingletonScript<ValtelorChallengeSingleton>
	{
		public bool ChallengeIsCompleted { get; private set; }

		public void SetChallengeValues()
		{
			ChallengeIsCompleted = false;
			SceneLoader.SetGamePlayToChallenge();
		}

		public void ChallengeCompleted()
		{
			ChallengeIsCompleted = true;
		}
	}
}

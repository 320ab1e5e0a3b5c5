using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Valtelor;

/// <summary>
/// The profiles of the accounts used on this device (MenuManager.profiles): the current one, the
/// others by account id, and the messages of the last data sync. Each profile is saved as JSON in
/// PersistentDataPath/Profiles/&lt;accountId&gt;.json.
/// </summary>
public class UserProfiles
{
	public UserProfile currentProfile = new UserProfile();
	public List<MessageData> messageList = new List<MessageData>();
	private Dictionary<int, UserProfile> profiles = new Dictionary<int, UserProfile>();

	/// <summary>
	/// Saves public fields and plain (auto) properties only, leaving out engine objects, so that
	/// properties with side effects are neither read nor written.
	/// </summary>
	private class DataResolver : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			PropertyInfo info = member as PropertyInfo;
			bool plain = info == null || info.DeclaringType.GetField("<" + info.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) != null;
			property.Ignored |= !plain || typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType) || member.IsDefined(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true);
			property.Writable |= plain && info != null;
			return property;
		}
	}

	private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
	{
		ContractResolver = new DataResolver(),
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		NullValueHandling = NullValueHandling.Ignore
	};

	private static string Folder
	{
		get
		{
			return Path.Combine(MenuManager.Instance.PersistentDataPath, "Profiles");
		}
	}

	private static string FileFor(int accountId)
	{
		return Path.Combine(Folder, accountId + ".json");
	}

	public UserProfile getProfile(string accountId)
	{
		int id;
		UserProfile profile = null;
		if (int.TryParse(accountId, out id))
			profiles.TryGetValue(id, out profile);
		return profile;
	}

	/// <summary>
	/// Keeps the profile under its account id. With onlyInfo, a profile already kept for that
	/// account takes the new one's account info (profile, app and friend info) and keeps its content.
	/// </summary>
	public void UpdateProfile(UserProfile profile, bool onlyInfo = false)
	{
		UserProfile existing;
		if (onlyInfo && profiles.TryGetValue(profile.accountId, out existing) && existing != profile)
		{
			existing.username = string.IsNullOrEmpty(profile.username) ? existing.username : profile.username;
			existing.profileInfo = profile.profileInfo ?? existing.profileInfo;
			existing.appInfo = profile.appInfo ?? existing.appInfo;
			existing.friendInfo = profile.friendInfo ?? existing.friendInfo;
			if (currentProfile == profile)
				currentProfile = existing;
			return;
		}
		profiles[profile.accountId] = profile;
	}

	public void SaveProfileToDisk(int accountId)
	{
		UserProfile profile;
		if (!profiles.TryGetValue(accountId, out profile))
			return;
		Directory.CreateDirectory(Folder);
		File.WriteAllText(FileFor(accountId), JsonConvert.SerializeObject(profile, Formatting.Indented, settings));
	}

	public bool LoadProfileFromDisk(int accountId, out UserProfile profile)
	{
		profile = Read(FileFor(accountId));
		return profile != null;
	}

	public IEnumerator LoadProfileFromDisk(int accountId, Action<UserProfile> onLoaded)
	{
		UserProfile profile;
		LoadProfileFromDisk(accountId, out profile);
		yield return null;
		onLoaded.SafeFire(profile);
	}

	/// <summary>
	/// The saved profile of this device's guest account (its username holds the device id).
	/// </summary>
	public bool LoadGuestProfile(out UserProfile profile)
	{
		profile = null;
		if (!Directory.Exists(Folder))
			return false;
		string device = MenuManager.Instance.UniqueDeviceID.ToString().ToLower();
		foreach (string file in Directory.GetFiles(Folder, "*.json"))
		{
			UserProfile saved = Read(file);
			if (saved != null && saved.username != null && saved.username.ToLower().Contains(device))
			{
				profile = saved;
				return true;
			}
		}
		return false;
	}

	private static UserProfile Read(string file)
	{
		if (!File.Exists(file))
			return null;
		try
		{
			return JsonConvert.DeserializeObject<UserProfile>(File.ReadAllText(file), settings);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}
}

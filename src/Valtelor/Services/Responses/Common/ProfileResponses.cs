/*
 * Shapes of the account answers: the full profile with app and friend data and relationship flags,
 * the basic profile fields, a short account form, and a token answer.
 */
using Valtelor.Services.Responses;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// Answer of log-in, sign-up and profile/get: the account, its app data and its friends.
	/// </summary>
	public class ProfileResponse : ValtelorResponse
	{
		public ProfileInfoResponse profileInfo;
		public AppInfoData appInfo;
		public Valtelor.FriendInfoData friendInfo;
		public bool isFriend;
		public bool isFollowing;
		public bool isBlocked;
		public bool isFriendRequested;
		public bool isFriendRequestPending;
		public bool isFlagged;
		public bool isTrusted;
	}

	public class ProfileInfoResponse : ValtelorResponse
	{
		/// <summary>
		/// accountId is an int here but a long in AccountShortResponse.
		/// </summary>
		public int accountId;
		public string username;
		public string display;
		public string locationDisplay;
		public string profileImage;

		public string getUsername()
		{
			return username;
		}

		public string getDisplay()
		{
			return display;
		}

		public string getLocationDisplay()
		{
			return locationDisplay;
		}

		public string getProfileImage()
		{
			return profileImage;
		}
	}

	public class AccountShortResponse
	{
		public long accountId;
		public string display;
		public string profileImage;
		/// <summary>
		/// The loaded picture lives only in memory. The JSON and XML serializers skip it, so it
		/// never round-trips.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore, System.Xml.Serialization.XmlIgnore]
		public UnityEngine.Texture2D displayImage;
	}

	public class TokenResponse : ValtelorResponse
	{
		public string token;

		public string getToken()
		{
			return token;
		}
	}

	public class ApplicationConfigurationResponse
	{
	}
}

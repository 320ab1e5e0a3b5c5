using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Copies the members of one data class into another by name (through JSON), used to turn the
/// server's response classes into the profile's data classes and back.
/// </summary>
public static class DataCopy
{
	public static T To<T>(object from)
	{
		if (from == null)
			return default(T);
		return JToken.FromObject(from).ToObject<T>();
	}
}

/// <summary>
/// The account shown in a profile (from the server's profile info).
/// </summary>
public class ProfileInfoData
{
	public int accountId;
	public string accountType = string.Empty;
	public string username = string.Empty;
	public string display = string.Empty;
	public string locationDisplay = string.Empty;
	public string profileImage = string.Empty;
	public string gender = string.Empty;
	public ContactData contact;

	public class ContactData
	{
		public ContactInfoData contactInfo;
	}

	public class ContactInfoData
	{
		public AddressData address;
	}

	public class AddressData
	{
		public string city = string.Empty;
		public string state = string.Empty;
		public string stateCode = string.Empty;

		public string getCity() { return city ?? string.Empty; }
		public string getState() { return state ?? string.Empty; }
		public string getStateCode() { return stateCode ?? string.Empty; }
	}

	public string getDisplay() { return display ?? string.Empty; }
	public string getGender() { return gender ?? string.Empty; }
	public string getProfileImage() { return profileImage ?? string.Empty; }

	public static explicit operator ProfileInfoData(ProfileInfoResponse response)
	{
		ProfileInfoData data = DataCopy.To<ProfileInfoData>(response);
		if (data != null)
		{
			data.username = response.getUsername();
			data.display = response.getDisplay();
			data.locationDisplay = response.getLocationDisplay();
			data.profileImage = response.getProfileImage();
		}
		return data;
	}
}

/// <summary>
/// The account's standing in the app: tickets, points, rank and the items it can buy.
/// </summary>
public class AppInfoData
{
	public int ticketsAvailable;
	public double points;
	public string rank = string.Empty;
	public List<PurchaseItemData> purchaseItems = new List<PurchaseItemData>();

	public List<PurchaseItemData> GetPurchaseItemsByType(PurchaseType type)
	{
		return purchaseItems.FindAll(item => item.PurchaseType == type);
	}

	/// <summary>
	/// The items of the platform itself (VALTELOR), which are redeemed with coins rather than bought in a
	/// store (ShopMenu's themes).
	/// </summary>
	public List<PurchaseItemData> GetPurchaseItemsForPlatform()
	{
		return GetPurchaseItemsByType(PurchaseType.VALTELOR);
	}
}

/// <summary>
/// Something the account can buy (tickets, packs, themes) or has bought (Quantity).
/// </summary>
public class PurchaseItemData
{
	public int Id;
	public string Name = string.Empty;
	public string Price = string.Empty;
	public string PurchaseCode = string.Empty;
	public int PurchaseLimit;
	public PurchaseType PurchaseType;
	public int Quantity;
	public int Tickets;
	public AssetData image;

	[JsonIgnore] public string name { get { return Name; } }
	[JsonIgnore] public string purchaseCode { get { return PurchaseCode; } }
	[JsonIgnore] public int quantity { get { return Quantity; } }
	[JsonIgnore] public int tickets { get { return Tickets; } }
}

/// <summary>
/// A mission (challenge) the account was invited to: its games, packs and levels.
/// </summary>
public class DefaultMission
{
	public int missionId;
	public string title = string.Empty;
	public string description = string.Empty;
	public bool completed;
	public AssetData icon;
	public AssetData image;
	public AccountShortResponse owner;
	public MissionInviteStatus InviteStatus;
	public List<DefaultGame> games = new List<DefaultGame>();
	public List<Reward> rewards = new List<Reward>();

	public class Reward
	{
		public string redemptionCode = string.Empty;
	}

	public DefaultGame getGameById(int gameId)
	{
		return games.Find(g => g.gameId == gameId);
	}
}

/// <summary>
/// A pack of levels, also used for the account's saved and community levels.
/// </summary>
public class DefaultGamePack
{
	public int packId;
	public string title = string.Empty;
	public string iconLocation = string.Empty;
	public string backgroundLocation = string.Empty;
	public int costToReedeem;
	public bool downloaded;
	public bool completed;
	public bool hasMoreResults;
	public PackType PackType;
	public SequenceType sequenceType;
	public bool ReadyForDeletion;
	public List<DefaultGameLevel> Levels = new List<DefaultGameLevel>();

	public int getLevelCompletedCount()
	{
		return Levels.FindAll(l => l.Completed).Count;
	}

	public void RemoveItemsReadyForDeletion()
	{
		Levels.RemoveAll(l => l.ReadyForDeletion);
	}

	public static explicit operator DefaultGamePack(PackResponse pack)
	{
		DefaultGamePack data = DataCopy.To<DefaultGamePack>(pack);
		if (data != null && pack.gameLevels != null)
			data.Levels = pack.gameLevels.items.ConvertAll(l => (DefaultGameLevel)l);
		return data;
	}
}

/// <summary>
/// An object placed in a level.
/// </summary>
public class DefaultGameLevelObject
{
	public int gameObjectId;
	public bool allocateTickets;
	public bool ReadyForDeletion;

	[JsonIgnore]
	public int GameObjectId
	{
		get { return gameObjectId; }
		set { gameObjectId = value; }
	}

	public DefaultGameLevelObject Copy()
	{
		return (DefaultGameLevelObject)MemberwiseClone();
	}

	public void RemoveItemsReadyForDeletion()
	{
	}

	public static explicit operator DefaultGameLevelObject(GameObjectResponse obj)
	{
		return DataCopy.To<DefaultGameLevelObject>(obj);
	}

	public static explicit operator GameObjectResponse(DefaultGameLevelObject obj)
	{
		return DataCopy.To<GameObjectResponse>(obj);
	}
}

/// <summary>
/// A comment on a level.
/// </summary>
public class Comment
{
	public string comment = string.Empty;
	public string createdDate = string.Empty;
	public AccountShortResponse owner;

	public Comment()
	{
	}

	public Comment(NoteResponse note)
	{
		JsonConvert.PopulateObject(JsonConvert.SerializeObject(note), this);
	}
}

public interface IUserProfileData
{
	string pUserNameStr { get; }
	string pTeamLogoStr { get; }
}

public enum UserStatus
{
	NONE
}

public class UserStatusDelegator
{
	public virtual void userChangedStatusFromTo(UserStatus from, UserStatus to)
	{
	}
}

public enum GAME_TYPE
{
	NONE
}

public enum Sides
{
	NOT_DECIDED,
	LEFT_SIDE,
	RIGHT_SIDE
}

public enum GameModes
{
	GamePlay,
	Shooting,
	Blocking,
	Challenge
}

public static class MissionNode
{
	/// <summary>
	/// The visibility values as levels carry them.
	/// </summary>
	public static class VisibilityEnum
	{
		public const PermissionsVisibility PUBLIC = PermissionsVisibility.PUBLIC;
	}
}

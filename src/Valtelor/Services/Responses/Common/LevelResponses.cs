/*
 * Response shapes for levels: a generic page wrapper with its typed lists, the level itself with
 * its comments, game objects, permissions, scores and tickets, and the small types they nest.
 * Ticket responses and ticket data have no fields, so converting between them keeps only whether a
 * value is null.
 */
using System.Collections.Generic;
using Valtelor.Services.Responses.Games;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// A page of items: {"count", "hasMoreResults", "items": [...]}.
	/// </summary>
	public class ItemListResponse<T>
	{
		public int count;
		public bool hasMoreResults;
		/// <summary>
		/// An object built without items still has an empty list to loop over.
		/// </summary>
		public List<T> items = new List<T>();
	}

	public class GameObjectListResponse : ItemListResponse<GameObjectResponse>
	{
	}

	public class ScoreListResponse : ItemListResponse<ScoreResponse>
	{
	}

	public class TicketListResponse : ItemListResponse<TicketResponse>
	{
	}

	/// <summary>
	/// A game level as the web API sends and receives it.
	/// </summary>
	public class GameLevelResponse
	{
		public int gameLevelId;
		/// <summary>
		/// Typed as object, so it takes whatever JSON value the answer holds for the game type.
		/// </summary>
		public object gameType;
		public string name;
		public string description;
		public string winnerMessage;
		public string difficulty;
		public string gameData;
		public string gameDataSuffix;
		public string authorOverride;
		public string splashTitle;
		public string splashMessage;
		public long likesCount;
		public long dislikesCount;
		public long downloadCount;
		public long commentsCount;
		/// <summary>
		/// Dates here are numbers, while NoteResponse.createdDate is text.
		/// </summary>
		public long updatedDate;
		public long startDate;
		public long endDate;
		public bool locked;
		public bool completed;
		public bool randomizeGameObjects;
		public bool assignMission;
		public bool allocateTickets;
		public bool hasFlagged;
		public bool hasLiked;
		public AccountShortResponse owner;
		public AssetShortResponse image;
		public AssetShortResponse icon;
		public Tutorial tutorial;
		/// <summary>
		/// Lists start empty. Nested single objects such as owner, image and scores stay null until
		/// an answer sets them.
		/// </summary>
		public List<NoteResponse> comments = new List<NoteResponse>();
		public GameObjectListResponse gameObjects;
		public UserPermissionsListResponse userPermissionsList;
		public ScoreListResponse scores;
		public TicketListResponse tickets;

		public string getName()
		{
			return name;
		}

		public string getDescription()
		{
			return description;
		}

		public string getWinnerMessage()
		{
			return winnerMessage;
		}

		public string getDifficulty()
		{
			return difficulty;
		}

		public string getGameDataSuffix()
		{
			return gameDataSuffix;
		}

		/// <summary>
		/// gameData is the only field with a setter method. The other accessors only read.
		/// </summary>
		public void SetGameData(string data)
		{
			gameData = data;
		}
	}

	public class GameObjectResponse
	{
		public int gameObjectId;
	}

	/// <summary>
	/// A comment on a level.
	/// </summary>
	public class NoteResponse
	{
		public string comment;
		public string createdDate;
		public AccountShortResponse owner;
	}

	public class TicketResponse
	{
	}

	public class TicketData
	{
		public static explicit operator TicketData(TicketResponse ticket)
		{
			// Null maps to null, and any ticket maps to a new empty object.
			return ticket == null ? null : new TicketData();
		}

		public static explicit operator TicketResponse(TicketData ticket)
		{
			return ticket == null ? null : new TicketResponse();
		}
	}

	public class PermissionResponse
	{
		public bool read;
	}

	public class UserPermissionsResponse
	{
		/// <summary>
		/// One entry names a single connection or a group, flags whether it is the friend group,
		/// and gives the permissions that apply to it.
		/// </summary>
		public ConnectionResponse connection;
		public ConnectionGroupResponse connectionGroup;
		public bool friendGroup;
		public PermissionResponse permissions;
	}

	/// <summary>
	/// Who may see a level: its visibility, what everyone may do, and what single friends or groups may do.
	/// </summary>
	public class UserPermissionsListResponse
	{
		public string visibility;
		public PermissionResponse publicPermissions;
		public List<UserPermissionsResponse> userPermissions = new List<UserPermissionsResponse>();

		public string getVisibility()
		{
			return visibility;
		}
	}
}

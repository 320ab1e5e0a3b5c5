/*
 * Shapes of the connection answers: one account as seen by the logged-in one, pages of such
 * accounts, groups, and the account's groups with its friend count. Two empty permission types
 * convert into each other and carry only whether a value exists.
 */
using System.Collections.Generic;
using Valtelor.Services.Responses;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// Another account as seen from the logged-in one.
	/// </summary>
	public class ConnectionResponse
	{
		public long connectionId;
		/// <summary>
		/// Account ids arrive as text here, unlike the numeric ids in the profile answers.
		/// </summary>
		public string connectionAccountId;
		public string connectionPendingId;
		public long connectionViewedDate;
		public string display;
		public string profileImage;
		public string locationDisplay;
		public string title;
		public bool isFriend;
		public bool isBlocked;
		public bool isTrusted;
		public bool isFollowing;
		public bool isFriendRequested;
		public bool isFriendRequestPending;

		public string getConnectionAccountId()
		{
			return connectionAccountId;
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

	public class ConnectionListResponse : ValtelorResponse
	{
		public List<ConnectionResponse> connections = new List<ConnectionResponse>();
		public bool hasMoreResults;

		public int getConnectionsCount()
		{
			// Counts 0 when connections has been set to null.
			return connections == null ? 0 : connections.Count;
		}

		public ConnectionResponse getConnection(int index)
		{
			// There is no range check, so an index outside 0..count-1 throws.
			return connections[index];
		}
	}

	public class ConnectionGroupResponse : ValtelorResponse
	{
		public int connectionGroupId;
		public string name;
		public string description;
		public string groupType;
		public string thumbnailURL;
		public int ownerId;
		public GroupPermissions groupPermissions;
		public List<ConnectionResponse> connections = new List<ConnectionResponse>();

		public string getName()
		{
			return name;
		}

		public string getDescription()
		{
			return description;
		}

		public string getGroupType()
		{
			return groupType;
		}

		public int getConnectionsCount()
		{
			return connections == null ? 0 : connections.Count;
		}
	}

	/// <summary>
	/// The account's groups and its number of friends.
	/// </summary>
	public class ConnectionInfoResponse : ValtelorResponse
	{
		public List<ConnectionGroupResponse> groups = new List<ConnectionGroupResponse>();
		public int friendCount;
	}

	public class GroupPermissionsData
	{
		/// <summary>
		/// Null stays null, and anything else becomes a new empty object, since neither type has
		/// fields.
		/// </summary>
		public static explicit operator GroupPermissions(GroupPermissionsData data)
		{
			return data == null ? null : new GroupPermissions();
		}
	}

	public class GroupPermissions
	{
		public static explicit operator GroupPermissionsData(GroupPermissions permissions)
		{
			return permissions == null ? null : new GroupPermissionsData();
		}
	}
}

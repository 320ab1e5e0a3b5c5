using System;
using Valtelor.Services.Responses.Common;

namespace Valtelor
{
	/// <summary>
	/// What a level's audience may do with it.
	/// </summary>
	[Serializable]
	public class PermissionsData
	{
		public bool read;

		public static explicit operator PermissionsData(PermissionResponse response)
		{
			return response == null ? null : new PermissionsData { read = response.read };
		}

		public static explicit operator PermissionResponse(PermissionsData data)
		{
			return data == null ? null : new PermissionResponse { read = data.read };
		}
	}

	/// <summary>
	/// One audience entry of a level: a friend (connection), a group (connectionGroup) or all friends (friendGroup).
	/// An entry whose connectionId is 0 is a group entry.
	/// </summary>
	[Serializable]
	public class UserPermissionsData
	{
		public ConnectionData connection = new ConnectionData();
		public ConnectionGroupData connectionGroup = new ConnectionGroupData();
		public bool friendGroup;
		public PermissionsData permissions = new PermissionsData();

		public static explicit operator UserPermissionsData(UserPermissionsResponse response)
		{
			if (response == null) return null;
			UserPermissionsData data = new UserPermissionsData();
			data.connection = (ConnectionData)response.connection;
			data.connectionGroup = (ConnectionGroupData)response.connectionGroup;
			data.friendGroup = response.friendGroup;
			data.permissions = (PermissionsData)response.permissions ?? new PermissionsData();
			return data;
		}

		public static explicit operator UserPermissionsResponse(UserPermissionsData data)
		{
			if (data == null) return null;
			UserPermissionsResponse response = new UserPermissionsResponse();
			response.connection = (ConnectionResponse)data.connection;
			response.connectionGroup = (ConnectionGroupResponse)data.connectionGroup;
			response.friendGroup = data.friendGroup;
			response.permissions = (PermissionResponse)data.permissions;
			return response;
		}
	}
}

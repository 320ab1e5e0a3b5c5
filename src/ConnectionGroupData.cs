/*
 * Holds a named group of connections for XML serialization and converts it both ways with
 * ConnectionGroupResponse. Each member connection is converted one at a time through the
 * ConnectionData casts, and permissions go through the GroupPermissionsData casts. The group
 * conversion therefore depends on those element conversions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

/// <summary>
/// This serializable class represents a group of connections
/// </summary>
[Serializable]
public class ConnectionGroupData
{
    #region Serializable Fields

    [XmlElement("name", Type = typeof(string))]
    public string name;

    [XmlElement("description", Type = typeof(string))]
    public string description;

    [XmlElement("thumbnailURL", Type = typeof(string))]
    public string thumbnailURL;

    [XmlElement("ownerId", Type = typeof(int))]
    public int ownerId;

    [XmlElement("groupType", Type = typeof(string))]
    public string groupType;

    [XmlElement("groupPermissions", Type = typeof(GroupPermissionsData))]
    public GroupPermissionsData groupPermissions;

    [XmlElement("connectionGroupId", Type = typeof(int))]
    public int connectionGroupId;

    /// <summary>
    /// Initialized to an empty list so the constructor can add converted connections directly, and
    /// a group with none serializes as an empty array.
    /// </summary>
    [XmlArray("connections")]
    public List<ConnectionData> connections = new List<ConnectionData>();

    #endregion Serializable Fields

    public ConnectionGroupData()
    {
    }

    public ConnectionGroupData(ConnectionGroupResponse response)
    {
        // A null response returns early, leaving name, description and the other fields unset and
        // connections as the empty list.
        if (response == null) return;

        this.name = response.getName();
        this.description = response.getDescription();

        // A null connection list on the response leaves this list empty; otherwise items are added
        // in the order received.
        if (response.connections != null)
        {
            foreach (ConnectionResponse connection in response.connections)
            {
                ConnectionData data = (ConnectionData)connection;
                this.connections.Add(data);
            }
        }

        this.thumbnailURL = response.thumbnailURL;
        this.ownerId = response.ownerId;
        this.groupType = response.getGroupType();

        // Without permissions on the response, groupPermissions stays null.
        if (response.groupPermissions != null)
        {
            this.groupPermissions = (GroupPermissionsData)response.groupPermissions;
        }

        this.connectionGroupId = response.connectionGroupId;
    }

    public static explicit operator ConnectionGroupData(ConnectionGroupResponse response)
    {
        return new ConnectionGroupData(response);
    }

    public static explicit operator ConnectionGroupResponse(ConnectionGroupData response)
    {
        ConnectionGroupResponse group = new ConnectionGroupResponse();

        if (response != null)
        {
            group.name = response.name;
            group.description = response.description;

            // The response's connections are assigned only when this list is non-null, and a new
            // list is built so the response does not share this object's list.
            if (response.connections != null)
            {
                var connections = new List<ConnectionResponse>();
                foreach (ConnectionData connection in response.connections)
                {
                    ConnectionResponse item = (ConnectionResponse)connection;
                    connections.Add(item);
                }
                group.connections = connections;
            }

            group.thumbnailURL = response.thumbnailURL;
            group.ownerId = response.ownerId;
            group.groupType = response.groupType;
            group.groupPermissions = (GroupPermissions)response.groupPermissions;
            group.connectionGroupId = response.connectionGroupId;
        }

        return group;
    }
}

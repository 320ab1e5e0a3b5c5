/*
 * Holds one account connection in a form XmlSerializer can write, and converts it both ways with
 * ConnectionResponse through explicit casts. The constructor that takes a response does the
 * inbound copy, and the cast from a response simply calls it. The cast back builds a new response
 * field by field. Ids, dates and flags cross unchanged. Display, profile image and location are
 * read through the response's getter methods on the way in but written straight to its fields on
 * the way out.
 */
using System;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

/// <summary>
/// This serializable class represents a connection to another account
/// </summary>
[Serializable]
public class ConnectionData
{
    #region Serializable Fields

    [XmlElement("display", Type = typeof(string))]
    public string display;

    [XmlElement("profileImage", Type = typeof(string))]
    public string profileImage;

    [XmlElement("connectionId", Type = typeof(long))]
    public long connectionId;

    [XmlElement("connectionAccountId", Type = typeof(string))]
    public string connectionAccountId;

    [XmlElement("connectionPendingId", Type = typeof(string))]
    public string connectionPendingId;

    [XmlElement("connectionViewedDate", Type = typeof(long))]
    public long connectionViewedDate;

    [XmlElement("isFriend", Type = typeof(bool))]
    public bool isFriend;

    [XmlElement("isBlocked", Type = typeof(bool))]
    public bool isBlocked;

    [XmlElement("isTrusted", Type = typeof(bool))]
    public bool isTrusted;

    [XmlElement("isFollowing", Type = typeof(bool))]
    public bool isFollowing;

    [XmlElement("locationDisplay", Type = typeof(string))]
    public string locationDisplay;

    [XmlElement("isFriendRequested", Type = typeof(bool))]
    public bool isFriendRequested;

    [XmlElement("isFriendRequestPending", Type = typeof(bool))]
    public bool isFriendRequestPending;

    [XmlElement("title", Type = typeof(string))]
    public string title;

    #endregion Serializable Fields

    /// <summary>
    /// Parameterless constructor that XmlSerializer needs so it can create an instance before
    /// filling the public fields.
    /// </summary>
    public ConnectionData()
    {
    }

    public ConnectionData(ConnectionResponse response)
    {
        // A null response leaves every field at its default: null strings, zero ids and dates, and
        // false flags. Casting null therefore yields an empty object rather than null.
        if (response == null) return;

        this.connectionId = response.connectionId;
        this.connectionAccountId = response.connectionAccountId;
        this.connectionPendingId = response.connectionPendingId;
        this.connectionViewedDate = response.connectionViewedDate;
        this.display = response.getDisplay();
        this.profileImage = response.getProfileImage();
        this.isFriend = response.isFriend;
        this.isBlocked = response.isBlocked;
        this.isTrusted = response.isTrusted;
        this.isFollowing = response.isFollowing;
        this.locationDisplay = response.getLocationDisplay();
        this.isFriendRequested = response.isFriendRequested;
        this.isFriendRequestPending = response.isFriendRequestPending;
        this.title = response.title;
    }

    /// <summary>
    /// Delegates to the constructor, so casting a null response also gives an empty instance.
    /// </summary>
    public static explicit operator ConnectionData(ConnectionResponse response)
    {
        return new ConnectionData(response);
    }

    public static explicit operator ConnectionResponse(ConnectionData obj)
    {
        ConnectionResponse response = new ConnectionResponse();

        // A null source still returns a fresh, empty ConnectionResponse, so callers never get null
        // back from this cast.
        if (obj != null)
        {
            response.connectionAccountId = obj.connectionAccountId;
            response.connectionId = obj.connectionId;
            response.connectionPendingId = obj.connectionPendingId;
            response.connectionViewedDate = obj.connectionViewedDate;
            response.display = obj.display;
            response.isBlocked = obj.isBlocked;
            response.isFollowing = obj.isFollowing;
            response.isFriend = obj.isFriend;
            response.isFriendRequested = obj.isFriendRequested;
            response.isFriendRequestPending = obj.isFriendRequestPending;
            response.isTrusted = obj.isTrusted;
            response.locationDisplay = obj.locationDisplay;
            response.profileImage = obj.profileImage;
            // The title field is written in this direction and also filled by the constructor
            // from a response, so a round trip from a response keeps the title.
            response.title = obj.title;
        }

        return response;
    }
}

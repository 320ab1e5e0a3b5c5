/*
 * Models one playable level as an XML-serializable object that implements the level and deletion
 * interfaces: its objects, permissions, scores, tickets and comments. The constructor, reached
 * through the explicit cast, turns a GameLevelResponse into a level. The reverse cast builds a
 * fresh response and wraps each list in its list-response type with a count. Level text lives in a
 * private backing field that SetLevelData fills and both data properties read, while assigning
 * levelData hands the text to ValtelorIO.SaveGameLevelData under the current gameLevelId. Deletion
 * takes two steps: objects are flagged through ReadyForDeletion and later pruned by
 * RemoveItemsReadyForDeletion.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using UnityEngine;

/// <summary>
/// This class is used to represent the actual game level including
/// all objects under it.
/// </summary>
[Serializable]
public sealed class DefaultGameLevel : IDeletable, Valtelor.IGameLevel
{
    #region Serializable Fields

    [XmlElement("gameLevelId", Type = typeof(int))]
    public int gameLevelId;

    /// <summary>
    /// These defaults give a level created locally a placeholder name, a locked state and public
    /// visibility until a response or the editor fills them in.
    /// </summary>
    [XmlElement("levelName", Type = typeof(string))]
    public string levelName = "new level";

    [XmlElement("levelDescription", Type = typeof(string))]
    [HideInInspector]
    public string levelDescription = string.Empty;

    [XmlElement("winnerMessage", Type = typeof(string))]
    [HideInInspector]
    public string winnerMessage = string.Empty;

    [XmlElement("author", Type = typeof(string))]
    public string author = string.Empty;

    [XmlArray("gameObjects")]
    [XmlArrayItem(typeof(DefaultGameLevelObject))]
    public List<DefaultGameLevelObject> gameObjects = new List<DefaultGameLevelObject>();

    [XmlElement("locked", Type = typeof(bool))]
    public bool locked = true;

    /// <summary>
    /// Starts as an empty array, not null, so code reading the comments of a new level can iterate
    /// without a check; the constructor replaces it with a new array.
    /// </summary>
    [XmlArray("comments")]
    [XmlArrayItem(typeof(Comment))]
    [HideInInspector]
    public Comment[] comments = new Comment[0];

    /// <summary>
    /// Stored as text so it serializes as a plain string; the Visibility property parses it into
    /// PermissionsVisibility.
    /// </summary>
    [XmlElement("visibility", Type = typeof(string))]
    [HideInInspector]
    public string visibility = "PUBLIC";

    [XmlArray("permissions")]
    [XmlArrayItem(typeof(UserPermissionsData))]
    [HideInInspector]
    public List<UserPermissionsData> permissions = new List<UserPermissionsData>();

    /// <summary>
    /// Starts as a new instance, so a level created locally has public permissions to convert in
    /// the reverse cast.
    /// </summary>
    [XmlElement("publicPermissions", Type = typeof(PermissionsData))]
    [HideInInspector]
    public PermissionsData publicPermissions = new PermissionsData();

    // This is used if a developer wishes to display a name other than those associated with their account.
    [XmlElement("authorOverride", Type = typeof(string))]
    public string authorOverride = string.Empty;

    [XmlArrayItem(typeof(ScoreData))]
    [XmlArray("scores")]
    [HideInInspector]
    public List<ScoreData> scores = new List<ScoreData>();

    [XmlArray("tickets")]
    [XmlArrayItem(typeof(TicketData))]
    [HideInInspector]
    public List<TicketData> tickets = new List<TicketData>();

    #endregion Serializable Fields

    #region Constructors

    public DefaultGameLevel()
    {
    }

    /// <summary>
    /// Expects a non-null level whose owner and comments are set, since both are read directly.
    /// </summary>
    public DefaultGameLevel(GameLevelResponse level)
    {
        // gameLevelId is assigned before levelData further down because the levelData setter saves
        // the text under the current gameLevelId.
        this.gameLevelId = level.gameLevelId;
        this.levelName = level.getName();
        this.levelDescription = level.getDescription();
        this.winnerMessage = level.getWinnerMessage();
        this.levelDifficulty = level.getDifficulty();
        this.likesCount = level.likesCount;
        this.dislikesCount = level.dislikesCount;
        this.author = level.owner.display;
        this.levelData = level.gameData;
        this.locked = level.locked;
        this.completed = level.completed;
        this.randomize = level.randomizeGameObjects;
        this.downloadCount = level.downloadCount;
        this.commentsCount = level.commentsCount;

        // Each NoteResponse becomes a Comment; they are collected in a list and then turned into
        // an array to match the field type.
        var commentList = new List<Comment>();
        foreach (NoteResponse note in level.comments)
        {
            commentList.Add(new Comment(note));
        }
        this.comments = commentList.ToArray();

        this.owner = level.owner;
        this.image = (AssetData)level.image;
        this.icon = (AssetData)level.icon;
        this.authorOverride = level.authorOverride;

        this.updatedDate = level.updatedDate;
        this.startDate = level.startDate;
        this.endDate = level.endDate;

        this.splashTitle = level.splashTitle;
        this.splashText = level.splashMessage;
        this.hasFlagged = level.hasFlagged;
        this.hasLiked = level.hasLiked;

        this.gameDataSuffix = level.getGameDataSuffix();

        // Objects, scores and tickets are each read from a list wrapper; a missing wrapper or
        // missing items leaves the matching list empty.
        if (level.gameObjects != null && level.gameObjects.items != null)
        {
            foreach (GameObjectResponse obj in level.gameObjects.items)
            {
                DefaultGameLevelObject target = (DefaultGameLevelObject)obj;
                this.gameObjects.Add(target);
            }
        }

        // Visibility, public permissions and per-user permissions come only from
        // userPermissionsList. Without it they keep their defaults: PUBLIC, a new PermissionsData
        // and an empty list.
        if (level.userPermissionsList != null)
        {
            this.visibility = level.userPermissionsList.getVisibility();
            this.publicPermissions = (PermissionsData)level.userPermissionsList.publicPermissions;

            foreach (UserPermissionsResponse permission in level.userPermissionsList.userPermissions)
            {
                UserPermissionsData userPermission = (UserPermissionsData)permission;
                this.permissions.Add(userPermission);
            }
        }

        if (level.scores != null && level.scores.items != null)
        {
            foreach (ScoreResponse score in level.scores.items)
            {
                ScoreData datum = (ScoreData)score;
                this.scores.Add(datum);
            }
        }

        if (level.tickets != null && level.tickets.items != null)
        {
            foreach (TicketResponse ticket in level.tickets.items)
            {
                var level_ticket = (TicketData) ticket;
                this.tickets.Add(level_ticket);
            }
        }

        // allocateTickets is copied whether or not any tickets were listed.
        this.allocateTickets = level.allocateTickets;

        // A tutorial with a null or empty name is treated as absent, and tutorial stays null.
        if (level.tutorial != null && !string.IsNullOrEmpty(level.tutorial.name)) 
        {

            this.tutorial = (Tutorial)level.tutorial;
        }
    }

    #endregion Constructors

    #region Private Fields

    /// <summary>
    /// Backing store for the level text; only SetLevelData writes it, and both levelData and
    /// LevelData read it.
    /// </summary>
    private string _levelData;

    #endregion Private Fields

    /// <summary>
    /// Reading returns the text last given to SetLevelData. Assigning instead passes the value to
    /// ValtelorIO.SaveGameLevelData, keyed by the current gameLevelId.
    /// </summary>
    [HideInInspector]
    [XmlElement("levelData", Type = typeof(string))]
    public string levelData
    {
        get
        {
            return _levelData;
        }
        set
        {
            ValtelorIO.SaveGameLevelData(this.gameLevelId, value);
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public PermissionsVisibility Visibility
    {
        // Parsing ignores case, so "public" and "PUBLIC" both match. A null string, or one that
        // matches no member, makes Enum.Parse throw rather than return a default.
        get
        {
            return (PermissionsVisibility)System.Enum.Parse( typeof(PermissionsVisibility), this.visibility, true );
        }
        set
        {
            this.visibility = value.ToString();
        }
    }

    [XmlElement("levelDifficulty", Type = typeof(string))]
    [HideInInspector]
    public string levelDifficulty;

    [XmlElement("likesCount", Type = typeof(long))]
    [HideInInspector]
    public long likesCount;

    [XmlElement("dislikesCount", Type = typeof(long))]
    [HideInInspector]
    public long dislikesCount;

    /// <summary>
    /// Unlike levelData, assigning here stores the text in memory through SetLevelData and triggers
    /// no save.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public string LevelData
    {
        get
        {
            return _levelData;
        }
        set
        {
            this.SetLevelData(value);
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public int GameLevelId
    {
        get
        {
            return this.gameLevelId;
        }
        set
        {
            this.gameLevelId = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public string LevelName
    {
        get
        {
            return this.levelName;
        }
        set
        {
            this.levelName = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public string LevelDescription
    {
        get
        {
            return this.levelDescription;
        }
        set
        {
            this.levelDescription = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public string WinnerMessage
    {
        get
        {
            return this.winnerMessage;
        }
        set
        {
            this.winnerMessage = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public string LevelDifficulty
    {
        get
        {
            return this.levelDifficulty;
        }
        set
        {
            this.levelDifficulty = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public long LikesCount
    {
        get
        {
            return this.likesCount;
        }
        set
        {
            this.likesCount = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public long DislikesCount
    {
        get
        {
            return this.dislikesCount;
        }
        set
        {
            this.dislikesCount = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public string Author
    {
        get
        {
            return this.author;
        }
        set
        {
            this.author = value;
        }
    }

    /// <summary>
    /// Setting this swaps the whole list reference; Copy relies on that to give the clone its own
    /// list.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public List<DefaultGameLevelObject> GameObjects
    {
        get
        {
            return this.gameObjects;
        }
        set
        {
            this.gameObjects = value;
        }
    }

    /// <summary>
    /// Kept out of the XML; ConvertAssetToData copies its text into levelData.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    [HideInInspector]
    public TextAsset levelAsset;

    [System.Xml.Serialization.XmlIgnore]
    public TextAsset LevelAsset
    {
        get
        {
            return this.levelAsset;
        }
        set
        {
            this.levelAsset = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public bool Locked
    {
        get
        {
            return this.locked;
        }
        set
        {
            this.locked = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public bool Completed
    {
        get
        {
            return this.completed;
        }
        set
        {
            this.completed = value;
        }
    }

    [XmlElement("completed", Type = typeof(bool))]
    public bool completed;

    [XmlElement("randomize", Type = typeof(bool))]
    public bool randomize;

    [HideInInspector]
    [XmlElement("downloadCount", Type = typeof(long))]
    public long downloadCount;

    [XmlElement("commentCount", Type = typeof(long))]
    [HideInInspector]
    public long commentsCount;

    [HideInInspector]
    [XmlElement("hasFlagged", Type = typeof(bool))]
    public bool hasFlagged;

    [HideInInspector]
    [XmlElement("hasLiked", Type = typeof(bool))]
    public bool hasLiked;

    [XmlElement("splashTitle", Type = typeof(string))]
    [HideInInspector]
    public string splashTitle;

    [HideInInspector]
    [XmlElement("splashText", Type = typeof(string))]
    public string splashText;

    [System.Xml.Serialization.XmlIgnore]
    public string SplashTitle
    {
        get
        {
            return this.splashTitle;
        }
        set
        {
            this.splashTitle = value;
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public string SplashText
    {
        get
        {
            return this.splashText;
        }
        set
        {
            this.splashText = value;
        }
    }

    /// <summary>
    /// Not serialized; only the cast to GameLevelResponse reads it, copying it into the response's
    /// assignMission.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    [HideInInspector]
    public bool assignMission = false;

    [HideInInspector]
    [XmlElement("image", Type = typeof(AssetData))]
    public AssetData image;

    [HideInInspector]
    [XmlElement("icon", Type = typeof(AssetData))]
    public AssetData icon;


    [HideInInspector]
    [XmlElement("updatedDate", Type = typeof(long))]
    public long updatedDate;

    [HideInInspector]
    [XmlElement("startDate", Type = typeof(long))]
    public long startDate;

    [HideInInspector]
    [XmlElement("endDate", Type = typeof(long))]
    public long endDate;

    [System.Xml.Serialization.XmlIgnore]
    [HideInInspector]
    public byte[] displayImageData;

    [System.Xml.Serialization.XmlIgnore]
    [HideInInspector]
    public Texture2D displayImage;

    /// <summary>
    /// Kept as the response type itself, so the constructor stores the same owner object it reads
    /// the author's display name from.
    /// </summary>
    [XmlElement("owner", Type = typeof(AccountShortResponse))]
    public AccountShortResponse owner;

    [XmlElement("allocateTickets", typeof(bool))]
    public bool allocateTickets;

    /// <summary>
    /// Serialized deletion flag; setting it through ReadyForDeletion also logs when it becomes
    /// true.
    /// </summary>
    [HideInInspector]
    [XmlElement("readyForDeletion", typeof(bool))]
    public bool readyForDeletion = false;

    [System.Xml.Serialization.XmlIgnore]
    [HideInInspector]
    public Tutorial tutorial;

    [XmlElement("gameDataSuffix", typeof(string))]
    public string gameDataSuffix;

    [System.Xml.Serialization.XmlIgnore]
    public string GameDataSuffix
    {
        get
        {
            // A null or empty stored suffix reads as xml, so the response built by the cast always
            // carries a non-empty suffix; the field itself keeps its raw value.
            if (string.IsNullOrEmpty( this.gameDataSuffix ))
            {
                return "xml";
            }
            return this.gameDataSuffix;
        }
        set
        {
            this.gameDataSuffix = value;
        }
    }

    #region Public Methods

    /// <summary>
    /// This method handles converting the {TextAsset} data into the static data type
    /// </summary>
    /// <returns>
    /// Boolean: indicating whether or not the operation was successful
    /// </returns>
    public bool ConvertAssetToData()
    {
        // With no asset loaded the method returns false and leaves the level data untouched.
        // Otherwise the asset text goes through the levelData setter and the method returns true.
        if (this.levelAsset != null)
        {
            this.levelData = this.levelAsset.text.ToString();
            return true;
        }
        else
        {
            return false;
        }
    }

    public DefaultGameLevel Copy()
    {
        // MemberwiseClone gives a shallow copy, so the object list is replaced with a copy of each
        // object. Comments, permissions, scores, tickets, owner, image and icon are still shared
        // with the original.
        DefaultGameLevel levelCopy = (DefaultGameLevel)MemberwiseClone();
        levelCopy.GameObjects = new List<DefaultGameLevelObject>();
        foreach (var levelObject in this.GameObjects)
        {
            levelCopy.GameObjects.Add(levelObject.Copy());
        }

        return levelCopy;
    }

    public void shuffleGameObjects()
    {
        // Moves a random remaining object into a new list until none are left, then puts them all
        // back. With three objects the draws come from the ranges 0..2, 0..1 and 0..0, so every
        // object moves exactly once and the count is unchanged.
        System.Random rand = new System.Random();
        List<DefaultGameLevelObject> shuffle = new List<DefaultGameLevelObject>();

        while (this.gameObjects.Count != 0)
        {
            int index = rand.Next(0, this.gameObjects.Count);
            shuffle.Add(this.gameObjects[index]);
            this.gameObjects.RemoveAt(index);
        }

        this.gameObjects.AddRange(shuffle);
    }

    public DefaultGameLevelObject getLevelObjectById(int id)
    {
        // Linear search that returns the first object whose GameObjectId matches, or null when
        // none does.
        foreach (var gameObject in this.gameObjects)
        {
            if (gameObject.GameObjectId == id)
            {
                return gameObject;
            }
        }

        return null;
    }

    public void addLevelObject(DefaultGameLevelObject levelObject)
    {
        // Objects are unique by GameObjectId: adding one whose id is already present does nothing,
        // even if it is a different instance.
        var existingObject = this.getLevelObjectById(levelObject.GameObjectId);
        if (existingObject == null)
        {
            this.gameObjects.Add(levelObject);
        }
    }

    public void removeLevelObject(DefaultGameLevelObject levelObject)
    {
        // Removes the stored object with the same id, which need not be the instance passed in; an
        // unknown id is ignored.
        var existingObject = this.getLevelObjectById(levelObject.GameObjectId);
        if (existingObject != null)
        {
            this.gameObjects.Remove(existingObject);
        }
    }

    public void SetLevelData(string data)
    {
        _levelData = data;
    }

    public void RemoveItemsReadyForDeletion()
    {
        // Flagged objects are removed first, each one's id is logged, and only the remaining
        // objects are then asked to prune their own flagged items. Children of a removed object
        // are therefore never visited.
        gameObjects.RemoveAll(obj =>
        {
            if (obj.ReadyForDeletion)
            {
                Debug.Log(String.Format("Game Object: {0} has been deleted!", obj.GameObjectId));
                return true;
            }
            else
            {
                return false;
            }
        }
        );

        foreach (DefaultGameLevelObject obj in gameObjects)
        {
            obj.RemoveItemsReadyForDeletion();
        }
    }

    [System.Xml.Serialization.XmlIgnore]
    public bool ReadyForDeletion
    {
        get
        {
            return readyForDeletion;
        }
        set
        {
            // Only setting the flag to true is logged; clearing it is silent.
            if (value)
            {

                Debug.Log(String.Format("Level: {0} is scheduled for deletion", this.LevelName));
            }
            readyForDeletion = value;
        }
    }

    #endregion Public Methods

    #region IResponseConverter Methods

    /// <summary>
    /// Same as calling the constructor, with the same requirement for a non-null level.
    /// </summary>
    public static explicit operator DefaultGameLevel(GameLevelResponse level)
    {
        return new DefaultGameLevel(level);
    }

    public static explicit operator GameLevelResponse(DefaultGameLevel level)
    {
        // Builds a new response from scratch. The game type is not stored on the level and is
        // taken from MenuManager's app settings, so MenuManager.Instance must exist when this cast
        // runs.
        GameLevelResponse retLevel = new GameLevelResponse();

        retLevel.gameLevelId = level.GameLevelId;
        retLevel.gameType = MenuManager.Instance.AppSettings.GameType;
        retLevel.name = level.LevelName;
        retLevel.description = level.LevelDescription;
        retLevel.winnerMessage = level.WinnerMessage;
        retLevel.difficulty = level.LevelDifficulty;
        retLevel.likesCount = level.LikesCount;
        retLevel.dislikesCount = level.DislikesCount;
        // Reads levelData, which returns the text last stored by SetLevelData.
        retLevel.SetGameData(level.levelData);
        retLevel.locked = level.Locked;
        retLevel.completed = level.Completed;
        retLevel.randomizeGameObjects = level.randomize;
        retLevel.image = (AssetShortResponse)level.image;

        retLevel.assignMission = level.assignMission;

        // Uses the property, so an empty suffix goes out as xml.
        retLevel.gameDataSuffix = level.GameDataSuffix;

        var gameObjects = new List<GameObjectResponse>();
        foreach (DefaultGameLevelObject gameObj in level.gameObjects)
        {
            GameObjectResponse item = (GameObjectResponse)gameObj;
            gameObjects.Add(item);
        }
        // Each list is wrapped in its list response with count set to the number of items copied;
        // for example, five level objects give five items and a count of 5.
        retLevel.gameObjects = new GameObjectListResponse();
        retLevel.gameObjects.items = gameObjects;
        retLevel.gameObjects.count = gameObjects.Count;

        // Visibility is sent as the raw string rather than through the Visibility property, so no
        // enum parsing happens here.
        retLevel.userPermissionsList = new UserPermissionsListResponse();
        retLevel.userPermissionsList.visibility = level.visibility;
        retLevel.userPermissionsList.publicPermissions = (PermissionResponse)level.publicPermissions;

        var permissions = new List<UserPermissionsResponse>();
        foreach (UserPermissionsData user in level.permissions)
        {
            UserPermissionsResponse item = (UserPermissionsResponse)user;
            permissions.Add(item);
        }
        retLevel.userPermissionsList.userPermissions = permissions;

        var scores = new List<ScoreResponse>();
        foreach (ScoreData score in level.scores)
        {
            ScoreResponse item = (ScoreResponse)score;
            scores.Add(item);
        }

        retLevel.scores = new ScoreListResponse();
        retLevel.scores.items = scores;
        retLevel.scores.count = scores.Count;

        var tickets = new List<TicketResponse>();
        foreach (TicketData ticket in level.tickets)
        {
            var item = (TicketResponse) ticket;
            tickets.Add(item);
        }

        retLevel.tickets = new TicketListResponse();
        retLevel.tickets.items = tickets;
        retLevel.tickets.count = tickets.Count;

        return retLevel;
    }

    #endregion IResponseConverter Methods
}

/*
 * Builds a POST to the versioned consumer/connection/add endpoint and requires a valid identifier.
 * The constructor sets only the connection account id, which is 0 in the no-argument form. The
 * connection, pending and group ids and the trusted, blocked and following flags are left for the
 * caller to set before sending.
 */
namespace Valtelor
{
    public class ConnectionAddRequest : APIRequest
    {
        public ConnectionAddRequest() :
            this(0L)
        {
        }

        public ConnectionAddRequest(long connectionAccountId) :
            base(RequestType.None)
        {
            ConnectionAccountId = connectionAccountId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/connection/add", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
        }
		
        #region Request Fields

        /// <summary>
        /// ConnectionId has no constructor parameter and no DefaultValue mark.
        /// </summary>
        [FieldData("connectionId")]
		[Optional]
        public long ConnectionId { get; set; }

        /// <summary>
        /// Its IgnoreOnValues value, 0L, is also what the no-argument constructor passes in.
        /// </summary>
        [FieldData("connectionAccountId")]
        [Optional]
        [IgnoreOnValues(0L)]
        [DefaultValue(0L)]
        public long ConnectionAccountId { get; set; }

        [FieldData("pendingId")]
        [Optional]
        [IgnoreOnValues((string) null)]
        public long PendingId { get; set; }

        [FieldData("groupId")]
        [Optional]
        [IgnoreOnValues((string) null)]
        public long GroupId { get; set; }

        [FieldData("isTrusted")]
        [Optional]
        [IgnoreOnValues((string) null)]
        public bool IsTrusted { get; set; }

        [FieldData("isBlocked")]
        [Optional]
        [IgnoreOnValues((string)null)]
        public bool IsBlocked { get; set; }

        [FieldData("isFollowing")]
        [Optional]
        [IgnoreOnValues((string)null)]
        public bool IsFollowing { get; set; }

        #endregion
    }
}

/*
 * Defines the friend actions as one POST request type whose path ends in the action word each
 * subclass passes. For example, accept goes to consumer/connection/friend/accept. The target
 * account and the notify flag travel as its fields.
 */
namespace Valtelor
{
	/// <summary>
	/// A friend action on another account: consumer/connection/friend/{action}.
	/// </summary>
	public abstract class FriendActionRequest : APIRequest
	{
		readonly string action;

		protected FriendActionRequest(long accountId, string action)
			: base(RequestType.None)
		{
			ConnectionAccountId = accountId;
			this.action = action;
		}

		public override void Initialize ()
		{
			// The base setup runs first, so the path and flags set here replace whatever it sets.
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/connection/friend/{1}", API_VERSION, action);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[Required]
		[FieldData("connectionAccountId")]
		[FieldRequiresValidation(0L)]
		public long ConnectionAccountId { get; set; }

		/// <summary>
		/// Whether the other account is told (a push/notice).
		/// </summary>
		[FieldData("notifyFriend")]
		[Optional]
		[DefaultValue(true)]
		public bool NotifyFriend { get; set; }
	}

	public class RequestFriendRequest : FriendActionRequest
	{
		public RequestFriendRequest(long accountId) : base(accountId, "request") {}
	}

	public class AcceptFriendRequest : FriendActionRequest
	{
		public AcceptFriendRequest(long accountId) : base(accountId, "accept") {}
	}

	public class RejectFriendRequest : FriendActionRequest
	{
		public RejectFriendRequest(long accountId) : base(accountId, "reject") {}
	}

	public class RemoveFriendRequest : FriendActionRequest
	{
		public RemoveFriendRequest(long accountId) : base(accountId, "remove") {}
	}
}

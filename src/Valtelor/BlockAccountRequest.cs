/*
 * Builds a POST to the versioned block/account endpoint that sets the block flag for one account
 * and needs a valid identifier. The no-argument constructor uses account id 0, and the
 * one-argument form does not set the flag at all.
 */
namespace Valtelor
{
    public class BlockAccountRequest : APIRequest
    {
        public BlockAccountRequest() :
            this(0L)
        {
        }

        public BlockAccountRequest(long accountId) :
            base(RequestType.None)
        {
            AccountIdBeingBlocked = accountId;
        }

        public BlockAccountRequest(long accountId, bool block) :
            base(RequestType.None)
        {
            AccountIdBeingBlocked = accountId;
            BlockFlagValue = block;
        }


        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/block/account", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
        }
		
        #region Request Fields

        [FieldData("accountIdBeingBlocked")]
        [Required]
        public long AccountIdBeingBlocked { get; set; }

        [FieldData("blockFlagValue")]
		[Required]
		[DefaultValue(true)]
        public bool BlockFlagValue { get; set; }

        /// <summary>
        /// Controls whether the blocked account is also removed from groups. None of the
        /// constructors set it.
        /// </summary>
        [FieldData("removeFromGroupsIfBlocked")]
		[Required]
		[DefaultValue(false)]
        public bool RemoveFromGroupsIfBlocked {get;set;}

        #endregion
    }
}

namespace Valtelor
{
	/// <summary>
	/// Spends or grants tickets for an object (a pack, an in-app item...). Answers a ProfileResponse
	/// when ReturnProfileResponse is set, else an AppResponse.
	/// </summary>
	public class TicketUpdateRequest : APIRequest
	{
		public TicketUpdateRequest()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/ticket/update", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[Required]
		[FieldData("actionType")]
		public TicketActionType ActionType { get; set; }

		[Required]
		[FieldData("objectId")]
		public int ObjectId { get; set; }

		[Required]
		[FieldData("objectType")]
		public TicketObjectType ObjectType { get; set; }

		[FieldData("purchaseType")]
		[Optional]
		public PurchaseType PurchaseType { get; set; }

		[FieldData("returnProfileResponse")]
		[Optional]
		[DefaultValue(false)]
		public bool ReturnProfileResponse { get; set; }

		[FieldData("count")]
		[Optional]
		[DefaultValue(1)]
		public int Count { get; set; }
	}
}

namespace Valtelor
{
	/// <summary>
	/// Registers this device's iOS push token; an empty token with IsActive false withdraws it.
	/// </summary>
	public class RegisterApnsTokenRequest : APIRequest
	{
		public RegisterApnsTokenRequest()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/apns/register", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[Required]
		[FieldData("app")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string App { get; set; }

		[Required]
		[FieldData("token")]
		[DefaultValue("")]
		public string Token { get; set; }

		[FieldData("isActive")]
		[Optional]
		[DefaultValue(true)]
		public bool IsActive { get; set; }
	}
}

namespace Valtelor
{
	/// <summary>
	/// Creates an account. Like LoginRequestEncoded, the password is sent as Base64 of the value
	/// plus the app's key; the location goes as the base latitude/longitude fields.
	/// </summary>
	public class SignupFullNameRequestEncoded : APIRequest
	{
		string _pass = string.Empty;

		public SignupFullNameRequestEncoded()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/signup", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[Required]
		[FieldData("name")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string Name { get; set; }

		[Required]
		[FieldData("email")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string Email { get; set; }

		/// <summary>
		/// Reads back encoded, as it is sent.
		/// </summary>
		[Required]
		[FieldData("password")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string Password
		{
			get
			{
				byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(_pass + APIHandler.Instance.ValtelorYek());
				return System.Convert.ToBase64String(encbuff);
			}
			set
			{
				_pass = value;
			}
		}

		[FieldData("appVersion")]
		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		public string AppVersion { get; set; }
	}
}

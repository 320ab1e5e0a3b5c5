/*
 * A POST to consumer/notification/register carrying the device's push token and the push service
 * type, both marked required.
 */
namespace Valtelor
{
	/// <summary>
	/// Registers this device's push token (PushType "GCM" on Android).
	/// </summary>
	public class RegisterNotificationTokenRequest : APIRequest
	{
		public RegisterNotificationTokenRequest()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/notification/register", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[Required]
		[FieldData("token")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string Token { get; set; }

		[Required]
		[FieldData("pushType")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string PushType { get; set; }
	}
}

/*
 * Logs a consumer in by sending the username, password and app name in plain form as a POST to the
 * versioned login endpoint.
 */
using UnityEngine;


using Valtelor.Services.Requests;
using Valtelor.Services.Responses;
using Valtelor.Services.Exceptions;

using Newtonsoft.Json;

namespace Valtelor
{
	public class LoginRequest : APIRequest
	{
		public LoginRequest()
			: base(RequestType.None)
		{}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/login", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		/// <summary>
		/// All three fields are Required, and each lists null and the empty string as the values
		/// FieldRequiresValidation checks against.
		/// </summary>
		[Required]
		[FieldData("username")]
		[FieldRequiresValidation(new object[]{null,""})]
		public string Username { get; set; }
		
		[Required]
		[FieldData("password")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string Password { get; set; }
		
		[Required]
		[FieldData("app")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string AppName { get; set; }
	}
}

/*
 * Logs a consumer in through the validate endpoint. The username and password are read out
 * encoded: each is joined with a value from APIHandler and Base64-encoded on every read. The plain
 * text stays in private fields, reachable only through the Get...Unencoded methods. Profile
 * filters added through AddFilter become a comma-separated ResponseFilters in PrepareRequest.
 */
using UnityEngine;

using System.Collections.Generic;
using System.ComponentModel;

using Valtelor.Services.Requests;
using Valtelor.Services.Responses;
using Valtelor.Services.Exceptions;

using Newtonsoft.Json;

namespace Valtelor
{
	public class LoginRequestEncoded : APIRequest
	{
		/// <summary>
		/// Plain text as set by the caller; the property getters never return these directly.
		/// </summary>
		string _username = string.Empty;
		string _pass = string.Empty;
		
		/// <summary>
		/// Filter names collected by AddFilter until PrepareRequest joins them.
		/// </summary>
		List<string> FilterList = new List<string>();

		public LoginRequestEncoded()
			: base(RequestType.None)
		{}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/login/validate", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		/// <summary>
		/// This will accessorily encode the entered string.  Use GetUsernameUnencoded if you need
		/// the unencoded string.
		/// </summary>
		/// <value>The username.</value>
		[Required]
		[FieldData("username")]
		[FieldRequiresValidation(new object[]{null,""})]
		public string Username
		{ 
			get
			{
				// The string from APIHandler.Instance.ValtelorYek() is appended, then the UTF-8
				// bytes are Base64-encoded. For example, a stored "ab" with an appended "c" gives
				// bytes 61 62 63 and returns "YWJj". The value is recomputed on each read.
				string temp = _username + APIHandler.Instance.ValtelorYek();
				byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(temp);
				return System.Convert.ToBase64String(encbuff);
			}
			set
			{
				_username = value;
			}
		}
		
		/// <summary>
		/// This will accessorily encode the entered string.  Use GetPasswordUnencoded if you need
		/// the unencoded string.
		/// </summary>
		/// <value>The password.</value>
		[Required]
		[FieldData("password")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string Password 
		{ 
			get
			{
				// The same encoding as Username: the appended value, then UTF-8 and Base64,
				// recomputed on each read of the property.
				string temp = _pass + APIHandler.Instance.ValtelorYek();
				byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(temp);
				string encrypted = System.Convert.ToBase64String(encbuff);
				return encrypted;
			}
			set
			{
				_pass = value;
			}
		}
		
		[Required]
		[FieldData("app")]
		[FieldRequiresValidation(new object[]{null, ""})]
		public string AppName { get; set; }
		
		#region ADD PARAMS

		/// <summary>
		/// Should we return the profile response/item after loging in?
		/// </summary>
		[FieldData("returnProfile")]
		[DefaultValue(true)]
		[Optional]
		public bool returnProfile { get; set; }

		[FieldData("responseFilters")]
		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		public string ResponseFilters { get; set; }

		#endregion
		
		public override void PrepareRequest ()
		{
			// Filters are joined only when some were added, so a ResponseFilters set directly by
			// the caller survives when the list is empty. Two filters A and B become "A,B".
			if(FilterList.Count > 0)
			{
				ResponseFilters = string.Join(",", FilterList.ToArray());
			}
			
			base.PrepareRequest ();
		}
		
		public void AddFilter(ProfileFilters filter)
		{
			FilterList.Add(filter.ToString());
		}
		
		public string GetUsernameUnencoded()
		{
			return _username;
		}
		
		public string GetPasswordUnencoded()
		{
			return _pass;
		}
	}
}

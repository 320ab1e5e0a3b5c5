/*
 * Logs in with a Facebook token through a POST to the versioned facebook login endpoint. It sends
 * the app name, an age restriction, whether to return the profile, and optional response filters.
 * Filters added through AddFilter are joined into ResponseFilters when PrepareRequest runs, so
 * they must be added beforehand.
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
	public class LoginWFacebookRequest : APIRequest
	{
		public LoginWFacebookRequest()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/facebook/login", API_VERSION);
			// AppName is taken from APIHandler's settings on every Initialize, so any value
			// assigned before Initialize runs is replaced.
			AppName = APIHandler.Instance.AppSettings.AppName;
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		[Required]
		[FieldData("token")]
		[FieldRequiresValidation(new object[]{null,""})]
		public string Token { get; set; }

		#region ADD PARAMS
        /// <summary>
        /// Optional: Defaults to the app settings of the API handler
        /// </summary>
        /// <value>The name of the app.</value>
		[Optional]
		[FieldData("app")]
		[FieldRequiresValidation(new object[] {null,""})]
		public string AppName { get; set; }
		
		/// <summary>
		/// Optional: The age restriction for new accounts
		/// </summary>
		/// <value>The age restriction.</value>
		[Optional]
		[FieldData("ageRestriction")]
		[DefaultValue(0)]
		public int AgeRestriction { get; set; }
		
		/// <summary>
		/// Optional: Should we return the profile response/item after loging in?
		/// </summary>
		[FieldData("returnProfile")]
		[DefaultValue(true)]
		[Optional]
		public bool ReturnProfile { get; set; }

		[FieldData("responseFilters")]
		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		public string ResponseFilters { get; set; }

		#endregion
		
		public override void PrepareRequest ()
		{
			// With no added filters, ResponseFilters is left as the caller set it. Otherwise the
			// filter names are comma-joined, for example A and B become "A,B", before the base
			// preparation.
			if(FilterList.Count > 0)
			{
				ResponseFilters = string.Join(",", FilterList.ToArray());
			}
			
			base.PrepareRequest ();
		}
		
		/// <summary>
		/// Filter names gathered by AddFilter in call order; duplicates are kept.
		/// </summary>
		List<string> FilterList = new List<string>();
		
		public void AddFilter(ProfileFilters filter)
		{
			FilterList.Add(filter.ToString());
		}
	}
}

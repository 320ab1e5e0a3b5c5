/*
 * Fetches a consumer profile, chosen by connection account id or email, through a POST to the
 * versioned profile get endpoint. Response filters added through AddFilter are comma-joined into
 * ResponseFilters in PrepareRequest. With no filters and ResponseFilters left empty, that field is
 * tagged to be ignored.
 */
using System.ComponentModel;
using System.Collections.Generic;

using Valtelor.Services.Requests;

namespace Valtelor
{
	public class ProfileRequest : APIRequest
	{
		/// <summary>
		/// Id 0 is listed in IgnoreOnValues, so the parameterless form sends no
		/// connectionAccountId.
		/// </summary>
		public ProfileRequest()
			: this(0)
		{}

		public ProfileRequest(long accountId)
			: base (RequestType.None)
		{
			ConnectionAccountId = accountId;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/profile/get", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		#region ADD PARAMS

		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null,""})]
		[FieldData("connectionAccountEmail")]
		[Optional]
		public string ConnectionAccountEmail { get; set; }
		
		[Optional]
		[DefaultValue(0L)]
		[IgnoreOnValues(new object[]{0L})]
		[FieldData("connectionAccountId")]
		public long ConnectionAccountId { get; set; }

		/// <summary>
		/// Leave this blank if you want to include ALL profile data
		/// </summary>
		/// <value>The response filters.</value>
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("responseFilters")]
		[Optional]
		[DefaultValue("")]
		public string ResponseFilters { get; set; }
		#endregion
		
		List<string> FilterList = new List<string>();
		
		#region Helpers
		public override void PrepareRequest ()
		{
			// With filters present they replace ResponseFilters, so two filters A and B become
			// "A,B". Otherwise the caller's value stays.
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
		#endregion
	}
}

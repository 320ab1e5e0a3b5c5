/*
 * Edits the consumer's profile through a POST to the versioned profile edit endpoint. It carries
 * names, gender, age, visibility flags, location and response filters. String fields are tagged to
 * be ignored at null or empty. The numeric and boolean fields mostly carry no DefaultValue or
 * IgnoreOnValues at all. Profile filters added through AddFilter are comma-joined into
 * ResponseFilters in PrepareRequest, so they must be added before it runs.
 */
using UnityEngine;

using System.ComponentModel;

using System.Collections.Generic;

using Valtelor.Services.Requests;

namespace Valtelor
{
	public class ProfileEditRequest : APIRequest
	{
		public ProfileEditRequest()
			: base (RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/profile/edit", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		#region ADD PARAMS

		/// <summary>
		/// AssetId has neither DefaultValue nor IgnoreOnValues, unlike the asset id in the group
		/// request.
		/// </summary>
		[FieldData("assetId")]
		[Optional]
		public long AssetId { get; set; }

		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null,""})]
		[FieldData("name")]
		public string Name { get; set; }

		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null,""})]
		[FieldData("prefixName")]
		[Optional]
		public string PrefixName { get; set; }

		[Optional]
		[IgnoreOnValues(new object[]{null,""})]
		[FieldData("firstName")]
		[DefaultValue("")]
		public string FirstName { get; set; }

		[IgnoreOnValues(new object[]{null,""})]
		[FieldData("middleName")]
		[Optional]
		[DefaultValue("")]
		public string MiddleName { get; set; }

		[FieldData("lastName")]
		[Optional]
		[IgnoreOnValues(new object[]{null,""})]
		[DefaultValue("")]
		public string LastName { get; set; }

		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("suffixName")]
		[Optional]
		public string SuffixName { get; set; }

		/// <summary>
		/// Either Male, Female, Other or Blank for default
		/// </summary>
		/// <value>The gender.</value>
		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null,""})]
		[FieldData("gender")]
		public string Gender { get; set; }

		/// <summary>
		/// Age has no IgnoreOnValues rule, so 0 is not listed as a value to leave out.
		/// </summary>
		[FieldData("age")]
		[Optional]
		public int Age { get; set; }

		/// <summary>
		/// The visibility and location flags below carry only FieldData and Optional, with no
		/// default or ignore rule.
		/// </summary>
		[FieldData("makeProfileInfoPublic")]
		[Optional]
		public bool MakeProfileInfoPublic { get; set; }

		[Optional]
		[FieldData("makeGameInfoPublic")]
		public bool MakeGameInfoPublic { get; set; }

		[FieldData("makeFriendsInfoPublic")]
		[Optional]
		public bool MakeFriendsInfoPublic { get; set; }

		/// <summary>
		/// OPTIONAL. Must be passed with latitude and longitude
		/// </summary>
		/// <value>The street address.</value>
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("streetAddress")]
		[Optional]
		public string StreetAddress { get; set; }

		/// <summary>
		/// This will take precedence over the lat/long if it is passed instead
		/// </summary>
		/// <value>The zip code.</value>
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("zipcode")]
		[Optional]
		[DefaultValue("")]
		public string ZipCode { get; set; }

		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("responseFilters")]
		public string ResponseFilters { get; set; }
		
		[FieldData("showAsZipcode")]
		[Optional]
		public bool ShowAsZipcode { get; set; }

		[FieldData("showExactLocation")]
		[Optional]
		public bool ShowExactLocation { get; set; }

		[Optional]
		[FieldData("showOthersExactLocation")]
		public bool ShowOthersExactLocation { get; set; }
		
		/// <summary>
		/// The coordinates are doubles with no ignore rule; the summaries above tie the street
		/// address to them and give the zip code precedence.
		/// </summary>
		[FieldData("latitude")]
		[Optional]
		public double latitude { get; set; }
		
		[Optional]
		[FieldData("longitude")]
		public double longitude { get; set; }
		#endregion
		
		/// <summary>
		/// Filter names from AddFilter, kept in call order with duplicates.
		/// </summary>
		List<string> FilterList = new List<string>();

		#region Helpers
		public override void PrepareRequest ()
		{
			// Joining happens only when filters were added, so a directly set ResponseFilters
			// survives an empty list. Filters A and B become "A,B".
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

/*
 * Asks the versioned challenge get endpoint for missions, optionally limited to the user's
 * audiences or to those added since a value. It can also ask for ads, paged by AdStart and
 * AdLimit. Initialize fills the app version from MenuManager's settings after the base setup.
 */
using System.ComponentModel;

using Valtelor.Services.Requests;

namespace Valtelor
{
	public class MissionUpdateRequest : APIRequest
	{
		public MissionUpdateRequest()
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/challenge/get", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
			// AppVersion is overwritten on every Initialize, so a value set before Initialize runs
			// is replaced.
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
		}
		
		#region ADD PARAMS
		/// <summary>
		/// The boolean and long filters are tagged to be ignored at false or 0L. The ad paging
		/// fields carry no such rule.
		/// </summary>
		[FieldData("appVersion")]
		[Optional]
		[IgnoreOnValues(new object[]{null, ""})]
		[DefaultValue(null)]
		public string AppVersion { get; set; }
		
		/// <summary>
		/// Do you want to return only missions assigned to the user's audiences (common for promotions).
		/// </summary>
		/// <value><c>true</c> if use audience; otherwise, <c>false</c>.</value>
		[FieldData("useAudience")]
		[IgnoreOnValues(new object[]{false})]
		[DefaultValue(false)]
		[Optional]
		public bool UseAudience { get; set; }
		
		/// <summary>
		/// Only return missions added since this value.
		/// </summary>
		/// <value>The missions added since.</value>
		[FieldData("addedSince")]
		[IgnoreOnValues(new object[]{0L})]
		[DefaultValue(0L)]
		[Optional]
		public long MissionsAddedSince { get; set; }

		/// <summary>
		/// Should we also return ads? (deprecated - please use FindAdsRequest)
		/// </summary>
		/// <value>The include ads.</value>
		[FieldData("adInclude")]
		[IgnoreOnValues(new object[]{false})]
		[DefaultValue(false)]
		[Optional]
		public bool IncludeAds { get; set; }

		/// <summary>
		/// The index of the first ad to return.
		/// </summary>
		/// <value>The ad start.</value>
		[FieldData("adStart")]
		[Optional]
		[DefaultValue(0)]
		public int AdStart { get; set; }
		
		/// <summary>
		/// How many ads do you want to return?
		/// </summary>
		/// <value>The ad limit.</value>
		[FieldData("adLimit")]
		[DefaultValue(10)]
		[Optional]
		public int AdLimit { get; set; }
		#endregion
	}
}

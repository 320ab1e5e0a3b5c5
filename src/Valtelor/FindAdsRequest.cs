/*
 * Builds a POST to the versioned mission find endpoint that pages through ads and filters them by
 * app, device and suffix. Initialize sets the endpoint and app version. When the caller left both
 * device fields unset, it also fills them from Unity's SystemInfo and the build flags. Suffixes
 * added through AddSuffixTypes wait in SuffixList until Validate merges them into Suffix, so they
 * must be added before Validate runs.
 */
using UnityEngine;

using System.Collections.Generic;
using System.ComponentModel;

using Valtelor.Services.Requests;
using Valtelor.Services.Requests.Attributes;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Responses.Ads;
using Valtelor.Services.Exceptions;

using Newtonsoft.Json;

namespace Valtelor
{
	public class FindAdsRequest : APIRequest
	{
		public FindAdsRequest()
		{}
		
		/// <summary>
		/// The base setup runs first, so the endpoint, flags and app version assigned after it win
		/// over anything the base leaves in those properties.
		/// </summary>
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/mission/find", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			
			// Device info is derived only when both fields are null or empty. A caller who set
			// either one keeps it, and SetDeviceInfo is skipped entirely.
			if(string.IsNullOrEmpty(Device) && string.IsNullOrEmpty(DeviceVersion))
			{
				SetDeviceInfo();
			}
		}
		
		/// <summary>
		/// Sets up the device name and the operating system version.
		/// </summary>
		void SetDeviceInfo()
		{	
			string version = SystemInfo.operatingSystem;
			
			string[] chunks = version.Split(new string[]{" "}, System.StringSplitOptions.None);
			if(chunks.IsNull())
				Debug.Log("Operating system could not be split in AdsFindRequest::SetDeviceInfo");
			// The third space-separated token is taken as the OS version, so a string split into
			// "X", "Y", "Z", "W" yields "Z". With fewer than three tokens the version becomes the
			// empty string.
			string osVersionNumber = chunks.Length > 2 ? chunks[2] : string.Empty;

			// The device name rests only on the Amazon build flag; every other build is reported
			// as Android, whatever the actual platform.
			if(APIHandler.Instance.AppSettings.AmazonBuild)
			{
				Device = "Amazon";
			}
			else
			{
				Device = "Android";
			}
			
			DeviceVersion = osVersionNumber;
		}
		
		/// <summary>
		/// Gets the service pack entry of the split operating system string.
		/// </summary>
		/// <returns>0 if the split has fewer than five entries, otherwise the fifth entry</returns>
		/// <param name="split">The main split.</param>
		string GetWindowsServicePack(string[] split)
		{
			string result = "0";
			if(split.Length >= 5)
				result = split[4];
			
			return result;
		}

		#region ADD PARAMS
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("appVersion")]
		[DefaultValue("")]
		[Optional]
		public string AppVersion { get; set; }
		
		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("suffix")]
		public string Suffix { get; set; }
		
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
        [FieldData("device")]
        [Optional]
        public string Device { get; set; }

		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
        [FieldData("deviceVersion")]
        [Optional]
        public string DeviceVersion { get; set; }
		
		[FieldData("start")]
		[IgnoreOnValues(new object[]{0})]
		[DefaultValue(0)]
		[Optional]
		public int AdStart { get; set; }

		/// <summary>
		/// Unlike AdStart, AdLimit has no IgnoreOnValues attribute, so no limit value is listed as
		/// one to leave out.
		/// </summary>
		[DefaultValue(5)]
		[FieldData("limit")]
		[Optional]
		public int AdLimit { get; set; }

		[FieldData("deviceIdentifier")]
		[DefaultValue(-1L)]
		[IgnoreOnValues(new object[]{-1L})]
		[Optional]
		public long DeviceIdentifier { get; set; }

		[DefaultValue(false)]
		[FieldData("includeGameData")]
		[Optional]
		public bool IncludeGameData { get; set; }

		[FieldData("includeAudiences")]
		[DefaultValue(false)]
		[Optional]
		public bool IncludeAudiences { get; set; }

		/// <summary>
		/// Should we randomize all of the missions found in the database, or list them from first to last.
		/// </summary>
		[FieldData("randomize")]
		[DefaultValue(true)]
		[Optional]
		public bool Randomize { get; set; }

		/// <summary>
		/// Should we return only Media Book missions?
		/// </summary>
		[FieldData("targetedAdsOnly")]
		[DefaultValue(false)]
		[Optional]
		public bool TargetedAdsOnly { get; set; }
		#endregion
		
		#region Helpers
		/// <summary>
		/// Collects suffix names from AddSuffixTypes; Validate folds them into Suffix.
		/// </summary>
		List<string> SuffixList = new List<string>();
		
		public override bool Validate ()
		{
			// ListToString gets both the current Suffix and the collected list. Its result
			// replaces Suffix before the base validation checks the fields.
			Suffix = ListToString(Suffix, ref SuffixList);
			
			return base.Validate ();
		}
		
		public void AddSuffixTypes(params GameDataSuffix[] types)
		{
			AddParamsToList(ref SuffixList, types);
		}
		#endregion
	}
}

/*
 * Two request types report usage analytics to the same usage endpoint: AnalyticRequest carries a
 * tag from the AnalyticDefinedTags enum, CustomeAnalyticRequest a free-form string tag plus
 * optional achievement increment and error message fields. Both save offline into the Analytics
 * folder. Each Initialize fills app identity from MenuManager settings, the last known position
 * from LocationContainer and device data from Unity's SystemInfo, and stamps a client time only
 * when none was set. Their GetTimestamp methods are identical and return UTC milliseconds since
 * the Unix epoch, so both types put events on one time scale.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using P31RestKit;
using UnityEngine;

namespace Valtelor
{
	public class AnalyticRequest : APIRequest
	{
		/// <summary>
		/// Defaults the tag to App_Started when no tag is given.
		/// </summary>
		public AnalyticRequest() : this(AnalyticDefinedTags.App_Started)
		{
			
		}

		/// <summary>
		/// Only stores the tag and the offline folder; the endpoint, app data and device details
		/// wait for Initialize, which overwrites the fields it assigns, while Tag and a nonzero
		/// ClientTime are kept.
		/// </summary>
		public AnalyticRequest(AnalyticDefinedTags tag) : base(RequestType.ANALYTICS)
		{
			Tag = tag;
			// Names the folder used for offline storage; SaveOffline itself is only switched on
			// later, in Initialize.
			OfflineFolder = "Analytics";
		}

		public override void Initialize()
		{
			base.Initialize();
			
			// Both request types in this file post to this same usage path; only the tag type and
			// the extra fields differ.
			API = string.Format("/api/{0}/analytics/usage", API_VERSION);
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			AppID = (int) MenuManager.Instance.AppSettings.AppID;
			AppName = MenuManager.Instance.AppSettings.AppName;

			// Copies the last position held by LocationContainer at the moment Initialize runs.
			Latitude = LocationContainer.Instance.LastLatitude;
			Longitude = LocationContainer.Instance.LastLongitude;


			// A nonzero ClientTime set before Initialize is kept; only zero is replaced with the
			// current UTC time in milliseconds, and zero is also the value listed in
			// IgnoreOnValues for this field.
			if (ClientTime == 0)
			{
				ClientTime = GetTimestamp();
			}

			string model = string.Empty;
			model = SystemInfo.deviceModel;
			string[] split = model.Split(new string[] { " " }, 1, StringSplitOptions.RemoveEmptyEntries);
			Device = split[0];
			// DeviceType and DeviceOS are read from Unity's SystemInfo on every Initialize,
			// replacing earlier values.
			DeviceType = SystemInfo.deviceType;
			DeviceOS = SystemInfo.operatingSystem;
			
			RequiresValidIdentifier = true;
			// Turns on offline saving for this request, into the Analytics folder set in the
			// constructor.
			SaveOffline = true;

			IsPost = true;
		}

		/// <summary>
		/// Tag
		/// </summary>
		[FieldData("tag")]
		[Required]// required
		[RequiresSecondarValidation("CustomID", -9223372036854775808L,
			AnalyticDefinedTags.Comments_Viewed,
			AnalyticDefinedTags.Delete_Level_Flag,
			AnalyticDefinedTags.Delete_Level_Flag_Success, 
			AnalyticDefinedTags.Delete_Level_Flag_Failed, 
			AnalyticDefinedTags.Download_Pack,
			AnalyticDefinedTags.Download_Pack_Success, 
			AnalyticDefinedTags.Download_Pack_Failed,
			AnalyticDefinedTags.Flag_Level, 
			AnalyticDefinedTags.Flag_Level_Success, 
			AnalyticDefinedTags.Flag_Level_Failed,
			AnalyticDefinedTags.Group_Previewed,
			AnalyticDefinedTags.Level_Played,
			AnalyticDefinedTags.Level_Quit,
			AnalyticDefinedTags.Level_Published,
			AnalyticDefinedTags.Level_Saved,
			AnalyticDefinedTags.Level_Liked,
			AnalyticDefinedTags.Level_Disliked,
			AnalyticDefinedTags.Level_Completed,
			AnalyticDefinedTags.Level_Previewed,
			AnalyticDefinedTags.Level_Shared_FB,
			AnalyticDefinedTags.Mission_Accepted,
			AnalyticDefinedTags.Mission_Played,
			AnalyticDefinedTags.Mission_Resumed,
			AnalyticDefinedTags.Mission_Quit,
			AnalyticDefinedTags.Mission_Liked,
			AnalyticDefinedTags.Mission_Disliked,	
			AnalyticDefinedTags.Mission_Completed,
			AnalyticDefinedTags.Mission_Previewed,
			AnalyticDefinedTags.Mission_Comments_Viewed,	
			AnalyticDefinedTags.Mission_Deactivated,
			AnalyticDefinedTags.Pack_Chosen, 
			AnalyticDefinedTags.Purchase_Item,
			AnalyticDefinedTags.Purchase_Item_Success, 
			AnalyticDefinedTags.Purchase_Item_Failed, 
			AnalyticDefinedTags.Purchase_Tickets, 
			AnalyticDefinedTags.Purchase_Tickets_Success,
			AnalyticDefinedTags.Purchase_Tickets_Failed, 
			AnalyticDefinedTags.Purchase_Pack, 
			AnalyticDefinedTags.Purchase_Pack_Success,
			AnalyticDefinedTags.Purchase_Pack_Failed,
			AnalyticDefinedTags.TheirProfile_Friends_Viewed,
			AnalyticDefinedTags.TheirProfile_Friends_Searched,
			AnalyticDefinedTags.TheirProfile_Levels_Viewed,
			AnalyticDefinedTags.TheirProfile_Levels_Searched,
			AnalyticDefinedTags.TheirProfile_Viewed)]
		public AnalyticDefinedTags Tag { get; set; }

		/// <summary>
		/// Required
		/// </summary>
		[FieldData("applicationId")]
		[DefaultValue(0)]
		[Required]
		[FieldRequiresValidation(0, 1)]
		public long AppID { get; set; }

		/// <summary>
		/// Required - Application Version Number
		/// </summary>
		[FieldData("appVersion")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string AppVersion { get; set; }

		/// <summary>
		/// Required - Application Name
		/// </summary>
		[FieldData("appName")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string AppName { get; set; }

		/// <summary>
		/// Initialize assigns SystemInfo.deviceType here, so the Unknown default remains only when
		/// Unity itself reports Unknown.
		/// </summary>
		[FieldData("deviceType")]
		[DefaultValue(DeviceType.Unknown)]
		[IgnoreOnValues(DeviceType.Unknown)]
		[Optional]
		public DeviceType DeviceType { get; set; }

		/// <summary>
		/// Required - Device
		/// </summary>
		[FieldData("device")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string Device { get; set; }

		/// <summary>
		/// Required - Device Version/OS
		/// </summary>
		[FieldData("deviceOS")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string DeviceOS { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("city")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string City { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("state")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string State { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("country")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string Country { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("zip")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string zip { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("locationDescription")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string LocationDescription { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("clientTime")]
		[DefaultValue((long)0)]
		[IgnoreOnValues((long)0)]
		[Optional]
		public long ClientTime { get; set; }

		/// <summary>
		/// Returns whole milliseconds since the Unix epoch. The epoch value has an unspecified
		/// DateTime kind, but subtraction ignores kind and UtcNow is UTC, so the difference is a
		/// true UTC offset. For example, a moment 2.5 seconds past the epoch gives 2500, and any
		/// fractional millisecond is dropped by the long cast.
		/// </summary>
		public static long GetTimestamp()
		{
			DateTime Jan1st1970 = new DateTime(1970,1,1,0,0,0,0); 
			DateTime now = DateTime.UtcNow;
			return (long)(now - Jan1st1970).TotalMilliseconds;
		}
	}
	
	/// <summary>
	/// Sends analytics with a free-form string tag instead of the enum, and adds achievement
	/// increment and error message fields; unlike AnalyticRequest, it turns on offline saving
	/// already in the constructor.
	/// </summary>
	public class CustomeAnalyticRequest : APIRequest
	{
		public CustomeAnalyticRequest() : base(RequestType.ANALYTICS)
		{
			OfflineFolder = "Analytics";
			SaveOffline = true;
		}
		
		public CustomeAnalyticRequest(string tag) : this()
		{
			Tag = tag;
		}

		public override void Initialize()
		{
			base.Initialize();
			
			API = string.Format("/api/{0}/analytics/usage", API_VERSION);
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			// AppID here has no FieldData attribute, unlike the field of the same name in
			// AnalyticRequest.
			AppID = (int) MenuManager.Instance.AppSettings.AppID;
			AppName = MenuManager.Instance.AppSettings.AppName;

			Latitude = LocationContainer.Instance.LastLatitude;
			Longitude = LocationContainer.Instance.LastLongitude;


			// Same rule as in AnalyticRequest: a nonzero ClientTime set by the caller wins over
			// the current time.
			if (ClientTime == 0)
			{
				ClientTime = GetTimestamp();
			}

			string model = string.Empty;
			model = SystemInfo.deviceModel;
			string[] split = model.Split(new string[] { " " }, 1, StringSplitOptions.RemoveEmptyEntries);
			Device = split[0];
			DeviceType = SystemInfo.deviceType;
			DeviceOS = SystemInfo.operatingSystem;
			
			RequiresValidIdentifier = true;
			// Repeats the constructor's offline settings, so any values changed between
			// construction and Initialize are put back.
			SaveOffline = true;
			OfflineFolder = "Analytics";
			IsPost = true;
			
			// Marks the device and OS values, by their FieldData keys, for URL encoding;
			// SystemInfo.operatingSystem usually contains spaces and punctuation.
			URLEncode("deviceOS");
			URLEncode("device");
		}

		/// <summary>
		/// Tag
		/// </summary>
		[FieldData("tag")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string Tag { get; set; }

		/// <summary>
		/// Required
		/// </summary>
		public long AppID { get; set; }

		/// <summary>
		/// Required - Application Version Number
		/// </summary>
		[FieldData("appVersion")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string AppVersion { get; set; }

		/// <summary>
		/// Required - Application Name
		/// </summary>
		[FieldData("appName")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string AppName { get; set; }

		/// <summary>
		/// Assigned from SystemInfo.deviceType during Initialize, as in AnalyticRequest.
		/// </summary>
		[FieldData("deviceType")]
		[DefaultValue(DeviceType.Unknown)]
		[IgnoreOnValues(DeviceType.Unknown)]
		[Optional]
		public DeviceType DeviceType { get; set; }

		/// <summary>
		/// Required - Device
		/// </summary>
		[FieldData("device")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string Device { get; set; }

		/// <summary>
		/// Required - Device Version/OS
		/// </summary>
		[FieldData("deviceOS")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string DeviceOS { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("city")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string City { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("state")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string State { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("country")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string Country { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("zip")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string zip { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("locationDescription")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string LocationDescription { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("clientTime")]
		[DefaultValue((long)0)]
		[IgnoreOnValues((long)0)]
		[Optional]
		public long ClientTime { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("achievementIncrement")]
		[DefaultValue((long)0)]
		[IgnoreOnValues((long)0)]
		[Optional]
		public long AchievementIncrement { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		[FieldData("errorMessage")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string ErrorMessage { get; set; }

		/// <summary>
		/// A second copy of AnalyticRequest.GetTimestamp with the same millisecond result, so both
		/// request types stamp events on one scale.
		/// </summary>
		public static long GetTimestamp()
		{
			DateTime Jan1st1970 = new DateTime(1970,1,1,0,0,0,0); 
			DateTime now = DateTime.UtcNow;
			return (long)(now - Jan1st1970).TotalMilliseconds;
		}
	}
}

/*
 * Finds missions through a POST to the versioned mission find endpoint. It carries paging, device,
 * suffix, type and inclusion fields, and sends the outcome to ValtelorAPI's mission-find events.
 * Initialize sets the endpoint and app version, and fills the device fields from Unity's
 * SystemInfo when both are unset. Suffixes from AddSuffixTypes are merged into Suffix during
 * Validate. The constructor wires the completion, error and failure handlers that parse the reply
 * as a wrapped list of MissionResponse.
 */
using UnityEngine;

using System.Collections.Generic;

using Valtelor.Services.Requests;
using Valtelor.Services.Requests.Attributes;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Responses.Ads;
using Valtelor.Services.Exceptions;

using System.ComponentModel;

using Newtonsoft.Json;

namespace Valtelor
{
	public class MissionFindRequest : APIRequest
	{
		public MissionFindRequest()
			{
			// The handlers are attached at construction, so each instance reports through
			// ValtelorAPI on its own.
			OnRequestCompletion += MyOnComplete;
			OnRequestError += MyOnError;
			OnRequestFailed += MyOnFailure;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/mission/find", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			
			// Both device fields must be null or empty for SetDeviceInfo to run. Setting either
			// one beforehand keeps the caller's values.
			if(string.IsNullOrEmpty(Device) && string.IsNullOrEmpty(DeviceVersion))
			{
				SetDeviceInfo();
			}
		}

		#region ADD PARAMS
		[FieldData("appVersion")]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		[Optional]
		public string AppVersion { get; set; }


		/// <summary>
		/// The suffix for cloud data
		/// </summary>
		/// <value>The suffix.</value>
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
        [FieldData("suffix")]
        [Optional]
        public string Suffix { get; set; }

		/// <summary>
		/// The mission type of the request
		/// </summary>
		/// <value>The type.</value>
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("type")]
		[Optional]
		public string Type { get; set; }

		/// <summary>
		/// The device associated with the account
		/// </summary>
		/// <value>The device.</value>
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
        [FieldData("device")]
        [Optional]
        public string Device { get; set; }

		/// <summary>
		/// The device id associated with the account
		/// </summary>
		/// <value>The device identifier.</value>
		[FieldData("deviceIdentifier")]
		[DefaultValue(-1L)]
		[IgnoreOnValues(new object[]{-1L})]
		[Optional]
		public long DeviceIdentifier { get; set; }

		/// <summary>
		/// The device version associated with the account
		/// </summary>
		/// <value>The device version.</value>
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
        [FieldData("deviceVersion")]
        [Optional]
        public string DeviceVersion { get; set; }

		/// <summary>
		/// The start number of the search
		/// </summary>
		/// <value>The start.</value>
		[FieldData("start")]
		[IgnoreOnValues(new object[]{0})]
		[DefaultValue(0)]
		[Optional]
		public int Start { get; set; }

		/// <summary>
		/// The limit on the number of results to return from the start point
		/// </summary>
		/// <value>The limit.</value>
		[FieldData("limit")]
		[DefaultValue(5)]
		[Optional]
		public int Limit { get; set; }

		/// <summary>
		/// Should we include the Game Level Data along with the Mission Data?
		/// </summary>
		/// <value><c>true</c> if include game data; otherwise, <c>false</c>.</value>
		[FieldData("includeGameData")]
		[DefaultValue(true)]
		[Optional]
		public bool IncludeGameData { get; set; }

		/// <summary>
		/// Should we include the game level and mission audience with the results
		/// </summary>
		/// <value><c>true</c> if include audiences; otherwise, <c>false</c>.</value>
		[FieldData("includeAudiences")]
		[DefaultValue(false)]
		[Optional]
		public bool IncludeAudiences { get; set; }

		/// <summary>
		/// Should we randomize the list of results before returning them?
		/// </summary>
		/// <value><c>true</c> if randomize; otherwise, <c>false</c>.</value>
		[FieldData("randomize")]
		[DefaultValue(true)]
		[Optional]
		public bool Randomize { get; set; }

		/// <summary>
		/// Should we only return mediabook missions (specifically for ads)
		/// </summary>
		/// <value><c>true</c> if targeted ads only; otherwise, <c>false</c>.</value>
		[FieldData("targetedAdsOnly")]
		[DefaultValue(false)]
		[Optional]
		public bool TargetedAdsOnly { get; set; }
		#endregion

		#region Helpers
		/// <summary>
		/// Suffix names held until Validate merges them into Suffix.
		/// </summary>
		List<string> SuffixList = new List<string>();
		
		public override bool Validate ()
		{
			// ListToString receives the current Suffix and the collected list. Its result
			// overwrites Suffix before the base validation, so suffixes added after Validate are
			// not sent.
			Suffix = ListToString(Suffix, ref SuffixList);
			
			return base.Validate ();
		}
		
		/// <summary>
		/// Each GameDataSuffix is added to SuffixList through the shared AddParamsToList helper.
		/// </summary>
		public void AddSuffixTypes(params GameDataSuffix[] types)
		{
			AddParamsToList(ref SuffixList, types);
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
			// Only the third space-separated token of SystemInfo.operatingSystem is kept. Tokens
			// "X", "Y", "Z" give "Z", and fewer than three tokens give the empty string.
			string osVersionNumber = chunks.Length > 2 ? chunks[2] : string.Empty;

			
			// Amazon builds report "Amazon" and every other build "Android", regardless of the
			// running platform.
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
			// "0" is returned unless the split has at least five entries, in which case the fifth
			// is returned; a null split would throw on Length.
			string result = "0";
			if(split.Length >= 5)
				result = split[4];
			
			return result;
		}
		#endregion
		
		void MyOnComplete(APIRequest request)
		{
			string response = request.Response;

			// Non-JSON bodies skip envelope parsing and go to the HTML or unknown-format branch
			// below.
			if(IsValidJson(response))
			{
				ValtelorResponse resultStatus = request.GetResponse<ValtelorResponse>();
				// A null envelope means the JSON did not fit ValtelorResponse. A mismatch
				// exception is posted and no other event fires.
				if(resultStatus == null)
				{
					ValtelorAPI.PostOnMissionFindException(new ValtelorJsonFormatMismatchException(response, typeof(ValtelorResponse)));
					return;
				}
				
				// Invalid replies forward the whole envelope to the invalid event instead of
				// deserializing the mission list.
				if(resultStatus.valid)
				{
					List<MissionResponse> missions = null;
					
					try
					{
						// The body is parsed a second time as a wrapped list. A null item is
						// passed on to the success event unchanged.
						var wrapped = JsonConvert.DeserializeObject<WrappedValtelorResponse<List<MissionResponse>>>(response);
						missions = wrapped.item;
					}
					catch(System.Exception ex)
					{
						// On a parse failure the original exception is posted first and then a
						// mismatch naming MissionResponse. The early return keeps success from
						// firing.
						ValtelorAPI.PostOnMissionFindException(ex);
						ValtelorAPI.PostOnMissionFindException(new ValtelorJsonFormatMismatchException(response, typeof(MissionResponse)));
						return;
					}
					
					ValtelorAPI.PostOnMissionFindSuccess(missions);
				}
				else
					ValtelorAPI.PostOnMissionFindInvalid(resultStatus);
			}
			else
			{
				// HTML bodies are reported with the API path and signed URL; any other text
				// becomes an unknown-format exception.
				if(IsHTML(response))
					ValtelorAPI.PostOnMissionFindException(new ValtelorHTMLException(response){ API = request.API, Params = SignedURL});
				else
				{
					ValtelorUnknownResponseFormatException ex = new ValtelorUnknownResponseFormatException(response);
					ValtelorAPI.PostOnMissionFindException(ex);
				}
			}
		}
		
		void MyOnError(APIRequest request)
		{	
			// A request error forwards the raw response text as the failure message.
			ValtelorAPI.PostOnMissionFindFailure(request.Response);
		}
		
		void MyOnFailure(APIRequest request)
		{	
			// Connection failures always report the same fixed message.
			ValtelorAPI.PostOnMissionFindFailure("Not connected to the internet");
		}
	}
}

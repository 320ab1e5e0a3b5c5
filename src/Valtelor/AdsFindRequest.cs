using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using P31RestKit;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using UnityEngine;
using Extensions = Valtelor.Extensions;

namespace Valtelor
{
	/// <summary>
	/// Ads/missions search request; results are posted through the BrandsAppConfig callbacks on
	/// ValtelorAPI, not separate ads events.
	/// </summary>
	public class AdsFindRequest : APIRequest
	{
		public AdsFindRequest(string appKey, CreativeType type)
			: base(RequestType.None)
		{
			// Handlers are attached once per instance in the constructor, so each request object
			// reports its own outcome.
			OnRequestCompletion += new Action<APIRequest>(this.MyOnComplete);
			OnRequestError += new Action<APIRequest>(this.MyOnError);
			OnRequestFailed += new Action<APIRequest>(this.MyOnFailure);
			AppKey = appKey;
			Type = type;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Initialize overwrites AppVersion, so a value set before Initialize runs is replaced
			// by the app settings version.
			API = string.Format("/api/{0}/ads/find", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;

			// Device info is filled in only when both fields are empty; setting either one before
			// Initialize skips detection entirely.
			if (string.IsNullOrEmpty(Device) && string.IsNullOrEmpty(DeviceVersion))
			{
				SetDeviceInfo();
			}
		}

		/// <summary>
		/// Required
		/// Mission | Competition 
		/// </summary>
		[FieldData("type")]
		[Required]
		public CreativeType Type { get; set; }

		/// <summary>
		/// Since we only want to know the app version, we can set the default value to the full app version
		/// </summary>
		[FieldData("appVersion")]
		[DefaultValue("")]
		[FieldRequiresValidation(null, "")]
		[Optional]
		public string AppVersion { get; set; }

		/// <summary>
		/// Device
		/// </summary>
		[FieldData("device")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string Device { get; set; }

		/// <summary>
		/// Device Identifier
		/// Can be the serial number of an Amazon Fire TV or similar device identifier.
		/// </summary>
		[FieldData("deviceIdentifier")]
		[DefaultValue(-1L)]
		[IgnoreOnValues(-1L)]
		[Optional]
		public long DeviceIdentifier { get; set; }

		/// <summary>
		/// Device Version
		/// Example: 5.0.1.21.177
		/// </summary>
		[FieldData("deviceVersion")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string DeviceVersion { get; set; }

		/// <summary>
		/// Number of records to skip
		/// This paramater is used in conjunction with the _l parameter (Ex. Page 2, _l = 25, _i = 25)
		/// </summary>
		[FieldData("start")]
		[DefaultValue(0)]
		[IgnoreOnValues(0)]
		[Optional]
		public int AdStart { get; set; }

		/// <summary>
		/// Number of aggregate records to return
		/// </summary>
		[FieldData("limit")]
		[DefaultValue(5)]
		[Optional]
		public int AdLimit { get; set; }

		/// <summary>
		/// Include audiences for information response
		/// </summary>
		[FieldData("includeAudiences")]
		[DefaultValue(false)]
		[Optional]
		public bool IncludeAudiences { get; set; }

		/// <summary>
		/// Set to 1 to allocate tickets otherwise 0
		/// </summary>
		[FieldData("allocateTickets")]
		[DefaultValue(-1)]
		[IgnoreOnValues(-1)]
		[Optional]
		private int allocateTickets { get; set; }

		public bool AllocateTicketsValue
		{
			get
			{
				// Any value but 0 reads as true, including the unset -1, so the getter says true
				// before the setter is ever called.
				if (allocateTickets == 0)
				{
					return false;
				}

				return true;
			}

			set
			{
				if (value)
				{
					allocateTickets = 1;
				}
				else
				{
					allocateTickets = 0;
				}
			}
		}

		/// <summary>
		/// Set to true to show random ads
		/// </summary>
		[FieldData("randomize")]
		[DefaultValue(true)]
		[Optional]
		public bool Randomize { get; set; }

		/// <summary>
		/// Set to true to only include targeted ads, false to include default ads as well
		/// </summary>
		[FieldData("targetedAdsOnly")]
		[DefaultValue(false)]
		[Optional]
		public bool TargetedAdsOnly { get; set; }

		/// <summary>
		/// Device name comes from the build flag, not from the OS string; only the version is taken
		/// from SystemInfo.operatingSystem.
		/// </summary>
		private void SetDeviceInfo()
		{
			string operatingSystem = SystemInfo.operatingSystem;
			string[] split = operatingSystem.Split(new string[] { " " }, StringSplitOptions.None);
			// Split never returns null, so this log never fires; the index below still needs at
			// least three space-separated words.
			if (split.IsNull())
			{
				Debug.Log("Operating system could not be split in AdsFindRequest::SetDeviceInfo");
			}

			if (APIHandler.Instance.AppSettings.AmazonBuild)
			{
				Device = "Amazon";
			}
			else
			{
				Device = "Android";
			}
			// A string with fewer than three words, such as "Android 5", leaves DeviceVersion
			// empty.
			if (split.Length < 3)
			{
				return;
			}
			DeviceVersion = split[2]; // the third string segment is reserved for OS version number!!			
		}

		/// <summary>
		/// Returns the fifth word when present, else "0"; e.g. five or more words give split[4].
		/// </summary>
		private string GetWindowsServicePack(string[] split)
		{
			string versionnumber = "0";

			if (split.Length >= 5)
			{
				versionnumber = split[4];
			}

			return versionnumber;
		}

		private void MyOnComplete(APIRequest request)
		{
			string responseText = request.Response;

			// Non-JSON bodies are classed as HTML or unknown and reported as exceptions; no
			// success or invalid callback follows.
			if (!IsValidJson(responseText))
			{
				if (IsHTML(responseText))
				{
					ValtelorHTMLException htmlException = new ValtelorHTMLException(responseText);
					htmlException.API = request.API;
					htmlException.Params = SignedURL;
					ValtelorAPI.PostOnGetBrandsAppConfigException(htmlException);
				}
				else //assume it's some NSSting
				{
					ValtelorUnknownResponseFormatException invalidResponse = new ValtelorUnknownResponseFormatException(responseText);
					ValtelorAPI.PostOnGetBrandsAppConfigException(invalidResponse);
				}

				return;
			}

			// A first parse into the base response only reads the valid flag; the item payload is
			// parsed again below.
			var response = request.GetResponse<ValtelorResponse>();

			if (response == null)
			{
				ValtelorAPI.PostOnGetBrandsAppConfigException(new ValtelorJsonFormatMismatchException(responseText, typeof(ValtelorResponse)
					));
				return;
			}

			if (response.valid)
			{
				MissionResponse[] sResponse = null;

				try
				{
					// The payload is an array of MissionResponse, so an empty list comes back as a
					// zero-length array.
					WrappedValtelorResponse<MissionResponse[]> responseWrapped = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse[]>>(responseText);
					sResponse = responseWrapped.item;
				}
				catch (Exception e)
				{
					// Two exceptions are posted for one failure: the raw parse error, then a
					// format mismatch wrapping the body.
					ValtelorAPI.PostOnGetBrandsAppConfigException(e);
					ValtelorAPI.PostOnGetBrandsAppConfigException(new ValtelorJsonFormatMismatchException(responseText, typeof(ApplicationConfigurationResponse)));
					return;
				}

				ValtelorAPI.PostOnGetBrandsAppConfigSuccess(sResponse);
			}
			else
			{
				ValtelorAPI.PostOnGetBrandsAppConfigInvalid(response);
			}
		}

		private void MyOnError(APIRequest request)
		{
			ValtelorAPI.PostOnGetBrandsAppConfigFailure(request.Response);
		}

		private void MyOnFailure(APIRequest request)
		{
			// Failure means no response at all, so a fixed message is sent instead of a body.
			ValtelorAPI.PostOnGetBrandsAppConfigFailure("Not connected to the Internet");
		}
	}
}

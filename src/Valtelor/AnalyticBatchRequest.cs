/*
 * Packages offline-saved analytic records into one JSON string and posts it to the analytics batch
 * endpoint. The list constructor serializes the records through SetData, and Initialize then fills
 * in the endpoint path, app key, app version and device details from Unity's SystemInfo, and marks
 * the request as a POST that needs a valid identifier. With the parameterless constructor, Data
 * stays null until SetData is called.
 */
using Valtelor;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using P31RestKit;

namespace Valtelor
{
	public class AnalyticBatchRequest : APIRequest
	{
		public AnalyticBatchRequest() : base(RequestType.ANALYTICS)
		{
			
		}

		public AnalyticBatchRequest(List<OfflineAnalyticData> list) : this()
		{
			// Runs before Initialize, which never touches Data, so the serialized records survive
			// initialization.
			SetData(list);
		}

		public override void Initialize()
		{
			base.Initialize();
			
			API = string.Format("/api/{0}/analytics/usage/batch", API_VERSION);
			AppKey = APIHandler.Instance.AppSettings.AppKey;
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			
			string model = string.Empty;
			model = SystemInfo.deviceModel;
			string[] split = model.Split(new string[] { " " }, 1, StringSplitOptions.RemoveEmptyEntries);
			Device = split[0];

			if (split.Length > 1)
			{
				Model = split[1];
			}

			DeviceType = SystemInfo.deviceType;
			DeviceOS = SystemInfo.operatingSystem;
			
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		/// <summary>
		/// Required - Application Version Number
		/// </summary>
		[FieldData("appVersion")]
		[DefaultValue("")]
		[Optional]
		[FieldRequiresValidation(null, "")]
		public string AppVersion { get; set; }

		/// <summary>
		/// Required - Device
		/// </summary>
		[FieldData("device")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string Device { get; set; }

		[FieldData("deviceType")]
		[DefaultValue(DeviceType.Unknown)]
		[IgnoreOnValues(DeviceType.Unknown)]
		[Optional]
		public DeviceType DeviceType { get; set; }

		[FieldData("deviceOS")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string DeviceOS { get; set; }

		[FieldData("model")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string Model { get; set; }
		
		/// <summary>
		/// Required
		/// </summary>
		[FieldData("data")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string Data { get; set; }

		/// <summary>
		/// Wraps the records so that count matches the item array, for example three records give
		/// three items and count 3, then replaces Data with the JSON text; a null list throws at
		/// ToArray.
		/// </summary>
		public void SetData(List<OfflineAnalyticData> list)
		{
			OfflineAnalyticDataList offlineAnalyticDataList = new OfflineAnalyticDataList();
			offlineAnalyticDataList.items = list.ToArray();
			offlineAnalyticDataList.count = list.Count;
			Data = JsonConvert.SerializeObject(offlineAnalyticDataList);
		}
	}
}

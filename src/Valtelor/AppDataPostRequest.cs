using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using P31RestKit;
using UnityEngine;

namespace Valtelor
{
	/// <summary>
	/// Post request for app data with filters, sorting and paging; list filters are collected by
	/// the Add methods and joined in Validate.
	/// </summary>
	public class AppDataPostRequest : APIRequest
	{
		List<string> FilterList = new List<string>();
		List<string> MissionIdList = new List<string>();
		List<string> ChallengeIdList = new List<string>();
		List<string> GameIdList = new List<string>();
		List<string> PackIdList = new List<string>();
		List<string> GameLevelIdList = new List<string>();
		List<string> ResponseGroupList = new List<string>();
		List<string> PurchaseTypeList = new List<string>();
		
		public AppDataPostRequest() : base(RequestType.None)
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			API = string.Format("/api/{0}/app/post", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
			// Paging starts at page 0 with 25 records per page, replacing the attribute default
			// size of 0.
			Page = 0;
			PageSize = 25;
			
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			// Purchase types are added on every Initialize, so calling Initialize twice lists the
			// store types twice.
			AddPurchaseTypeByOS();
		}

		/// <summary>
		/// Post data
		/// </summary>
		[FieldData("data")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string Data { get; set; }

		/// <summary>
		/// Include game data
		/// </summary>
		[FieldData("includeGameData")]
		[DefaultValue(true)]
		[IgnoreOnValues(true)]
		[Optional]
		public bool IncludeGameData { get; set; }

		[FieldData("q")]
		[DefaultValue("")]
		[FieldRequiresValidation(null)]
		[Optional]
		public string SearchString { get; set; }
			
		/// <summary>
		/// Sort Field
		/// </summary>
		[FieldData("sortField")]
		[DefaultValue(SortFields.LEVEL_UPDATED)]
		[Optional]
		public SortFields SortField { get; set; }

		[FieldData("_descending")]
		[DefaultValue(false)]
		[Optional]
		public bool ResultsInDescendingOrder { get; set; }
			
		/// <summary>
		/// Results Page (Zero Based)
		/// </summary>
		[FieldData("_i")]
		[DefaultValue(0)]
		[Optional]
		public int Page { get; set; }
			
		/// <summary>
		/// Results Page Size
		/// </summary>
		[FieldData("_l")]
		[DefaultValue(0)]
		[Optional]
		public int PageSize { get; set; }
			
		/// <summary>
		/// Return scores with each level
		/// </summary>
		[FieldData("scores")]
		[DefaultValue(false)]
		[Optional]
		public bool ReturnScores { get; set; }
			
		/// <summary>
		/// Return gameobject count
		/// </summary>
		[FieldData("gameObjectCount")]
		[DefaultValue(true)]
		[Optional]
		public bool ReturnGameObjectCount { get; set; }
			
		[FieldData("dateCreated")]
		[DefaultValue(0L)]
		[IgnoreOnValues(0L)]
		[Optional]
		public long DateCreated { get; set; }

		/// <summary>
		/// Filter by these ownership status (Mission|Challenge Only)
		/// </summary>
		[FieldData("filter")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string Filter { get; set; }
			
		/// <summary>
		/// Filter by owner id
		/// </summary>
		[FieldData("ownerId")]
		[DefaultValue((long)0)]
		[IgnoreOnValues((long)0)]
		[Optional]
		public long OwnerId { get; set; }

		/// <summary>
		/// Filter by these mission IDs
		/// </summary>
		[FieldData("missionIds")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string MissionIds { get; set; }

		/// <summary>
		/// Filter by these challenge IDs
		/// </summary>
		[FieldData("challengeIds")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string ChallengeIds { get; set; }

		/// <summary>
		/// Filter by these game IDs
		/// </summary>
		[FieldData("gameIds")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string GameIds { get; set; }

		/// <summary>
		/// Filter by these pack IDs
		/// </summary>
		[FieldData("packIds")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string PackIds { get; set; }

		/// <summary>
		/// Filter by these game level IDs
		/// </summary>
		[FieldData("gameLevelIds")]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string GameLevelIds { get; set; }
		
		/// <summary>
		/// Filter by these response groups
		/// </summary>
		[FieldData("responseGroups")]
		[DefaultValue(null)]
		[IgnoreOnValues(null)]
		[Optional]
		public string ResponseGroups { get; set; }

		/// <summary>
		/// Application version (mission app only data)
		/// </summary>
		[FieldData("appVersion")]
		[IgnoreOnValues(null, "")]
		[Optional]
		public string AppVersion { get; set; }
			
		/// <summary>
		/// Purchase type
		/// </summary>
		[FieldData("purchaseType")]
		[DefaultValue("")]
		[Optional]
		public string PurchaseTypes { get; set; }

		/// <summary>
		/// Cache data record (only used on static data)
		/// </summary>
		[FieldData("cache")]
		[DefaultValue(true)]
		[Optional]
		public bool UseCachedData { get; set; }
			
		/// <summary>
		/// Each list is merged into its string field before base validation, so Add calls after
		/// Validate are not sent until the next Validate.
		/// </summary>
		public override bool Validate()
		{
			// ListToString takes the list by ref and may change it, so repeated Validate calls
			// depend on what it does with the existing string.
			Filter = ListToString(Filter, ref FilterList);
			MissionIds = ListToString(MissionIds, ref MissionIdList);
			ChallengeIds = ListToString(ChallengeIds, ref ChallengeIdList);
			GameIds = ListToString(GameIds, ref GameIdList);
			PackIds = ListToString(PackIds, ref PackIdList);
			GameLevelIds = ListToString(GameLevelIds, ref GameLevelIdList);
			ResponseGroups = ListToString(ResponseGroups, ref ResponseGroupList);
			PurchaseTypes = ListToString(PurchaseTypes, ref PurchaseTypeList);

			return base.Validate();
		}

		/// <summary>
		/// The store type follows the Amazon build flag; the in-house VALTELOR type is always added
		/// as well.
		/// </summary>
		public void AddPurchaseTypeByOS()
		{
			List<PurchaseType> types = new List<PurchaseType>();

			if (MenuManager.Instance.AppSettings.AmazonBuild)
			{
				types.Add(Valtelor.PurchaseType.AMAZON);
			}
			else
			{
				types.Add(Valtelor.PurchaseType.GOOGLE);	
			}
			
			types.Add(Valtelor.PurchaseType.VALTELOR);
			
			AddPurchaseTypes(types.ToArray());
		}
			
		public void AddOwnershipFilters(params Ownership[] filters)
		{
			AddParamsToList(ref FilterList, filters);
		}
		
		public void AddResponseGroups(params ResponseGroup[] filters)
		{
			AddParamsToList(ref ResponseGroupList, filters);
		}
		
		public void AddMissionIds(params int[] ids)
		{
			AddParamsToList(ref MissionIdList, ids);
		}

		public void AddChallengeIds(params int[] ids)
		{
			AddParamsToList(ref ChallengeIdList, ids);
		}

		public void AddGameIds(params int[] ids)
		{
			AddParamsToList(ref GameIdList, ids);
		}

		public void AddPackIds(params int[] ids)
		{
			AddParamsToList(ref PackIdList, ids);
		}

		public void AddGameLevelIds(params int[] ids)
		{
			AddParamsToList(ref GameLevelIdList, ids);
		}

		public void AddPurchaseTypes(params PurchaseType[] types)
		{
			AddParamsToList(ref PurchaseTypeList, types);
		}
	}
}

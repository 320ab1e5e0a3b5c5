/*
 * Queries the versioned ranking endpoint with a keyword, account filter, rank type, sort field,
 * mode and paging. Account ids added through AddAccountIds collect in AccountIdList. Validate
 * merges them into WithinAccountIds, so ids must be added before validation.
 */
using Valtelor.Services.Requests;
using Valtelor.Services.Requests.Attributes;

using System.Collections.Generic;

using System.ComponentModel;

namespace Valtelor
{
	public class LeaderboardRequest : APIRequest
	{
		/// <summary>
		/// Pending account ids stored as strings until Validate joins them in.
		/// </summary>
		List<string> AccountIdList = new List<string>();
		
		public LeaderboardRequest () : base (RequestType.None)
		{}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/ranking", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		#region ADD PARAMS
		/// <summary>
		/// FieldRequiresValidation is given null here rather than a list of values.
		/// </summary>
		[DefaultValue("")]
		[Optional]
		[FieldData("keyword")]
		[FieldRequiresValidation(null)]
		public string Query { get; set; }
		
		[Optional]
		[FieldData("withinAccountIds")]
		[DefaultValue("")]
		[IgnoreOnValues(new object[]{null, ""})]
		public string WithinAccountIds { get; set; }
		
		[IgnoreOnValues(new object[]{RankType.NONE})]
		[FieldData("rankType")]
		[Optional]
		[DefaultValue(RankType.NONE)]
		public RankType RankType { get; set; }
		
		[IgnoreOnValues(new object[]{LeaderboardSortFields.NONE})]
		[FieldData("sortField")]
		[DefaultValue(LeaderboardSortFields.NONE)]
		[Optional]
		public LeaderboardSortFields SortField { get; set; }
		
		[DefaultValue(LeaderboardMode.NONE)]
		[FieldData("leaderboardMode")]
		[IgnoreOnValues(new object[]{LeaderboardMode.NONE})]
		[Optional]
		public LeaderboardMode LeaderboardMode { get; set; }
		
		[Optional]
		[FieldData("start")]
		[IgnoreOnValues(new object[]{0})]
		[DefaultValue(0)]
		public int Start { get; set; }

		/// <summary>
		/// Limit is tagged to be ignored at 0, so a limit of 0 leaves the field out, just as Start
		/// does.
		/// </summary>
		[DefaultValue(100)]
		[IgnoreOnValues(new object[]{0})]
		[FieldData("limit")]
		[Optional]
		public int Limit { get; set; }

		#endregion

		public override bool Validate ()
		{
			// ListToString combines the existing WithinAccountIds with the collected ids. The
			// result replaces the property before base validation runs.
			WithinAccountIds = ListToString(WithinAccountIds, ref AccountIdList);
			
			return base.Validate ();
		}

		public void AddAccountIds(params long[] ids)
		{
			AddParamsToList(ref AccountIdList, ids);
		}
	}
}

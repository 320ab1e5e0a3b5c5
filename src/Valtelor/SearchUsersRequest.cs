/*
 * Posts a search to consumer/search with the query text as q, plus paging fields _i for the start
 * index and _l for results per page, each optional with a declared default.
 */
namespace Valtelor
{
	/// <summary>
	/// Searches the community for accounts; answers a ConnectionListResponse.
	/// </summary>
	public class SearchUsersRequest : APIRequest
	{
		public SearchUsersRequest()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/search", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[FieldData("q")]
		[Optional]
		[DefaultValue("")]
		[FieldRequiresValidation(null, "")]
		public string SearchString { get; set; }

		[FieldData("_i")]
		[Optional]
		[DefaultValue(0)]
		public int StartIndex { get; set; }

		[FieldData("_l")]
		[Optional]
		[DefaultValue(0)]
		public int ResultsPerPage { get; set; }
	}
}

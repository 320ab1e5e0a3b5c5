/*
 * Builds a paged, sortable POST to the versioned consumer/connection/get endpoint and requires a
 * valid identifier. Every field is optional and set by the caller after construction: a connection
 * account id, a filter option, a search string sent as "q", a sort field name and direction, and a
 * page index and size.
 */
namespace Valtelor
{
    public class ConnectionGetRequest : APIRequest
    {
        public ConnectionGetRequest() :
            base(RequestType.None)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/connection/get", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
        }
		
        #region Request Fields

        [FieldData("connectionAccountId")]
        [Optional]
        [IgnoreOnValues(0L)]
        [DefaultValue(0L)]
        public long ConnectionAccountId { get; set; }

        [FieldData("filter")]
        [Optional]
		[DefaultValue("")]
        public string FilterOption { get; set; }

        [FieldData("q")]
        [Optional]
		[FieldRequiresValidation]
		[DefaultValue("")]
        public string SearchString { get; set; }

        /// <summary>
        /// The sort field is a free string here, not the SortFields enum used by the app-data
        /// request.
        /// </summary>
        [FieldData("sortField")]
        [Optional]
		[DefaultValue("")]
        public string SortingOption { get; set; }

        [FieldData("descending")]
        [Optional]
		[DefaultValue(false)]
        public bool ResultsInDescendingOrder { get; set; }

        [FieldData("_i")]
        [Optional]
		[DefaultValue(0)]
        public int Page { get; set; }

        [FieldData("_l")]
        [Optional]
		[DefaultValue(0)]
        public int PageSize { get; set; }

        #endregion
    }
}

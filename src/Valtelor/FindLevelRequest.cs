/*
 * Builds a level search request for the app/get endpoint. Callers fill private string lists
 * through the typed Add methods. Validate then hands each list, with its matching string property,
 * to ListToString and writes the result back into that property before the base validation runs.
 * Initialize sets the endpoint, reads the app version from the menu settings, marks the request as
 * a POST that needs a valid identifier, and seeds the purchase-type list from the build flavour.
 * The lists reach the outgoing fields only in Validate, so every Add call has to come before
 * validation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using P31Framework.Common;
using Newtonsoft.Json;
using Valtelor.Services;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;


namespace Valtelor {
    public class FindLevelRequest : APIRequest {

        #region Properties

        /// <summary>
        /// Each list holds the string forms of values added through one Add method and is paired
        /// with one string property below; a list is merged into its property only in Validate.
        /// </summary>
        private List<string> FilterList = new List<string>();
        private List<string> MissionIdList = new List<string>();
        private List<string> ChallengeIdList = new List<string>();
        private List<string> GameIdList = new List<string>();
        private List<string> PackIdList = new List<string>();
        private List<string> GameLevelIdList = new List<string>();
        private List<string> ResponseGroupList = new List<string>();
        private List<string> PurchaseTypeList = new List<string>();

        [FieldData("includeGameData"), Optional, IgnoreOnValues(true), DefaultValue(true)]
        public bool IncludeGameData { get; set; }

        /// <summary>
        /// The search text goes out under the key "q", and Initialize passes that same key to
        /// URLEncode.
        /// </summary>
        [FieldRequiresValidation(null), FieldData("q"), Optional, DefaultValue("")]
        public string SearchString { get; set; }

        [FieldData("sortField"), Optional(SortFields.LEVEL_CREATED)]
        public SortFields SortField { get; set; }

        [FieldData("_descending"), Optional, DefaultValue(false)]
        public bool ResultsInDescendingOrder { get; set; }

        /// <summary>
        /// Page index and page size go out under the short keys "_i" and "_l", and both default to
        /// 0.
        /// </summary>
        [FieldData("_i"), Optional, DefaultValue(0)]
        public int Page { get; set; }

        [FieldData("_l"), Optional, DefaultValue(0)]
        public int PageSize { get; set; }

        [FieldData("scores"), Optional, DefaultValue(false)]
        public bool ReturnScores { get; set; }

        [FieldData("gameObjectCount"), Optional, DefaultValue(true)]
        public bool ReturnGameObjectCount { get; set; }

        [FieldData("dateCreated"), Optional, IgnoreOnValues(0L), DefaultValue(0L)]
        public long DateCreated { get; set; }

        [FieldData("filter"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string Filter { get; set; }

        [FieldData("ownerId"), Optional, IgnoreOnValues(0L), DefaultValue(0L)]
        public long OwnerId { get; set; }

        /// <summary>
        /// This id string and the other list-backed strings below are overwritten in Validate with
        /// what ListToString returns, so a value set here directly is handed to ListToString
        /// together with the list rather than sent as it stands.
        /// </summary>
        [FieldData("missionIds"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string MissionIds { get; set; }

        [FieldData("challengeIds"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string ChallengeIds { get; set; }

        [FieldData("gameIds"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string GameIds { get; set; }

        [FieldData("packIds"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string PackIds { get; set; }

        [FieldData("gameLevelIds"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string GameLevelIds { get; set; }

        [FieldData("responseGroups"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
        public string ResponseGroups { get; set; }

        [FieldData("appVersion"), Optional, IgnoreOnValues(null, "")]
        public string AppVersion { get; set; }

        [FieldData("purchaseType"), Optional, DefaultValue("")]
        public string PurchaseTypes { get; set; }

        [FieldData("cache"), Optional, DefaultValue(false)]
        public bool UseCachedData { get; set; }

        #endregion

        #region Constructors

        public FindLevelRequest() : base(RequestType.None) {}

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs base.Initialize before setting its own endpoint, version and transport values, and
        /// only then adds the platform purchase types.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/app/get", APIRequest.API_VERSION);
            // The app version is read from the MenuManager settings once, here, so it holds
            // whatever those settings held when Initialize ran.
            AppVersion = MenuManager.Instance.AppSettings.AppVersion;
            RequiresValidIdentifier = true;
            IsPost = true;

            URLEncode("q");
            AddPurchaseTypeByOS();
        }

        /// <summary>
        /// Turns each list into its wire string just before validation. ListToString gets the
        /// current property value and the list by ref, and its return value replaces the property.
        /// Each of the eight calls touches only its own pair, so their order does not matter. The
        /// final result is whatever base.Validate returns.
        /// </summary>
        public override bool Validate() {
            Filter              = ListToString(Filter,              ref FilterList);
            MissionIds          = ListToString(MissionIds,          ref MissionIdList);
            ChallengeIds        = ListToString(ChallengeIds,        ref ChallengeIdList);
            GameIds             = ListToString(GameIds,             ref GameIdList);
            PackIds             = ListToString(PackIds,             ref PackIdList);
            GameLevelIds        = ListToString(GameLevelIds,        ref GameLevelIdList);
            ResponseGroups      = ListToString(ResponseGroups,      ref ResponseGroupList);
            PurchaseTypes       = ListToString(PurchaseTypes,       ref PurchaseTypeList);
            return base.Validate();
        }

        /// <summary>
        /// Adds AMAZON on Amazon builds and GOOGLE otherwise, plus VALTELOR in both cases.
        /// </summary>
        public void AddPurchaseTypeByOS() {
            var types = new List<PurchaseType>();

            if (MenuManager.Instance.AppSettings.AmazonBuild) {
                types.Add(PurchaseType.AMAZON);
            } else {
                types.Add(PurchaseType.GOOGLE);
            }

            types.Add(PurchaseType.VALTELOR);

            AddPurchaseTypes(types.ToArray());
        }

        /// <summary>
        /// Ownership values go into FilterList, which Validate merges into the "filter" field; the
        /// other Add methods follow the same pattern, each with its own list.
        /// </summary>
        public void AddOwnershipFilters(params Ownership[] filters) {
            AddParamsToList(ref FilterList, filters);
        }

        public void AddResponseGroups(params ResponseGroup[] filters) {
            AddParamsToList(ref ResponseGroupList, filters);
        }

        /// <summary>
        /// Ids come in as ints but are kept in a List&lt;string&gt;, so AddParamsToList is where
        /// they become strings.
        /// </summary>
        public void AddMissionIds(params int[] ids) {
            AddParamsToList(ref MissionIdList, ids);
        }

        public void AddChallengeIds(params int[] ids) {
            AddParamsToList(ref ChallengeIdList, ids);
        }

        public void AddGameIds(params int[] ids) {
            AddParamsToList(ref GameIdList, ids);
        }

        public void AddPackIds(params int[] ids) {
            AddParamsToList(ref PackIdList, ids);
        }

        public void AddGameLevelIds(params int[] ids) {
            AddParamsToList(ref GameLevelIdList, ids);
        }

        public void AddPurchaseTypes(params PurchaseType[] types) {
            AddParamsToList(ref PurchaseTypeList, types);
        }

        #endregion
    }
}

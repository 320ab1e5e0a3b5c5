/*
 * Builds a paged POST request to the versioned app-data endpoint, with search, sort, paging and
 * many optional filter fields mapped to wire names by attributes. Id, ownership-filter,
 * response-group and purchase-type values collect in private lists through the Add methods. They
 * are folded into their string properties only when Validate runs, just before the base
 * validation. Initialize must run first: it sets the endpoint and paging, reads the app version
 * from the menu settings and seeds the purchase types for the current store build.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valtelor
{
    public class AppDataRequest : APIRequest
    {
        /// <summary>
        /// Each private list backs one string property below. The Add methods append to it, and
        /// Validate hands it to ListToString together with that property's current text.
        /// </summary>
        private List<string> FilterList = new List<string>();
        private List<string> MissionIdList = new List<string>();
        private List<string> ChallengeIdList = new List<string>();
        private List<string> GameIdList = new List<string>();
        private List<string> PackIdList = new List<string>();
        private List<string> GameLevelIdList = new List<string>();
        private List<string> ResponseGroupList = new List<string>();
        private List<string> PurchaseTypeList = new List<string>();

        public AppDataRequest() :
            base(RequestType.None)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/app/get", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
            // Paging starts at page 0 with 25 results per page. Callers can change Page and
            // PageSize after Initialize.
            Page = 0;
            PageSize = 25;
            AppVersion = MenuManager.Instance.AppSettings.AppVersion;
            // Seeds PurchaseTypeList each time Initialize runs, so purchase types a caller adds go
            // on top of this base set.
            AddPurchaseTypeByOS();
            
        }

        #region Request Fields

        [FieldData("includeGameData")]
        [Optional]
        [IgnoreOnValues(true)]
        [DefaultValue(true)]
        public bool IncludeGameData { get; set; }

        /// <summary>
        /// SearchString, sent as "q", is the only field in this request that carries a
        /// FieldRequiresValidation mark.
        /// </summary>
        [FieldData("q")]
        [FieldRequiresValidation]
        [Optional]
        [DefaultValue("")]
        public string SearchString { get; set; }

        [FieldData("sortField")]
        [Optional]
        [DefaultValue(SortFields.LEVEL_UPDATED)]
        public SortFields SortField { get; set; }

        [FieldData("_descending")]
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

        [FieldData("scores")]
        [Optional]
        [DefaultValue(false)]
        public bool ReturnScores { get; set; }

        [FieldData("gameObjectCount")]
        [Optional]
        [DefaultValue(true)]
        public bool ReturnGameObjectCount { get; set; }

        [FieldData("dateCreated")]
        [Optional]
        [IgnoreOnValues(0L)]
        [DefaultValue(0L)]
        public long DateCreated { get; set; }

        [FieldData("filter")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string Filter { get; set; }

        [FieldData("ownerId")]
        [Optional]
        [IgnoreOnValues(0L)]
        [DefaultValue(0L)]
        public long OwnerId { get; set; }

        [FieldData("missionIds")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string MissionIds { get; set; }

        [FieldData("challengeIds")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string ChallengeIds { get; set; }

        [FieldData("gameIds")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string GameIds { get; set; }

        [FieldData("packIds")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string PackIds { get; set; }

        [FieldData("gameLevelIds")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string GameLevelIds { get; set; }

        [FieldData("responseGroups")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string ResponseGroups { get; set; }

        /// <summary>
        /// AppVersion has no DefaultValue mark; its value comes from the menu settings in
        /// Initialize.
        /// </summary>
        [FieldData("appVersion")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        public string AppVersion { get; set; }

        /// <summary>
        /// Unlike the id strings, PurchaseTypes has no IgnoreOnValues mark; Validate fills it from
        /// PurchaseTypeList.
        /// </summary>
        [FieldData("purchaseType")]
        [Optional]
        [DefaultValue("")]
        public string PurchaseTypes { get; set; }

        [FieldData("cache")]
        [Optional]
        [DefaultValue(true)]
        public bool UseCachedData { get; set; }

        #endregion

        public override bool Validate()
        {
            //Add this request's Filters
            Filter = ListToString(Filter, ref FilterList);
            // Each property is replaced by ListToString's result, built from its current text and
            // its list, so a value assigned directly before Validate is passed in alongside any
            // list entries.
            MissionIds = ListToString(MissionIds, ref MissionIdList);
            ChallengeIds = ListToString(ChallengeIds, ref ChallengeIdList);
            GameIds = ListToString(GameIds, ref GameIdList);
            PackIds = ListToString(PackIds, ref PackIdList);
            GameLevelIds = ListToString(GameLevelIds, ref GameLevelIdList);
            ResponseGroups = ListToString(ResponseGroups,ref ResponseGroupList);
            PurchaseTypes = ListToString(PurchaseTypes, ref PurchaseTypeList);
            
            // The string properties are final before base validation runs, so it sees the joined
            // values. Add calls made after Validate reach the strings only if Validate runs again.
            return base.Validate();
        }

        #region List Additions

        /// <summary>
        /// Always sends the store purchase type for this build, AMAZON or GOOGLE but never both,
        /// plus VALTELOR.
        /// </summary>
        public void AddPurchaseTypeByOS()
        {
            List<PurchaseType> purchaseTypes = new List<PurchaseType>();
            if (MenuManager.Instance.AppSettings.AmazonBuild)
            {
                purchaseTypes.Add(PurchaseType.AMAZON);
            }
            else
            {
                purchaseTypes.Add(PurchaseType.GOOGLE);
            }
            purchaseTypes.Add(PurchaseType.VALTELOR);
            
            // Goes through AddPurchaseTypes, so these entries share PurchaseTypeList with any
            // types a caller adds later.
            AddPurchaseTypes(purchaseTypes.ToArray());
        }

        /// <summary>
        /// Ownership values go into FilterList, which Validate folds into the Filter property sent
        /// as "filter".
        /// </summary>
        public void AddOwnershipFilters(params Ownership[] filters)
        {
            AddParamsToList(ref FilterList, filters);
        }

        public void AddResponseGroups(params ResponseGroup[] filters)
        {
            AddParamsToList(ref ResponseGroupList, filters);
        }

        /// <summary>
        /// Takes integer ids. Each of these Add methods appends to its own list, and the ids reach
        /// the request only through Validate.
        /// </summary>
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

        #endregion
    }
}

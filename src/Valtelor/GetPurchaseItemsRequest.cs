/*
 * Builds a POST for the purchasable item list, filtered by purchase type. Initialize seeds the
 * purchase-type list, and Validate hands that list with the purchaseType string to ListToString,
 * storing the result before the base validation runs.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Valtelor.Services.Exceptions;
using Newtonsoft;
using Newtonsoft.Json;
using Valtelor.Services.Responses;

namespace Valtelor {
    public class GetPurchaseItemsRequest : APIRequest {

        #region Properties

        [Optional, DefaultValue(""), FieldData("purchaseType")]
        public string PurchaseTypes { get; set; }

        #endregion

        #region Private Members

        /// <summary>
        /// Collects purchase type names until Validate merges them into PurchaseTypes.
        /// </summary>
        private List<string> PurchaseTypeList = new List<string>();

        #endregion

        #region Public Methods

        public GetPurchaseItemsRequest() { }

        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/purchase/list", APIRequest.API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;


            // Seeds the list during Initialize, so any types a caller adds later come after the
            // six added here.
            AddPurchaseTypeByOS();
        }

        /// <summary>
        /// The merge has to run before base.Validate, so the outgoing purchaseType field holds the
        /// merged value when validation runs.
        /// </summary>
        public override bool Validate() {
            PurchaseTypes = ListToString(PurchaseTypes, ref PurchaseTypeList);
            return base.Validate();
        }

        /// <summary>
        /// Adds the same six purchase types whatever the platform, ending with VALTELOR.
        /// </summary>
        public void AddPurchaseTypeByOS() {
            var types = new List<PurchaseType>();

            types.Add(PurchaseType.IOS);
            types.Add(PurchaseType.AMAZON);
            types.Add(PurchaseType.GOOGLE);
            types.Add(PurchaseType.MAC);
            types.Add(PurchaseType.WP8);
            types.Add(PurchaseType.VALTELOR);

            AddPurchaseTypes(types.ToArray());
        }


        public void AddPurchaseTypes(params PurchaseType[] types) {
            AddParamsToList(ref PurchaseTypeList, types);
        }
        #endregion
    }
}

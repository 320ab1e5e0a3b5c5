/*
 * Builds a POST to the flag endpoint that reports one item by the name of its FlagObjectType and
 * its id, with an optional description.
 */
using System.ComponentModel;
using Valtelor.Services;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Newtonsoft;
using Newtonsoft.Json;

namespace Valtelor {
	
	public class FlagObjectRequest : APIRequest {
		
		#region Constructors
		
		/// <summary>
		/// The parameterless form chains with NOT_USED and id 0, and 0 is one of the values listed
		/// in the id's FieldRequiresValidation attribute.
		/// </summary>
		public FlagObjectRequest() : this(FlagObjectType.NOT_USED, 0L) { }
		public FlagObjectRequest(FlagObjectType objectType, long objectId) : base(RequestType.None) {
            // The enum goes out by its name, as ToString gives it.
            this.ItemBeingFlaggedType = objectType.ToString();
            this.ItemBeingFlaggedId = objectId;
		}
		
		#endregion
		
		#region Properties
		
		[Required, FieldData("itemBeingFlaggedType"), FieldRequiresValidation(null, "")]
		public string ItemBeingFlaggedType { get; set; }

		[Required, FieldData("itemBeingFlaggedId"), FieldRequiresValidation(null, 0)]
		public long ItemBeingFlaggedId { get; set; }

        /// <summary>
        /// The description is optional, with null and empty listed in IgnoreOnValues.
        /// </summary>
        [FieldData("flagDescription"), Optional, IgnoreOnValues(null, ""), DefaultValue("")]
		public string FlagDescription { get; set; }
		
		#endregion
		
		#region Public Methods
		
		public override void Initialize() {
			base.Initialize();
			API = string.Format("/api/{0}/flag", APIRequest.API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		#endregion
	}
}

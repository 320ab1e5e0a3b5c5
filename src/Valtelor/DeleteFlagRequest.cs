/*
 * Builds a POST to the versioned flag/delete endpoint for one flagged item given by type and id,
 * and requires a valid identifier. The type is sent as the enum member's name string, set either
 * by the constructor or by setItemBeingFlaggedType. The no-argument constructor uses NOT_USED and
 * 0, values that appear in the fields' validation marks.
 */
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Valtelor
{
    public class DeleteFlagRequest : APIRequest
    {
        public DeleteFlagRequest() :
            this(FlagObjectType.NOT_USED, 0L)
        {
        }

        public DeleteFlagRequest(FlagObjectType objectType, long objectId) :
            base(RequestType.None)
        {
            // ToString gives the enum member name, so NOT_USED becomes the text "NOT_USED", which
            // matches a value in the validation mark below.
            ItemBeingFlaggedType = objectType.ToString();
            ItemBeingFlaggedId = objectId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/flag/delete", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
        }
		
        #region Request Fields

        [FieldData("itemBeingFlaggedType")]
        [Required]
        [FieldRequiresValidation(null, "", "NOT_USED")]
        public string ItemBeingFlaggedType { get; set; }

        [FieldData("itemBeingFlaggedId")]
        [Required]
        [FieldRequiresValidation(null, 0)]
        public long ItemBeingFlaggedId { get; set; }
		
        #endregion

        public void setItemBeingFlaggedType(FlagObjectType objectType)
        {
            ItemBeingFlaggedType = objectType.ToString();
        }
    }
}

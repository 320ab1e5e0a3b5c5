/*
 * Builds a POST to the versioned like endpoint for one likable item given by type and id, and
 * requires a valid identifier. Unlike the flag request, the type stays an enum value rather than
 * its name string, and the no-argument constructor sets neither field.
 */
namespace Valtelor
{
    public class DeleteLikePostRequest : APIRequest
    {
        public DeleteLikePostRequest()
        {
        }
        
        public DeleteLikePostRequest(FlagObjectType objectType, long objectId) :
            base(RequestType.None)
        {
            LikableType = objectType;
            LikableId = objectId;
        }
        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/like", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }
		
        #region Request Fields

        [FieldData("likableType")]
        [Required]
        [FieldRequiresValidation(FlagObjectType.NOT_USED)]
        public FlagObjectType LikableType { get; set; }
		
        [FieldData("likableId")]
        [Required]
        [FieldRequiresValidation(0)]
        public long LikableId {get;set;}
		
        #endregion
    }
}

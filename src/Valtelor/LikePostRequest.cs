/*
 * Likes or unlikes an object, named by its FlagObjectType and id, through a POST to the versioned
 * like endpoint.
 */
using System.ComponentModel;

using Valtelor.Services.Requests;

namespace Valtelor
{
	public class LikePostRequest : APIRequest
	{
		/// <summary>
		/// The parameterless constructor leaves LikableType and LikableId at their type defaults,
		/// so callers set both afterwards.
		/// </summary>
		public LikePostRequest()
		{}
		
		public LikePostRequest(FlagObjectType objectType, long objectId)
			: base (RequestType.None)
		{
			LikableType = objectType;
			LikableId = objectId;
		}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/like", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		/// <summary>
		/// Both identifying fields pass the value listed for validation, NOT_USED and 0
		/// respectively, to FieldRequiresValidation.
		/// </summary>
		[Required]
		[FieldData("likableType")]
		[FieldRequiresValidation(new object[]{FlagObjectType.NOT_USED})]
		public FlagObjectType LikableType { get; set; }
		
		[Required]
		[FieldData("likableId")]
		[FieldRequiresValidation(new object[]{0})]
		public long LikableId { get; set; }
		
		[Required]
		[FieldData("like")]
		[DefaultValue(true)]
		public bool Like { get; set; }
	}
}

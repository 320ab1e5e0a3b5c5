/*
 * Requests one album by id from the consumer album endpoint, as a POST that needs a valid
 * identifier.
 */
using Valtelor.Services;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Newtonsoft;
using Newtonsoft.Json;

namespace Valtelor {
    public class GetAlbumRequest : APIRequest {

        #region Constructors
		
		/// <summary>
		/// The parameterless constructor leaves AlbumId at 0 and does not pass RequestType.None to
		/// the base as the other constructor does.
		/// </summary>
		public GetAlbumRequest() {}
		public GetAlbumRequest(long albumId) : base(RequestType.None) {
            AlbumId = albumId;
		}
		
		#endregion
		
		#region Properties
		
		[Required, FieldData("albumId")]
		public long AlbumId { get; set; }
		
		#endregion
		
		#region Public Methods
		
		public override void Initialize() {
            base.Initialize();

            API = string.Format("/api/{0}/consumer/album/get", APIRequest.API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		#endregion
    }
}

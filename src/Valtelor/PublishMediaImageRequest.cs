/*
 * Uploads one PNG image as binary data named screenshot.png to the versioned consumer media add
 * endpoint with a POST.
 */
using Valtelor.Services.Requests;

namespace Valtelor
{
	public class PublishMediaImageRequest : APIRequest
	{
		public PublishMediaImageRequest()
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/media/add", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		#region ADD PARAMS
		/// <summary>
		/// The Required image is passed as raw bytes; FieldRequiresValidation is given null.
		/// </summary>
		[Required]
		[BinaryData("media", "screenshot.png", "image/png")]
		[FieldRequiresValidation(null)]
		public byte[] Image { get; set; }
		#endregion
	}
}

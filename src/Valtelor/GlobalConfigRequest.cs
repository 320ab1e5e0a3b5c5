/*
 * Fetches one global config entry by id through a POST to the versioned config endpoint. The
 * parameterless constructor asks for id 0, and Initialize fixes the endpoint and flags after the
 * base setup.
 */
using Valtelor.Services.Requests;

namespace Valtelor
{
	public class GlobalConfigRequest : APIRequest
	{
		public GlobalConfigRequest()
			: this(0)
		{}
		
		public GlobalConfigRequest(long globalConfigId)
			: base (RequestType.None)
		{
			GlobalConfigId = globalConfigId;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/config/get", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		[FieldData("globalConfigId")]
		[Required]
		public long GlobalConfigId { get; set; }
		
	}
}

/*
 * Posts to the consumer getfbtoken endpoint with no fields of its own and requires a valid
 * identifier. It attaches no reply handlers of its own.
 */
using Newtonsoft;
using Newtonsoft.Json;
using Valtelor.Services.DTO;
using Valtelor.Services.Requests;
using Valtelor.Services.Responses;
using Valtelor.Services.Exceptions;
using UnityEngine;

namespace Valtelor {
	public class GetFBTokenRequest : APIRequest {

		#region Constructors

        public GetFBTokenRequest()  : base(RequestType.None) { }

		#endregion

		#region Public Methods

		public override void Initialize() {
			base.Initialize();
            API = string.Format("/api/{0}/consumer/getfbtoken", APIRequest.API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		#endregion
	}
}

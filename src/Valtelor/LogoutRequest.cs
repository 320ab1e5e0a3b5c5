/*
 * Sends a POST to the versioned logout endpoint that requires a valid identifier and carries no
 * fields of its own.
 */
using UnityEngine;


using Valtelor.Services.Requests;
using Valtelor.Services.Responses;
using Valtelor.Services.Exceptions;

using Newtonsoft.Json;

namespace Valtelor
{
	public class LogoutRequest : APIRequest
	{
		public LogoutRequest()
		{}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/logout", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
	}
	
}

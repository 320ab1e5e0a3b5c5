/*
 * Asks for one tournament by mission id and sends the outcome to ValtelorAPI's tournament events.
 * The constructor wires three handlers. Completion parses the body, error forwards the raw
 * response text, and failure reports a fixed no-connection message. A completed body is checked in
 * turn for JSON, for a null envelope and for the envelope's valid flag. Only then is it
 * deserialized as a wrapped MissionResponse.
 */
using UnityEngine;

using Newtonsoft.Json;

using Valtelor.Services;
using Valtelor.Services.Requests;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Requests.Attributes;

namespace Valtelor
{
	public class GetTournamentRequest : APIRequest
	{
		public GetTournamentRequest(long missionId, string includeScores)
			: base(RequestType.None)
		{
			// The handlers are attached here, so every instance reports through ValtelorAPI
			// without extra setup by the caller.
			OnRequestCompletion += MyOnComplete;
			OnRequestError += MyOnError;
			OnRequestFailed += MyOnFailure;
			
			MissionId = missionId;
			IncludeScores = includeScores;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/tournament/get", API_VERSION);
			// Unlike most requests in this set, this one does not demand a valid identifier.
			RequiresValidIdentifier = false;
			IsPost = true;
		}
		
		[Required]
		[FieldData("missionId")]
		public long MissionId { get; set; }

		[Optional]
		[FieldData("includeScores")]
		[IgnoreOnValues(new object[]{""})]
		public string IncludeScores { get; set; }
		
		void MyOnComplete(APIRequest request)
		{
			string response = request.Response;

			if(IsValidJson(response))
			{
				ValtelorResponse resultStatus = request.GetResponse<ValtelorResponse>();
				// A null envelope means the JSON did not fit ValtelorResponse. A format-mismatch
				// exception is posted and parsing stops there.
				if(resultStatus == null)
				{
					ValtelorAPI.PostOnGetTournamentException(new ValtelorJsonFormatMismatchException(response, typeof(ValtelorResponse)));
					return;
				}
				
				if(resultStatus.valid)
				{
					MissionResponse mission = null;
					
					try
					{
						var wrapped = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(response);
						mission = wrapped.item;
					}
					catch(System.Exception ex)
					{
						// On a deserialization error two exceptions are posted, first the original
						// and then a mismatch naming MissionResponse. The early return keeps the
						// success event from firing.
						ValtelorAPI.PostOnGetTournamentException(ex);
						ValtelorAPI.PostOnGetTournamentException(new ValtelorJsonFormatMismatchException(response, typeof(MissionResponse)));
						return;
					}
					
					ValtelorAPI.PostOnGetTournamentSuccess(mission);
				}
				else
					ValtelorAPI.PostOnGetTournamentInvalid(resultStatus);
			}
			else
			{
				// Non-JSON bodies are split into HTML pages, which are reported with the API path
				// and the signed URL, and any other format.
				if(IsHTML(response))
					ValtelorAPI.PostOnGetTournamentException(new ValtelorHTMLException(response){ API = request.API, Params = SignedURL});
				else
				{
					ValtelorUnknownResponseFormatException ex = new ValtelorUnknownResponseFormatException(response);
					ValtelorAPI.PostOnGetTournamentException(ex);
				}
			}
		}
		
		void MyOnError(APIRequest request)
		{	
			ValtelorAPI.PostOnGetTournamentFailure(request.Response);
		}
		
		void MyOnFailure(APIRequest request)
		{	
			ValtelorAPI.PostOnGetTournamentFailure("Not connected to the internet");
		}
	}
}

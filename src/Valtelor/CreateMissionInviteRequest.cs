/*
 * Sends a POST to the versioned mission/invite/create endpoint for one mission id and turns the
 * server's reply into ValtelorAPI mission-invite callbacks. The completion handler checks the body
 * in stages. A non-JSON body becomes an HTML or unknown-format exception, and a body that does not
 * read as a ValtelorResponse becomes a format mismatch. An invalid reply goes to the invalid
 * callback, and a valid one is deserialized as a wrapped MissionResponse whose item goes to the
 * success callback.
 */
using System;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Valtelor
{
    /// <summary>
    /// Creates an invite for a mission. The handlers are attached in the constructor, so every
    /// instance reports through the ValtelorAPI mission-invite callbacks.
    /// </summary>
    public class CreateMissionInviteRequest : APIRequest
    {
        public CreateMissionInviteRequest(long missionId) :
            base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;

            MissionId = missionId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/mission/invite/create", API_VERSION);
            // Unlike the account and connection requests, this one does not require a valid
            // identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #region Request Fields

        [FieldData("missionId")]
        [Required]
        [FieldRequiresValidation(0)]
        public long MissionId { get; set; }

        [FieldData("includeGameData")]
        [Optional]
        [DefaultValue(false)]
        public bool IncludeGameData { get; set; }

        #endregion

        private void MyOnComplete(APIRequest request)
		{
			string JSONResponse = request.Response;
			if(!IsValidJson(JSONResponse))
			{
				if(IsHTML(JSONResponse))
				{
					ValtelorHTMLException error = new ValtelorHTMLException(JSONResponse);
					error.API = request.API;
					// The exception carries the request's API path and SignedURL along with the
					// HTML body.
					error.Params = SignedURL;
					ValtelorAPI.PostOnCreateMissionInviteException(error);
				}
				else
				{
					// This result is slightly less than ideal but is a form of protecting against unhandled crashes.
					ValtelorUnknownResponseFormatException x = new ValtelorUnknownResponseFormatException(JSONResponse);
					ValtelorAPI.PostOnCreateMissionInviteException(x);
				}
				// Every non-JSON branch stops here, so GetResponse is reached only for a body that
				// passed IsValidJson.
				return;
			}
			ValtelorResponse JSONResponseObject = request.GetResponse<ValtelorResponse>();
			if(JSONResponseObject == null)
			{
				ValtelorAPI.PostOnCreateMissionInviteException( new ValtelorJsonFormatMismatchException( JSONResponse, typeof(ValtelorResponse) ) );
				return;
			}
			if(JSONResponseObject.valid == true)
			{
			 
				MissionResponse MissionJSONObject = null;
				try
				{
					// The body is parsed a second time as the wrapped typed response. Any
					// exception here, including one from reading item off a null result, is caught
					// below.
					WrappedValtelorResponse<MissionResponse> wrappedResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(JSONResponse);
					MissionJSONObject = wrappedResponse.item;
				}
				catch(Exception missionException)
				{
					// A single failure fires two exception callbacks: the caught exception first,
					// then a format mismatch naming MissionResponse.
					ValtelorAPI.PostOnCreateMissionInviteException( missionException );
					ValtelorAPI.PostOnCreateMissionInviteException( new ValtelorJsonFormatMismatchException( JSONResponse, typeof( MissionResponse ) ) );
					return;
				}
				ValtelorAPI.PostOnCreateMissionInviteSuccess( MissionJSONObject );
			}
			else
			{
				ValtelorAPI.PostOnCreateMissionInviteInvalid ( JSONResponseObject );
			}       
			
        }

        private void MyOnError(APIRequest request)
        {
            // On error, the raw response body, not a fixed message, is passed to the failure
            // callback.
            ValtelorAPI.PostOnCreateMissionInviteFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            ValtelorAPI.PostOnCreateMissionInviteFailure("Not connected to the internet");
        }
    }
}

/*
 * Fetches one mission by id, as a POST that needs no valid identifier. The constructor wires three
 * handlers that report through the ValtelorAPI GetMission callbacks. The completion handler checks
 * in turn that the reply is JSON, that it fits ValtelorResponse, and whether it is valid. It then
 * unwraps the MissionResponse from the item of a WrappedValtelorResponse and posts that item as
 * success.
 */
using System;
using Newtonsoft;
using Newtonsoft.Json;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using UnityEngine;

namespace Valtelor {
    public class GetMissionRequest : APIRequest {

        #region Constructors

        /// <summary>
        /// The mission id is the only value set here and goes out under "missionId".
        /// </summary>
        public GetMissionRequest(long missionId) : base(RequestType.None) {
            OnRequestCompletion += MyOnComplete;
            OnRequestError      += MyOnError;
            OnRequestFailed     += MyOnFailure;

            MissionId = missionId;
        }

        #endregion

        #region Properties

        [Required, FieldData("missionId")]
        public long MissionId { get; set; }

        #endregion

        #region Public Methods

        public override void Initialize() {
            base.Initialize();
            API                     = string.Format("/api/{0}/mission/get", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost                  = true;
        }

        #endregion

        #region Private Methods

        private void MyOnComplete(APIRequest request) {
            string result = request.Response;
            // Non-JSON replies stop here: HTML produces an exception carrying the API path and
            // signed URL, and any other text produces an unknown-format exception.
            if (!IsValidJson(result)) {
                if (IsHTML(result)) {
                    ValtelorAPI.PostOnGetMissionException(new ValtelorHTMLException(result) { API = request.API, Params = SignedURL });
                } else {
                    var retException = new ValtelorUnknownResponseFormatException(result);
                    ValtelorAPI.PostOnGetMissionException(retException);
                }
                return;
            }

            // Parses only the envelope to reach the valid flag; a null result is posted as a
            // mismatch against ValtelorResponse.
            var response = request.GetResponse<ValtelorResponse>();
            if (response == null) {
                ValtelorAPI.PostOnGetMissionException(new ValtelorJsonFormatMismatchException(result, typeof(ValtelorResponse)));
                return;
            }

            if (response.valid) {
                MissionResponse returnResult = null;
                try {
                    // Unwraps item from the reply; any exception here, including from a null
                    // wrapper, posts the caught exception and then a MissionResponse mismatch,
                    // with no success.
                    var wrappedResult = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(result);
                    returnResult = wrappedResult.item;
                } catch (Exception ex) {
                    ValtelorAPI.PostOnGetMissionException(ex);
                    ValtelorAPI.PostOnGetMissionException(new ValtelorJsonFormatMismatchException(result, typeof(MissionResponse)));
                    return;
                }
                ValtelorAPI.PostOnGetMissionSuccess(returnResult);
            } else {
                ValtelorAPI.PostOnGetMissionInvalid(response);
            }
        }

        /// <summary>
        /// Errors forward the raw response text, and failures forward a fixed no-connection
        /// message.
        /// </summary>
        private void MyOnError(APIRequest request) {
            ValtelorAPI.PostOnGetMissionFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request) {
            ValtelorAPI.PostOnGetMissionFailure("Not connected to the internet");
        }
        #endregion
    }
}

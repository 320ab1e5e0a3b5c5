/*
 * Asks the tournament substitute endpoint for a replacement player, as a POST that needs no valid
 * identifier. The constructor only attaches the handlers, so callers set the ids through the
 * properties before sending. The completion handler checks the reply is JSON, fits
 * ValtelorResponse, and is valid. It then parses the whole reply as
 * WrappedValtelorResponse<AccountShortResponse> and posts that wrapper as success. Errors and
 * failures go to the failure callback.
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
    public class GetSubstitutePlayerRequest : APIRequest {

        #region Constructors

        /// <summary>
        /// No ids are set here, so the required properties keep their default 0 until the caller
        /// assigns them.
        /// </summary>
        public GetSubstitutePlayerRequest() : base(RequestType.None) {
            OnRequestCompletion += MyOnComplete;
            OnRequestError      += MyOnError;
            OnRequestFailed     += MyOnFailure;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Tournament, round and match ids go out under the keys missionId, packId and gameLevelId,
        /// not under names matching the properties.
        /// </summary>
        [Required, FieldData("missionId")]
        public long TournamentId { get; set; }

        [Required, FieldData("packId")]
        public long RoundId { get; set; }

        [Required, FieldData("gameLevelId")]
        public long MatchId { get; set; }

        /// <summary>
        /// GameId is optional, with 0 listed in IgnoreOnValues.
        /// </summary>
        [Optional, IgnoreOnValues(0L), FieldData("gameId")]
        public long GameId { get; set; }

        #endregion

        #region Public Methods

        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/substitute", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #endregion

        #region Private Methods

        private void MyOnComplete(APIRequest request) {
            string result = request.Response;
            // A non-JSON reply is reported as an HTML exception with the API path and signed URL,
            // or else as an unknown-format exception, and the method stops.
            if (!IsValidJson(result)) {
                if (IsHTML(result)) {
                    ValtelorAPI.PostOnGetSubstitutePlayerException(new ValtelorHTMLException(result) { API = request.API, Params = SignedURL });
                } else {
                    var retException = new ValtelorUnknownResponseFormatException(result);
                    ValtelorAPI.PostOnGetSubstitutePlayerException(retException);
                }
                return;
            }

            // Only the envelope is read here to check valid; a null result is posted as a mismatch
            // against ValtelorResponse.
            var response = request.GetResponse<ValtelorResponse>();
            if (response == null) {
                ValtelorAPI.PostOnGetSubstitutePlayerException(new ValtelorJsonFormatMismatchException(result, typeof(ValtelorResponse)));
                return;
            }

            if (response.valid) {
                WrappedValtelorResponse <AccountShortResponse> returnResult = null;
                try {
                    // The whole wrapper is kept and passed to success, not just its item. A parse
                    // error posts the caught exception and then a mismatch naming the wrapper
                    // type.
                    returnResult = JsonConvert.DeserializeObject<WrappedValtelorResponse<AccountShortResponse>>(result);
                } catch (Exception ex) {
                    ValtelorAPI.PostOnGetSubstitutePlayerException(ex);
                    ValtelorAPI.PostOnGetSubstitutePlayerException(new ValtelorJsonFormatMismatchException(result, typeof(WrappedValtelorResponse<AccountShortResponse>)));
                    return;
                }

                ValtelorAPI.PostOnGetSubstitutePlayerSuccess(returnResult);
            } else {
                ValtelorAPI.PostOnGetSubstitutePlayerInvalid(response);
            }
        }

        /// <summary>
        /// Errors hand on the raw response text as the failure message.
        /// </summary>
        private void MyOnError(APIRequest request) {
            ValtelorAPI.PostOnGetSubstitutePlayerFailure(request.Response);
        }

        /// <summary>
        /// Failures hand on a fixed no-connection message.
        /// </summary>
        private void MyOnFailure(APIRequest request) {
            ValtelorAPI.PostOnGetSubstitutePlayerFailure("Not connected to the internet");
        }
        #endregion
    }
}

/*
 * Fetches a score for a mission, game, pack and level under a given app key, as a POST that needs
 * no valid identifier. The constructor attaches the handlers and stores all five values. The
 * completion handler sorts the reply into four outcomes: a non-JSON error, an envelope mismatch,
 * an invalid reply, or a valid reply. For a valid reply, the ScoreResponse inside a
 * WrappedValtelorResponse is unwrapped and posted to the GetScore success callback. Transport
 * errors and failures go to the failure callback.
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
    public class GetScoreRequest : APIRequest {

        #region Constructors

        /// <summary>
        /// The handlers are attached before the ids are stored. Each id goes out under its own key:
        /// missionId, gameId, packId and levelId.
        /// </summary>
        public GetScoreRequest(string appKey, long missionId, long gameId, long packId, long levelId) : base(RequestType.None) {
            OnRequestCompletion += MyOnComplete;
            OnRequestError      += MyOnError;
            OnRequestFailed     += MyOnFailure;

            AppKey = appKey;
            MissionId = missionId;
            GameId = gameId;
            PackId = packId;
            LevelId = levelId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each of the four ids is optional and marked FieldRequiresValidation(0).
        /// </summary>
        [Optional, FieldRequiresValidation(0), FieldData("missionId")]
        public long MissionId { get; set; }

        [Optional, FieldRequiresValidation(0), FieldData("gameId")]
        public long GameId { get; set; }

        [Optional, FieldRequiresValidation(0), FieldData("packId")]
        public long PackId { get; set; }

        [Optional, FieldRequiresValidation(0), FieldData("levelId")]
        public long LevelId { get; set; }
        #endregion

        #region Public Methods

        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/score/get", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #endregion

        #region Private Methods

        private void MyOnComplete(APIRequest request) {
            string result = request.Response;
            // Invalid JSON is split into an HTML exception, which keeps the API path and signed
            // URL, and an unknown-format exception for anything else; neither path continues.
            if (!IsValidJson(result)) {
                if (IsHTML(result)) {
                    ValtelorAPI.PostOnGetScoreException(new ValtelorHTMLException(result) { API = request.API, Params = SignedURL });
                } else {
                    var retException = new ValtelorUnknownResponseFormatException(result);
                    ValtelorAPI.PostOnGetScoreException(retException);
                }
                return;
            }

            // The envelope is parsed only for its valid flag, and a null result is posted as a
            // mismatch against ValtelorResponse.
            var response = request.GetResponse<ValtelorResponse>();
            if (response == null) {
                ValtelorAPI.PostOnGetScoreException(new ValtelorJsonFormatMismatchException(result, typeof(ValtelorResponse)));
                return;
            }

            if (response.valid) {
                ScoreResponse returnResult = null;
                try {
                    // Takes item from the wrapper inside the try. If parsing or unwrapping throws,
                    // the caught exception and a ScoreResponse mismatch are both posted, and the
                    // success callback is skipped.
                    var wrappedResult = JsonConvert.DeserializeObject<WrappedValtelorResponse<ScoreResponse>>(result);
                    returnResult = wrappedResult.item;
                } catch (System.Exception ex) {
                    ValtelorAPI.PostOnGetScoreException(ex);
                    ValtelorAPI.PostOnGetScoreException(new ValtelorJsonFormatMismatchException(result, typeof(ScoreResponse)));
                    return;
                }

                ValtelorAPI.PostOnGetScoreSuccess(returnResult);
            } else {
                // The server answered in JSON but marked the reply as not valid, and the parsed
                // envelope is passed on as is.
                ValtelorAPI.PostOnGetScoreInvalid(response);
            }
        }

        /// <summary>
        /// The raw response text is forwarded as the failure message on error.
        /// </summary>
        private void MyOnError(APIRequest request) {
            ValtelorAPI.PostOnGetScoreFailure(request.Response);
        }

        /// <summary>
        /// A failed request reports a fixed no-connection message instead of any response text.
        /// </summary>
        private void MyOnFailure(APIRequest request) {
            ValtelorAPI.PostOnGetScoreFailure("Not connected to the internet");
        }
        #endregion
    }
}

/*
 * Sends a tournament search as a POST that needs no valid identifier, with a filter string chosen
 * by the caller. The three handlers attached in the constructor report every outcome through the
 * ValtelorAPI FindTournaments callbacks. Non-JSON replies become HTML or unknown-format
 * exceptions, and JSON that does not fit ValtelorResponse becomes a mismatch. A reply with valid
 * unset goes to the invalid callback, and a valid one is parsed as MissionSearchResponse and
 * posted as success.
 */
using System;
using System.ComponentModel;
using Newtonsoft;
using Newtonsoft.Json;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;

namespace Valtelor {
    public class FindTournamentsRequest : APIRequest {

        #region Constructors

        /// <summary>
        /// The filter argument is stored as given, null included, and goes out under the key
        /// "filter".
        /// </summary>
        public FindTournamentsRequest(string appKey, string filter) : base(RequestType.None) {
            OnRequestCompletion += MyOnComplete;
            OnRequestError      += MyOnError;
            OnRequestFailed     += MyOnFailure;

            AppKey  = appKey;
            Filter  = filter;
        }

        #endregion
        #region Properties

        [FieldData("filter"), Optional, DefaultValue("UPCOMING")]
        public string Filter { get; set; }

        #endregion

        #region Public Methods

        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/search", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #endregion

        #region Private Methods

        private void MyOnComplete(APIRequest request) {
            string result = request.Response;
            // Replies that are not JSON end here: HTML gets an exception carrying the API path and
            // signed URL, and other text gets an unknown-format exception.
            if (!IsValidJson(result)) {
                if (IsHTML(result)) {
                    ValtelorAPI.PostOnFindTournamentsException(new ValtelorHTMLException(result) { API = request.API, Params = SignedURL });
                } else {
                    var retException = new ValtelorUnknownResponseFormatException(result);
                    ValtelorAPI.PostOnFindTournamentsException(retException);
                }
                return;
            }

            // Reads only the common envelope to check the valid flag; a null result is reported as
            // a mismatch against ValtelorResponse.
            var response = request.GetResponse<ValtelorResponse>();
            if (response == null) {
                ValtelorAPI.PostOnFindTournamentsException(new ValtelorJsonFormatMismatchException(result, typeof(ValtelorResponse)));
                return;
            }

            if (response.valid) {
                MissionSearchResponse returnResult = null;
                try {
                    // The full reply is parsed as MissionSearchResponse. If that throws, both the
                    // original exception and a mismatch exception go to the exception callback,
                    // and success is skipped.
                    returnResult = JsonConvert.DeserializeObject<MissionSearchResponse>(result);
                } catch (Exception ex) {
                    ValtelorAPI.PostOnFindTournamentsException(ex);
                    ValtelorAPI.PostOnFindTournamentsException(new ValtelorJsonFormatMismatchException(result, typeof(MissionSearchResponse)));
                    return;
                }

                ValtelorAPI.PostOnFindTournamentsSuccess(returnResult);
            } else {
                ValtelorAPI.PostOnFindTournamentsInvalid(response);
            }
        }

        /// <summary>
        /// An error event forwards the raw response text, while a failed request reports a fixed
        /// no-connection string.
        /// </summary>
        private void MyOnError(APIRequest request) {
            ValtelorAPI.PostOnFindTournamentsFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request) {
            ValtelorAPI.PostOnFindTournamentsFailure("Not connected to the internet");
        }
        #endregion
    }
}

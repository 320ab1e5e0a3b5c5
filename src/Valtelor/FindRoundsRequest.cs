/*
 * Sends a tournament round search as a POST that needs no valid identifier. The constructor
 * subscribes three handlers. MyOnComplete sorts a finished reply into one of four outcomes: an
 * HTML or unknown-format error, a JSON shape mismatch, an invalid reply, or a parsed
 * RoundSearchResponse. MyOnError forwards the raw response text as a failure, and MyOnFailure
 * reports a fixed no-connection message.
 */
using System;
using Newtonsoft;
using Newtonsoft.Json;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;

namespace Valtelor {
    /// <summary>
    /// Round search. The result reaches ValtelorAPI through the FindRounds callbacks and is never
    /// returned.
    /// </summary>
    public class FindRoundsRequest : APIRequest {

        #region Constructors

        /// <summary>
        /// The app key is the only request value the constructor sets; the handlers are attached
        /// before it.
        /// </summary>
        public FindRoundsRequest(string appKey) : base(RequestType.None) {
            OnRequestCompletion += MyOnComplete;
            OnRequestError      += MyOnError;
            OnRequestFailed     += MyOnFailure;

            AppKey = appKey;
        }

        #endregion

        #region Public Methods

        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/round/search", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #endregion

        #region Private Methods

        private void MyOnComplete(APIRequest request) {
            string result = request.Response;
            // Non-JSON text is split two ways: HTML becomes an exception carrying the API path and
            // signed URL, and anything else becomes an unknown-format exception. Either way the
            // method returns without posting anything more.
            if (!IsValidJson(result)) {
                if (IsHTML(result)) {
                    ValtelorAPI.PostOnFindRoundsException(new ValtelorHTMLException(result) { API = request.API, Params = SignedURL });
                } else {
                    var retException = new ValtelorUnknownResponseFormatException(result);
                    ValtelorAPI.PostOnFindRoundsException(retException);
                }
                return;
            }

            // The reply is first read as the generic ValtelorResponse only to get its valid flag;
            // a null here means the JSON did not fit that shape.
            var response = request.GetResponse<ValtelorResponse>();
            if (response == null) {
                ValtelorAPI.PostOnFindRoundsException(new ValtelorJsonFormatMismatchException(result, typeof(ValtelorResponse)));
                return;
            }

            if (response.valid) {
                RoundSearchResponse returnResult = null;
                try {
                    // A valid reply is parsed again, in full, as RoundSearchResponse. On a parse
                    // error the caught exception and a mismatch exception are both posted, and no
                    // success follows.
                    returnResult = JsonConvert.DeserializeObject<RoundSearchResponse>(result);
                } catch (Exception ex) {
                    ValtelorAPI.PostOnFindRoundsException(ex);
                    ValtelorAPI.PostOnFindRoundsException(new ValtelorJsonFormatMismatchException(result, typeof(RoundSearchResponse)));
                    return;
                }

                ValtelorAPI.PostOnFindRoundsSuccess(returnResult);
            } else {
                ValtelorAPI.PostOnFindRoundsInvalid(response);
            }
        }

        /// <summary>
        /// Posts the raw response text as the failure message.
        /// </summary>
        private void MyOnError(APIRequest request) {
            ValtelorAPI.PostOnFindRoundsFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request) {
            ValtelorAPI.PostOnFindRoundsFailure("Not connected to the internet");
        }

        #endregion
    }
}

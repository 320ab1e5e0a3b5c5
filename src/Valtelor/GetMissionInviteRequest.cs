/*
 * Fetches a mission invite by mission id, as a POST that needs no valid identifier. Handlers
 * attached in the constructor route every outcome to the ValtelorAPI GetMissionInvite callbacks.
 * Non-JSON replies become HTML or unknown-format exceptions, and JSON that does not fit
 * ValtelorResponse becomes a mismatch. A reply with valid unset goes to the invalid callback. A
 * valid one is parsed as a WrappedValtelorResponse, and only its MissionResponse item is posted as
 * success.
 */
using Valtelor.Services;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using Newtonsoft;
using Newtonsoft.Json;

namespace Valtelor {
    public class GetMissionInviteRequest : APIRequest {

        #region Constructors

        /// <summary>
        /// Both values come from the caller; includeScores is a string and is sent as given under
        /// "includeScores".
        /// </summary>
        public GetMissionInviteRequest(long missionId, string includeScores) : base(RequestType.None) {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;

            MissionId = missionId;
            IncludeScores = includeScores;
        }

        #endregion

        #region Properties

        [Required, FieldData("missionId")]
        public long MissionId { get; set; }

        [FieldData("includeScores"), Optional]
        public string IncludeScores { get; set; }

        #endregion

        #region Public Methods

        public override void Initialize() {
            base.Initialize();
            API = string.Format("/api/{0}/mission/invite/get", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #endregion

        #region Private Methods

        private void MyOnComplete(APIRequest request) {
            string result = request.Response;
            // Text that is not JSON is reported as an HTML exception with the API path and signed
            // URL, or otherwise as an unknown-format exception, and nothing else is posted.
            if (!IsValidJson(result)) {
                if (IsHTML(result)) {
                    ValtelorAPI.PostOnGetMissionInviteException(new ValtelorHTMLException(result) { API = request.API, Params = SignedURL });
                } else {
                    var retException = new ValtelorUnknownResponseFormatException(result);
                    ValtelorAPI.PostOnGetMissionInviteException(retException);
                }
                return;
            }

            // The common envelope is read first to get the valid flag; null means the JSON did not
            // match ValtelorResponse.
            var response = request.GetResponse<ValtelorResponse>();
            if (response == null) {
                ValtelorAPI.PostOnGetMissionInviteException(new ValtelorJsonFormatMismatchException(result, typeof(ValtelorResponse)));
                return;
            }

            if (response.valid) {
                MissionResponse returnResult = null;
                try {
                    // The mission sits inside the wrapper's item. Reading item is inside the try,
                    // so a null wrapper is also caught and sent to the exception callback. That
                    // path posts two exceptions: the caught one, then a mismatch naming
                    // MissionResponse.
                    var wrappedResult = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(result);
                    returnResult = wrappedResult.item;
                } catch (System.Exception ex) {
                    ValtelorAPI.PostOnGetMissionInviteException(ex);
                    ValtelorAPI.PostOnGetMissionInviteException(new ValtelorJsonFormatMismatchException(result, typeof(MissionResponse)));
                    return;
                }

                ValtelorAPI.PostOnGetMissionInviteSuccess(returnResult);
            } else {
                ValtelorAPI.PostOnGetMissionInviteInvalid(response);
            }
        }

        /// <summary>
        /// An error event passes on the raw response text, and a failed request passes on a fixed
        /// no-connection message.
        /// </summary>
        private void MyOnError(APIRequest request) {
            ValtelorAPI.PostOnGetMissionInviteFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request) {
            ValtelorAPI.PostOnGetMissionInviteFailure("Not connected to the internet");
        }

        #endregion
    }
}

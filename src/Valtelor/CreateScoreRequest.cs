/*
 * Submits a score as a POST to the versioned score/create endpoint without requiring a valid
 * identifier, and reports the outcome in stages. A non-JSON body becomes an HTML or unknown-format
 * exception, and a body that does not read as a ValtelorResponse becomes a format mismatch. An
 * invalid reply goes to the invalid callback, and a valid one is deserialized as a wrapped
 * ScoreResponse whose item goes to the success callback. The error handler passes the response
 * body to the failure callback, and the failed handler passes a fixed not-connected message.
 */
using System;
using UnityEngine;

using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;
using Newtonsoft.Json;
using System.Xml.Serialization;


namespace Valtelor
{
    /// <summary>
    /// Submits a score. The constructor fills every field and attaches handlers that report through
    /// the ValtelorAPI score callbacks.
    /// </summary>
    public class CreateScoreRequest : APIRequest
    {
        public CreateScoreRequest(string appKey, long missionId, long gameId, long packId, long levelId, int points, int timeTaken):
            base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;
            
            AppKey = appKey;
            MissionId = missionId;
            GameId = gameId;
            PackId = packId;
            LevelId = levelId;
            // points and timeTaken arrive as int and widen into the long fields Points and
            // TimeTaken.
            Points = points;
            TimeTaken = timeTaken;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/score/create", API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        #region Request Fields

        /// <summary>
        /// The mission, game, pack and level ids are all optional and carry IgnoreOnValues(0L). The
        /// constructor copies them unchanged, 0 included.
        /// </summary>
        [FieldData("missionId")]
        [Optional]
        [IgnoreOnValues(0L)]
        public long MissionId { get; set; }

        [FieldData("gameId")]
        [Optional]
        [IgnoreOnValues(0L)]
        public long GameId { get; set; }

        [FieldData("packId")]
        [Optional]
        [IgnoreOnValues(0L)]
        public long PackId { get; set; }

        [FieldData("gameLevelId")]
        [Optional]
        [IgnoreOnValues(0L)]
        public long LevelId { get; set; }

        [FieldData("points")]
        [Required]
        [DefaultValue(0L)]
        public long Points { get; set; }

        /// <summary>
        /// TimeTaken is the only field whose validation mark names another property, Points, as a
        /// string. Renaming Points means changing this string too.
        /// </summary>
        [FieldData("timeTaken")]
        [Optional]
        [RequiresSecondarValidation("Points", 0L, 0L)]
        public long TimeTaken { get; set; }

        #endregion
        
        private void MyOnComplete(APIRequest request)
        {
            string JSONResponse = request.Response;
            // Each branch that reports an exception returns, so only a body that passed
            // IsValidJson is read with GetResponse.
            if (!IsValidJson(JSONResponse))
            {
                if (IsHTML(JSONResponse))
                {
                    ValtelorHTMLException error = new ValtelorHTMLException(JSONResponse);
                    error.API = request.API;
                    // The exception carries the request's API path and SignedURL along with the
                    // HTML body.
                    error.Params = SignedURL;
                    ValtelorAPI.PostOnCreateScoreException(error);
                }
                else
                {
                    // This result is slightly less than ideal but is a form of protecting against unhandled crashes.
                    ValtelorUnknownResponseFormatException x = new ValtelorUnknownResponseFormatException(JSONResponse);
                    ValtelorAPI.PostOnCreateScoreException(x);
                }
                return;
            }
            ValtelorResponse JSONResponseObject = request.GetResponse<ValtelorResponse>();
            if (JSONResponseObject == null)
            {
                ValtelorAPI.PostOnCreateScoreException(new ValtelorJsonFormatMismatchException(JSONResponse, typeof(ValtelorResponse)));
                return;
            }
            if (JSONResponseObject.valid == true)
            {

                ScoreResponse ScoreJSONObject = null;
                try
                {

					// The body is parsed a second time as the wrapped typed response. An exception
					// here, including one from reading item off a null result, is caught below.
					WrappedValtelorResponse<ScoreResponse> wrappedResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<ScoreResponse>>(JSONResponse);
					ScoreJSONObject = wrappedResponse.item;
					
                }
                catch (Exception missionException)
                {
                    // A single failure fires two exception callbacks: the caught exception, then a
                    // format mismatch naming ScoreResponse.
                    ValtelorAPI.PostOnCreateScoreException(missionException);
                    ValtelorAPI.PostOnCreateScoreException(new ValtelorJsonFormatMismatchException(JSONResponse, typeof(ScoreResponse)));
                    return;
                }
                ValtelorAPI.PostOnCreateScoreSuccess(ScoreJSONObject);
            }
            else
            {
                // A reply with valid set to false is not treated as an exception; the whole parsed
                // ValtelorResponse goes to the invalid callback.
                ValtelorAPI.PostOnCreateScoreInvalid(JSONResponseObject);
            }
        }

        private void MyOnError(APIRequest request)
        {
            ValtelorAPI.PostOnCreateScoreFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            ValtelorAPI.PostOnCreateScoreFailure("Not connected to the internet");
        }
    }
}

/*
 * Sends a POST inviting to a game level, with the app id taken from the menu settings and an
 * optional game level id.
 */
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Requests;
using Valtelor.Services.Requests.Attributes;
using Valtelor.Services.Exceptions;

using Newtonsoft.Json;

namespace Valtelor
{
	public class InviteGameRequest : APIRequest
	{
		public InviteGameRequest()
			: base (RequestType.None)
		{}
		
		public override void Initialize ()
		{
			base.Initialize();
			API = string.Format("/api/{0}/consumer/gamelevel/invite", API_VERSION);
            // AppId is refreshed from MenuManager's settings on every Initialize. The value goes
            // through an int cast before landing in the long property, so a value set earlier is
            // replaced.
            AppId = (int)MenuManager.Instance.AppSettings.AppID;
			RequiresValidIdentifier = true;
			IsPost = true;
		}

        [FieldData("appId")]
        [Required]
        public long AppId { get; set; }

		[Optional]
		[FieldData("gameLevelId")]
		public long GameLevelId { get; set; }
		
	}
}

/*
 * Builds a POST for achievements, optionally for a connected account given by id or email.
 * Initialize also attaches the last known latitude and longitude.
 */
using System.ComponentModel;
using Valtelor.Services;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Newtonsoft;
using Newtonsoft.Json;

namespace Valtelor {
	
	public class GetAchievementsRequest : APIRequest {
		
		#region Constructors
		
		/// <summary>
		/// The parameterless form passes 0, the value listed in IgnoreOnValues on
		/// ConnectionAccountID.
		/// </summary>
		public GetAchievementsRequest() : this(0L) { }
        public GetAchievementsRequest(long connectionAccountId) : base(RequestType.None) {
			this.ConnectionAccountID = connectionAccountId;
		}
		
		#endregion
		
		#region Properties
		
        [FieldData("connectionAccountEmail"), Optional, DefaultValue(""), IgnoreOnValues(null, "")]
		public string ConnectionAccountEmail { get; set; }

        [FieldData("connectionAccountId"), Optional, IgnoreOnValues(0), DefaultValue(0)]
		public long ConnectionAccountID { get; set; }

        [FieldData("includeUndiscovered"), Optional, DefaultValue(true)]
        public bool IncludeUndiscovered { get; set; }
		
		#endregion
		
		#region Public Methods
		
		public override void Initialize() {
			base.Initialize();
            // The endpoint version comes from the APIHandler settings, not from
            // APIRequest.API_VERSION as in the other requests.
            API = string.Format("/api/{0}/consumer/achievement/get", APIHandler.Instance.AppSettings.apiVersion);
			RequiresValidIdentifier = true;
			IsPost = true;

            // The location is copied from LocationContainer when Initialize runs, not when the
            // request is sent.
            Latitude = LocationContainer.Instance.LastLatitude;
            Longitude = LocationContainer.Instance.LastLongitude;

        }
		
		#endregion
	}
}

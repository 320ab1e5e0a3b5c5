/*
 * Posts a mission's invite status to the versioned challenge invite endpoint, optionally asking
 * for the app response back.
 */
using System.ComponentModel;

using Valtelor.Services.Requests;

namespace Valtelor
{
	public class MissionStatusRequest : APIRequest
	{
		public MissionStatusRequest()
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/challenge/invite", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		#region ADD PARAMS
		/// <summary>
		/// MissionId is Required and lists 0 as the value FieldRequiresValidation checks against.
		/// </summary>
		[Required]
		[FieldData("missionId")]
		[FieldRequiresValidation(new object[]{0})]
		public int MissionId { get; set; }

		[Required]
		[FieldData("status")]
		[DefaultValue(MissionInviteStatus.ACTIVE)]
		public MissionInviteStatus Status { get; set; }
		
		[FieldData("returnAppResponse")]
		[DefaultValue(true)]
		[Optional]
		public bool ReturnAppResponse { get; set; }
		#endregion
	}
}

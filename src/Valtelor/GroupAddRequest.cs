/*
 * Describes a POST that creates or updates a consumer connection group. It carries the group's
 * name, asset, member connections, description and three visibility flags. Initialize sets only
 * the endpoint and flags, so every field value comes from the caller. The string fields are tagged
 * to be ignored at null or empty and the id fields at 0L. The three visibility flags carry
 * DefaultValue(true) but no IgnoreOnValues rule.
 */
using System.ComponentModel;

using Valtelor.Services.Requests;

namespace Valtelor
{
	public class GroupAddRequest : APIRequest
	{
		/// <summary>
		/// Passes RequestType.None to the base, like most requests here.
		/// </summary>
		public GroupAddRequest()
			: base (RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/consumer/connection/group", API_VERSION);
			// The request requires a valid identifier and is sent as a POST; both flags are set
			// after the base setup so they override it.
			RequiresValidIdentifier = true;
			IsPost = true;
		}
		
		#region ADD PARAMS
		
		/// <summary>
		/// Leave this empty to use the app name
		/// </summary>
		/// <value>The name.</value>
		[Optional]
		[IgnoreOnValues(new object[]{null, ""})]
		[DefaultValue("")]
		[FieldData("name")]
		public string Name { get; set; }
	
		/// <summary>
		/// Leave this blank to create a new group, or fill it out to update an existing one
		/// </summary>
		[FieldData("groupId")]
		[Optional]
		[IgnoreOnValues(new object[]{0L})]
		[DefaultValue(0L)]
		public long GroupId { get; set; }

		/// <summary>
		/// Leave this blank or set to 0 if you don't want to set a custom asset id
		/// </summary>
		/// <value>The asset identifier.</value>
		[IgnoreOnValues(new object[]{0L})]
		[DefaultValue(0L)]
		[FieldData("assetId")]
		[Optional]
		public long AssetId { get; set; }

		/// <summary>
		/// A '|' seperated string of Facebook ID's
		/// </summary>
		/// <value>The connections.</value>
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("connections")]
		[Optional]
		[DefaultValue("")]
		public string Connections { get; set; }

		/// <summary>
		/// Leave this blank if you do not want to set a custom description
		/// </summary>
		/// <value>The description.</value>
		[IgnoreOnValues(new object[]{null, ""})]
		[FieldData("description")]
		[DefaultValue("")]
		[Optional]
		public string Description { get; set; }
		
		/// <summary>
		/// Should other users be able to view your profile info
		/// </summary>
		[FieldData("canViewProfileInfo")]
		[Optional]
		[DefaultValue(true)]
		public bool CanViewProfileInfo { get; set; }

		/// <summary>
		/// Should other users be able to view your active games
		/// </summary>
		/// <value><c>true</c> if can view game info; otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		[FieldData("canViewGameInfo")]
		[Optional]
		public bool CanViewGameInfo { get; set; }

		/// <summary>
		/// Should other users be able to view your friends
		/// </summary>
		/// <value><c>true</c> if can view friend info; otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		[FieldData("canViewFriendInfo")]
		[Optional]
		public bool CanViewFriendInfo { get; set; }
		#endregion
	}
}

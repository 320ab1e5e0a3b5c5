/*
 * Posts a score to score/save. Points are required. Time taken and the mission, game, pack and
 * level ids are optional, and the ids are tagged IgnoreOnValues with 0.
 */
namespace Valtelor
{
	/// <summary>
	/// Saves the logged-in player's score for a challenge (mission) level.
	/// </summary>
	public class ScoreSaveRequest : APIRequest
	{
		public ScoreSaveRequest()
			: base(RequestType.None)
		{}

		public override void Initialize ()
		{
			base.Initialize ();
			API = string.Format("/api/{0}/score/save", API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

		[Required]
		[FieldData("points")]
		public int Points { get; set; }

		[FieldData("timeTaken")]
		[Optional]
		public int TimeTaken { get; set; }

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
		public long GameLevelId { get; set; }
	}
}

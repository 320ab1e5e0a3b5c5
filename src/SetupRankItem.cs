using UnityEngine;

/// <summary>
/// One row of the leaderboard list: fills its rank, name and points labels.
/// </summary>
public class SetupRankItem : MonoBehaviour
{
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel pointsLabel;

	public void Setup(string rank, string name, string points)
	{
		rankLabel.text = rank;
		nameLabel.text = name;
		pointsLabel.text = points;
	}
}

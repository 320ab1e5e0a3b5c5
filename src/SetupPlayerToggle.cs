using UnityEngine;

/// <summary>
/// One entry of the team-identity carousel: a league (shown by its first mascot) or one mascot of a
/// league. Only a mascot entry sets mascot, which is how the screen tells the two apart.
/// </summary>
public class SetupPlayerToggle : MonoBehaviour
{
	public UISprite logo;

	public string _leagueIndex;
	public UISprite mascot;

	public void SetupLeague(string leagueIndex)
	{
		_leagueIndex = leagueIndex;
		mascot = null;
		Show(leagueIndex, SingletonScript<MascotAtlasHelper>.Instance.GetNames(leagueIndex)[0]);
	}

	public void SetupMascot(string leagueIndex, string spriteName)
	{
		_leagueIndex = leagueIndex;
		mascot = logo;
		Show(leagueIndex, spriteName);
	}

	private void Show(string leagueIndex, string spriteName)
	{
		logo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(leagueIndex);
		logo.spriteName = spriteName;
	}
}

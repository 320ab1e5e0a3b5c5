using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The leagues a team can belong to and their mascots. Each active league (by index) has a mascot
/// atlas (leagueAtlases, in the same order) holding the sprites "mascot01" to "mascotNN".
/// </summary>
public class MascotAtlasHelper : SingletonScript<MascotAtlasHelper>
{
	public List<string> activeLeagueIndicies = new List<string> { "0" };
	public List<UIAtlas> leagueAtlases = new List<UIAtlas>();
	public int mascotsPerLeague = 10;

	/// <summary>The league chosen on the team-identity screen.</summary>
	public string SelectedLeagueIndex;

	public UIAtlas GetMascotUIAtlasForLeague(string league)
	{
		int index = activeLeagueIndicies.IndexOf(league);
		return index >= 0 && index < leagueAtlases.Count ? leagueAtlases[index] : null;
	}

	public List<string> GetNames(string league)
	{
		List<string> names = new List<string>();
		for (int i = 1; i <= mascotsPerLeague; i++)
		{
			names.Add("mascot" + i.ToString("00"));
		}
		return names;
	}

	public int GetMascotIndexByName(string league, string mascot)
	{
		return GetNames(league).IndexOf(mascot);
	}

	public string GetRandomLeagueIndex()
	{
		return activeLeagueIndicies[Random.Range(0, activeLeagueIndicies.Count)];
	}

	public string GetRandomMascotName(string league)
	{
		List<string> names = GetNames(league);
		return names[Random.Range(0, names.Count)];
	}
}

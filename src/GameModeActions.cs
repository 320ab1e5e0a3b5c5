/*
 * Handles the game-mode buttons: each handler sets the gameplay mode through SceneLoader or stores
 * player data in PlayerPrefs, then navigates to a menu. Quick play builds a random away side and
 * gives the controller a new quick-play client, while challenge copies the player's name, league
 * and logo into the L_USER keys before preparing the challenge.
 */
using System;
using UnityEngine;
using Valtelor;

public class GameModeActions : MonoBehaviour
{
	public void OnClickSinglePlayer()
	{
		Debug.Log("OnClickSinglePlayer");
		SceneLoader.SetGamePlayToHumanVsAI();
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[10]);
	}
	
	public void OnClickChallenge()
	{
		Debug.Log("OnClickChallenge");
		
		// These keys are written before SetChallengeValues runs, so they already hold the player's
		// name, league and logo at that point.
		PlayerPrefs.SetString("L_USER_NAME", PlayerPrefs.GetString("name"));
		PlayerPrefs.SetString("L_USER_LEAGUE", PlayerPrefs.GetString("leagueIndex"));
		PlayerPrefs.SetString("L_USER_LOGO", PlayerPrefs.GetString("teamLogo"));
		
		SingletonScript<ValtelorChallengeSingleton>.Instance.SetChallengeValues();
		
		MenuManager.Navigation.NavigateTo (MenuManager.Navigation.MissionMenu);
	}
	
	public void OnClickTournament()
	{
		Debug.Log("OnClickTournament");
		SceneLoader.SetGamePlayToTournament();
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[14]);
	}
	
	public void OnClickBack()
	{
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}
	
	public void OnClickQuickPlay()
	{
		PlayerPrefs.SetString("MultiplyerFindMode", "QUICK");
		
		SceneLoader.SetGamePlayToMultiplayer();
		
		PlayerPrefs.SetString("R_USER_NAME", "Random Opponent");
		
		string awayLeague = GetAwayLeague ();
		
		PlayerPrefs.SetString("R_USER_LEAGUE", awayLeague);
		PlayerPrefs.SetString("R_USER_LOGO", GetAwayMascot(awayLeague));

		// A new client replaces whatever client the controller held and is initialised before the
		// menu opens.
		SingletonScript<FFPFController>.Instance.client = new FFQuickPlayClient();
		(SingletonScript<FFPFController>.Instance.client as FFQuickPlayClient).init();
		
		MenuManager.Navigation.NavigateTo (MenuManager.Navigation.CustomMenus[12]);
	}

	private string GetAwayLeague()
	{
		string awayLeague = null;
		awayLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
		return awayLeague;
	}

	/// <summary>
	/// Keeps drawing random mascots from the away league until one differs from the player's
	/// teamLogo, so the two sides never share a logo.
	/// </summary>
	private string GetAwayMascot(string awayLeague)
	{
		string awayMascot = null;
		string homeMascot = PlayerPrefs.GetString("teamLogo");
		while(string.IsNullOrEmpty(awayMascot))
		{
			string randomMascot = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(awayLeague);
			if(randomMascot.Equals(homeMascot) == false)
			{
				awayMascot = randomMascot;
				break;
			}
		}
		
		return awayMascot;
	}
}

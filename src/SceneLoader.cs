/*
 * Chooses which scene opens a game by storing two game-play variables, the level name and the
 * ScoreHandler game type. StartGame then loads the level, falling back to AICoinToss when none is
 * stored. Multiplayer and tournament both open MPCoinToss, while the human-versus-AI tournament
 * opens AICoinToss but records TOURNAMENT. The MP controllers then treat that game as multiplayer
 * for reporting.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
	public const string LEVEL_TO_LOAD = "UNITY_LOAD_LEVEL";
	public const string MODE_MULTI = "MPCoinToss";
	public const string MODE_HUMAN_VS_AI = "AICoinToss";
	public const string MODE_CHALLENGE = "ChallengeGamePlay";
	public const string ENTRYSCENE = "EntryScene";
	public const string MULTIPLAYER_GAMESCENE = "MPGamePlay";
	public const string SINGLEPLAYER_GAMESCENE = "AIGamePlay";
	public const string GAME_TYPE_MODE = "GameTypeMode";
	
	public void StartGame ()
	{
		string levelToLoad = FFUtility.GetGamePlayVar(LEVEL_TO_LOAD, MODE_HUMAN_VS_AI);
		Application.LoadLevel (levelToLoad);
	}
	
	public static void SetGamePlayToChallenge()
	{
		FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD,MODE_CHALLENGE);
		FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE,ScoreHandler.GameType.CHALLENGE.ToString());
	}
	
	public static void SetGamePlayToMultiplayer()
	{
		FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD,MODE_MULTI);
		FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE,ScoreHandler.GameType.MULTIPLAYER.ToString());
	}
	
	public static void SetGamePlayToTournament()
	{
		FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD,MODE_MULTI);
		FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE,ScoreHandler.GameType.TOURNAMENT.ToString());
	}
	public static void SetGamePlayToHumanVsAI()
	{
		FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD,MODE_HUMAN_VS_AI);
		FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE,ScoreHandler.GameType.SINGLE_PLAYER.ToString());
	}
	public static void SetGamePlayToHumanVsAITournament()
	{
		FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD,MODE_HUMAN_VS_AI);
		FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE,ScoreHandler.GameType.TOURNAMENT.ToString());
	}
}

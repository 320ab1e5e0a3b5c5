/*
 * Holds the current game mode and switches between shooting and blocking by swapping the goalie
 * and shooter cameras and showing a prompt. ResetState only restores GamePlay and leaves the
 * cameras unchanged.
 */
using UnityEngine;

public class RuleController : MonoBehaviour {

	public GameController gameController; 
	public StrikerController strikerController;
	public AudioManager audioManager;
	public iPhoneTouchListner touchListener;
	public GameModes gameModes;
	
	public void SwitchToShooterMode()
	{
		gameModes = GameModes.Shooting;
		gameController.ActivateGoalieCamera(false);
		gameController.ActivateShooterCamera(true);
		gameController.SetMessage("Drag on the ball to shoot!",5f);
	}
	
	public void SwitchToBlockingMode()
	{
		gameModes = GameModes.Blocking;
		gameController.ActivateGoalieCamera(true);
		gameController.ActivateShooterCamera(false);
		gameController.SetMessage("Drag on the gloves to block the ball!",5f);
	}
	
	public GameModes getGameMode()
	{
		return gameModes;
	}
	
	public void ResetState()
	{
		gameModes = GameModes.GamePlay;
	}
}

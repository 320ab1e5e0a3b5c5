/*
 * A striker built on the UserActionScript template. flickStriker runs initStrikerForFlick, then
 * schedules onStrikerFlick about one frame later. That call posts SHOT_TAKEN with the action
 * location and strike type, plays the kick animation and clears the action location. A
 * SHOT_FINISHED message, received through the required MessageListener, resets the action state,
 * hides the identifier, returns the strike type to STANDARD and shows the resting ball again.
 * TakeShot spawns the ball prefab for the current type along the shot direction and then posts
 * BALL_LIVE.
 */
using System;
using Playfield;
using UnityEngine;

[RequireComponent(typeof(MessageListener))]

public class StrikerController
    : UserActionScript, IGameStatusUpdater
{
	public enum StrikeType {STANDARD, UNBLOCKABLE}
	private MessageListener listener;

	public GameController gameController;
	public RuleController ruleController;

	public Animation animationTarget;

	public Vector3 moveToPosition = Vector3.zero;

	/// <summary>
	/// Set by SetStrikeType and put back to STANDARD by ShotFinished, so an UNBLOCKABLE choice
	/// lasts for one shot only.
	/// </summary>
	protected StrikeType currentStrikeType;

	public Transform initialBallPlacement;
	public float baseBallSpeed;
	public GameObject standardShotBall;
	public GameObject unblockableShotBall;

	/// <summary>
	/// Captured in OnActionStarted and later used by both ball-spawning methods as the aim point.
	/// </summary>
	private Vector3 shotLocation;

	private float startTime;

	public const string SHOT_TAKEN = "SHOT_TAKEN";
	public const string SHOT_POSITON = "SHOT_POSITION";
	public const string SHOT_TYPE = "SHOT_TYPE";
	public const string SHOT_FINISHED = "SHOT_FINISHED";
	public const string GLOVES_PLACED = "GLOVES_PLACED";
	public const string GLOVES_POSITON = "GLOVES_POSITON";
	public const string GLOVES_BLOCKABLE = "GLOVES_BLOCKABLE";
	public const string BALL_LIVE = "BALL_LIVE";

	public virtual void  Start ()
{
		// RequireComponent guarantees the MessageListener exists, so GetComponent returns it here.
		listener = GetComponent<MessageListener>();
		listener.AddMessageAction(StrikerController.SHOT_FINISHED, new ListenerAction(ShotFinished));
	}

	/// <summary>
	/// Empty hook that subclasses override to prepare before the flick is processed.
	/// </summary>
	public virtual void initStrikerForFlick()
	{ 
	}

	public void onStrikerFlick()
	{
        Log.t("StrikerController", "BASE :: StrikerController :: onStrikerFlick ");
		OnActionStarted();
		// A flick that no touch ended (the computer's, the other device's) clears its location too.
		ResetActionLocation();
	}

	public virtual void flickStriker (Vector3 toPoint)
	{
       
		initStrikerForFlick();
		
        // Invoke looks the method up by name, so renaming onStrikerFlick without changing this
        // string silently drops the flick.
        Invoke("onStrikerFlick", Time.deltaTime);
	}


	/// <summary>
	/// The three collider values are fixed to "null", so the string never reflects live state.
	/// </summary>
	public string GetStatusString()
	{
		string currentMoveToTarget = "null";
		string finalMoveToTarget = "null";
		string lastTouched = "null";
		return "Striker, Current collider: " + currentMoveToTarget + ", Final collider: " + 
				finalMoveToTarget + ", Last collider touched: " + lastTouched;
	}

	#region Template Overrides

	protected override void OnActionStarted()
	{
		// actionLocation must hold a value at this point; reading Value on an empty nullable
		// throws InvalidOperationException.
		shotLocation = actionLocation.Value;
		MessageParams message = new MessageParams(SHOT_TAKEN);
		message[SHOT_POSITON] = shotLocation;
		message[SHOT_TYPE] = currentStrikeType;
		MessengerService.Instance.PostMessage(message);
		animationTarget.Play("animKick");
	}

	protected override void ActivateIdentifier()
	{
		identifier.SetActive(true);
	}

	protected override void DeactivateIdentifier()
	{
		identifier.SetActive(false);
	}

	#endregion

	#region Event Handlers
	
	/// <summary>
	/// Runs for every SHOT_FINISHED message, whichever side sent it.
	/// </summary>
	private void ShotFinished(MessageParams msg)
	{
		ResetActionState();
		identifier.SetActive(false);
		currentStrikeType = StrikeType.STANDARD;

		ShowBall();
	}

	public void SetStrikeType(StrikeType strikeType)
	{
		currentStrikeType = strikeType;
	}

	#endregion

	#region Striking Logic

	private void TakeShot()
	{
		switch(currentStrikeType)
		{
		case StrikeType.STANDARD:
			StandardShot();
			break;
		case StrikeType.UNBLOCKABLE:
			UnblockableShot();
			break;
		}
		MessageParams message = new MessageParams(BALL_LIVE);
		message[SHOT_POSITON] = shotLocation;
		message[SHOT_TYPE] = currentStrikeType;
		// BALL_LIVE is posted 0.1 s after the ball is spawned and carries the same position and
		// type as SHOT_TAKEN.
		MessengerService.Instance.PostDelayedMessage(message, 0.1f);
	}

	protected virtual void StandardShot()
	{
		Vector3 directionOfShot = shotLocation - initialBallPlacement.position;

		GameObject ball = (GameObject)GameObject.Instantiate(standardShotBall, initialBallPlacement.position, Quaternion.identity);
		// The speed does not depend on the distance to the target. A target 10 units away with
		// baseBallSpeed 5 still gives a velocity of length 5, and a target at the placement point
		// normalizes to zero, so the ball does not move.
		Vector3 ballVelocity = Vector3.Normalize(directionOfShot) * baseBallSpeed;
		ball.rigidbody.velocity = ballVelocity;

	}

	protected virtual void UnblockableShot()
	{
		Vector3 directionOfShot = shotLocation - initialBallPlacement.position;
		
		GameObject ball = (GameObject)GameObject.Instantiate(unblockableShotBall, initialBallPlacement.position, Quaternion.identity);
		Vector3 ballVelocity = Vector3.Normalize(directionOfShot) * baseBallSpeed;
		ball.rigidbody.velocity = ballVelocity;
	}

	public void ShowBall()
	{
		// Toggles only the renderer of the resting ball marker; the marker's transform stays in
		// place.
		initialBallPlacement.renderer.enabled = true;
	}

	public void HideBall()
	{
		initialBallPlacement.renderer.enabled = false;
	}

	#endregion
}

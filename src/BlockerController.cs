/*
 * Moves the goalie's gloves toward a target position in response to messages. GLOVES_PLACED
 * supplies the target, SHOT_FINISHED clears it, and SHOT_TAKEN counts a block attempt for the team
 * that is not shooting. An endless coroutine started in Start steps the gloves toward the target
 * once per frame and drops the target once they are close enough. Starting an action posts
 * GLOVES_PLACED with the action location.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MessageListener))]
public class BlockerController:UserActionScript {
	private MessageListener listener;
	public RuleController ruleController;
	public GameController gameController;
	public Transform glovesTransform;
	public Collider[] gloveColliders;


	public Vector3 gloveOffset;
	public float gloveMoveSpeed = 1.0f;
	
	private bool unscorable;
	
	private Vector3? moveToPosition;
	public Vector3 goalieConstraintsMax;
	public Vector3 goalieConstraintsMin;
	

	public float minMoveDifferenceDistanceSquared=0.01f;
	public float idleAnimationRange = 1.0f;
	
	/// <summary>
	/// One instance is reused for every yield instead of allocating a new one each frame.
	/// </summary>
	private WaitForEndOfFrame moveWait=new WaitForEndOfFrame ();

	// Use this for initialization
	void Start () {
		listener=GetComponent<MessageListener>();
		listener.AddMessageAction("SHOT_TAKEN", ShotTaken);
		listener.AddMessageAction("BALL_LIVE", BallIsLive);
		listener.AddMessageAction("SHOT_FINISHED", ShotFinished);
		listener.AddMessageAction("GLOVES_PLACED", GlovesPlaced);
		
		// Captured before any movement, so resetLocation is the gloves' placement in the scene.
		resetLocation = glovesTransform.position;
		
		ResetActionState ();
		ResetUnscorable ();


		// Started by name, so the coroutine must keep the name IdleAnimation.
		StartCoroutine ("IdleAnimation");
	}
	
	protected virtual void BallIsLive (MessageParams msg)
	{
		
	}
	
	protected virtual void ShotTaken (MessageParams msg)
	{
		gameController.getInactiveTeam().IncrementBlockAttempts();
	}
	
	private void ShotFinished (MessageParams msg)
	{
		moveToPosition = null;
		ResetActionState ();
		ResetUnscorable ();
	}
	
	private void GlovesPlaced (MessageParams msg)
	{
		// The key is spelled GLOVES_POSITON and must match the one OnActionStarted writes.
		Vector3 position = msg.GetParameter<Vector3> ("GLOVES_POSITON"); 
		SetMoveToPosition (position); 
	}
	
	protected virtual void SetMoveToPosition (Vector3 position)
	{
		moveToPosition = ApplyConstraints (position);
	}


	private void MoveGlovesTo (Vector3 position)
	{
		// MoveTowards never overshoots; at the default speed of 1 the gloves cover at most one
		// unit per second.
		glovesTransform.position = Vector3.MoveTowards (glovesTransform.position, position, gloveMoveSpeed * Time.deltaTime);
	}
	
	#region Utility

	
	protected Vector3 ApplyConstraints (Vector3 target)
	{

		return target; //Unconstrained move.
	}
	
	private bool CheckGlovesHaveReachedTarget (Vector3 targetPosition)
	{
		// Comparing squared distance avoids a square root; the default threshold of 0.01 means
		// within 0.1 units.
		if ((glovesTransform.position - targetPosition).sqrMagnitude < minMoveDifferenceDistanceSquared) {
			return true;
		}
		return false;
	}
	
	private void SelectNewIdlePosition ()
	{
		Vector3 position = Random.insideUnitSphere * idleAnimationRange;
		SetMoveToPosition (position);
	}
	#endregion

	private void ResetUnscorable ()
	{
		unscorable = false;
	}
	
	private void EnableGloveColliders (bool enable)
	{
		foreach (Collider col in gloveColliders) {
			col.enabled=enable;
		}
	}




	IEnumerator IdleAnimation ()
	{
	
		while (true) {

			if (moveToPosition != null) {
				if (!CheckGlovesHaveReachedTarget ((Vector3)moveToPosition)) {
					MoveGlovesTo ((Vector3)moveToPosition);
				} else {
					moveToPosition = null;
				}
			}
			yield return moveWait;
		}


	}


	protected override void OnActionStarted()
	{
		MessageParams message = new MessageParams ("GLOVES_PLACED");
		message ["GLOVES_POSITON"] = actionLocation;
		message ["GLOVES_BLOCKABLE"] = unscorable;
		
		MessengerService.Instance.PostMessage (message);
	}
}

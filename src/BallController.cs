using UnityEngine;

/// <summary>
/// The ball that a shot spawns (StrikerController instantiates the standard or the unblockable
/// ball prefab and gives it a velocity). It reports how the shot ends: into the collider of the
/// object named "Goal" posts "Goal Scored", into the one named "Gloves" posts "Goal Blocked" (the
/// unblockable prefab sets unblockable and passes through), and leaving the field (farther than
/// maxDistance from where it started, or older than maxLifetime) posts "Goal Missed". Then it posts
/// SHOT_FINISHED and removes itself.
/// </summary>
public class BallController : MonoBehaviour
{
	public const string GOAL_NAME = "Goal";
	public const string GLOVES_NAME = "Gloves";

	public bool unblockable = false;
	public float maxDistance = 30f;
	public float maxLifetime = 5f;

	private Vector3 startPosition;
	private float startTime;
	private bool touchedGoal;
	private bool touchedGloves;
	private bool finished;

	void Start()
	{
		startPosition = transform.position;
		startTime = Time.time;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name == GOAL_NAME)
		{
			touchedGoal = true;
		}
		else if (other.gameObject.name == GLOVES_NAME && !unblockable)
		{
			touchedGloves = true;
		}
	}

	// Decided here rather than on entry, so gloves reached in the same frame as the goal block the shot.
	void Update()
	{
		if (finished)
		{
			return;
		}
		if (touchedGloves)
		{
			Finish(GameController.GOAL_BLOCKED);
		}
		else if (touchedGoal)
		{
			Finish(GameController.GOAL_SCORED);
		}
		else if ((transform.position - startPosition).magnitude > maxDistance || Time.time - startTime > maxLifetime)
		{
			Finish(GameController.GOAL_MISSED);
		}
	}

	private void Finish(string result)
	{
		finished = true;
		result.PostMessage();
		StrikerController.SHOT_FINISHED.PostMessage();
		Destroy(gameObject);
	}
}

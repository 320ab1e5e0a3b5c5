/*
 * Slides a ring along x to a slot index stored in PlayerPrefs under currentName. UpdateRing or
 * ResetRing starts the motion, and Update moves the ring until it arrives, then stops.
 */
using UnityEngine;

public class RingController : MonoBehaviour {

	public Vector3 startPosition;
	public float moveDistance;
	public string currentName;
	public int currentIndex;
	private bool moveRing;
	
	private Vector3 moveToPosition;

	void Start ()
	{
		currentIndex = 0;
		moveRing = false;
	}
	
	void Update()
	{
		if(moveRing)
		{
			currentIndex = PlayerPrefs.GetInt(currentName,0);
			Vector3 transPos = transform.position;
			// Slot x is start plus index times distance. For example, start 1, distance 2 and
			// index 3 give x = 7. The ring snaps into place once within 0.1 of that.
			float newXpos = startPosition.x + currentIndex*moveDistance;
			moveToPosition = new Vector3(newXpos , startPosition.y , startPosition.z);
			
			float minPos = newXpos - .1f;
			float maxPos= newXpos + .1f;

			if(transPos.x>=minPos && transPos.x<=maxPos)
			{
				moveRing = false;
				transform.position = moveToPosition;
			}
			else
			{
				// Each frame covers a deltaTime fraction of the remaining distance, so the ring
				// slows as it nears the target.
				transform.position = Vector3.Lerp(transform.position,moveToPosition,Time.deltaTime);
			}
		}
	}
	
	public void ResetRing()
	{
		currentIndex=0;
		PlayerPrefs.SetInt(currentName,currentIndex);
		moveRing = true;
	}
	
	public void UpdateRing()
	{
		moveRing = true;
	}
}

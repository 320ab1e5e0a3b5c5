/*
 * Aims the AI striker at a random point inside a target's box collider, scaled by skill as a
 * percentage, and flicks toward it. In Blocking mode that point also becomes the action location.
 */
using UnityEngine;

public class AiStrikerController:StrikerController
{
	public int skill;
	
	public void flickStriker (GameObject toObject)
	{
		if (ruleController.getGameMode () == GameModes.Shooting) {
			return;
		}

		initStrikerForFlick ();
		Vector3 rectSize = Vector3.zero;
		BoxCollider boxcol = toObject.GetComponent<BoxCollider> ();
		if (boxcol != null) {
			rectSize = boxcol.size;
		}
		
		Vector3 effectiveRect = rectSize;
		// Skill 80 on a collider 2 wide gives an area 1.6 wide, so CalculatePoint offsets x by up
		// to ±0.8. Without a BoxCollider the size stays zero and the aim is the target's centre.
		effectiveRect.x *= skill / 100.0f;
		effectiveRect.y *= skill / 100.0f;
		
		moveToPosition = CalculatePoint (toObject.transform.position, effectiveRect);
		flickStriker (moveToPosition);
	}
	
	private Vector3 CalculatePoint (Vector3 center, Vector3 range)
	{
		float rndX = center.x + Random.Range (-range.x / 2, range.x / 2);
		float rndY = center.y + Random.Range (-range.y / 2, range.y / 2);
		return new Vector3 (rndX, rndY, center.z);
	}

    protected override void OnActionStarted()
    {
        if (ruleController.getGameMode() == GameModes.Blocking) {
			actionLocation = moveToPosition;
        }
        base.OnActionStarted();
    }

    public override void ResetActionState()
    {
        base.ResetActionState();
    }
}

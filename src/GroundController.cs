/*
 * Switches groups of field trigger objects on and off as whole hierarchies, so game code can pick
 * which zones take part in the current play. Every group goes through
 * GameController.SetActiveRecursively, either by way of the private ActivateCollider helper or,
 * for the out-of-bounds group, by calling it directly. DeActivateAllColliders clears most groups
 * at once. Out-of-bounds and onside-kick colliders are the only groups it leaves alone, so callers
 * must handle those separately.
 */
using UnityEngine;

//Controller to manage ground layouts
public class GroundController : MonoBehaviour {

	//game object refs
	public GameObject runColliders;
	public GameObject passColliders;
	public GameObject yardColliders;
	public GameObject zoneColliders;
	public GameObject zeroYardColliderLeft;
	public GameObject zeroYardColliderRight;
	public GameObject left_EndZone;
	public GameObject right_EndZone;
	public GameObject outOfBoundColliders;
	public GameObject onSideCollider_Left;
	public GameObject onSideCollider_Right;
	public GameObject Penalty_Flags;
	public GameObject fumbles;
	//end
	
	
	//deactivates every collider
	public void DeActivateAllColliders()
	{
		ActivateYardColliders(false);
		ActivateRunColliders(false);
		ActivatePassColliders(false);
		ActivateLeftEndZoneCollider(false);
		ActivateRightEndZoneCollider(false);
		ActivateZoneColliders(false);
		ActiveAllPenaltyFlags(false);
		ActivateFumbles(false);
		ActivateZeroYardColliders(false);
		
	}
	
	/// <summary>
	/// Despite its name, this passes the flag through unchanged: true activates the out-of-bounds
	/// hierarchy and false deactivates it.
	/// </summary>
	public void deActivateOutOfBoundColliders(bool active)
	{
		GameController.SetActiveRecursively(outOfBoundColliders,active);
	}
	
	
	//private collider activator
	private void ActivateCollider(GameObject colliderObject, bool active)
	{
		GameController.SetActiveRecursively(colliderObject,active);
	}
	//end
	
	
	//accessors
	public void ActivateZeroYardColliders(bool active)
	{
		ActivateCollider(zeroYardColliderLeft,active);
		ActivateCollider(zeroYardColliderRight,active);
	}
	
	public void ActivateZoneColliders(bool active)
	{
		ActivateCollider(zoneColliders,active);
	}
	
	public void ActivateLeftEndZoneCollider(bool active)
	{
		ActivateCollider(left_EndZone,active);
	}
	
	public void ActivateRightEndZoneCollider(bool active)
	{
		ActivateCollider(right_EndZone,active);
	}
	
	public void ActivateYardColliders(bool active)
	{
		// Only the yard, run and pass toggles write a trace log line. The other toggles are
		// silent.
		Playfield.Log.t("GroundController", "GroundController :: ActivateYardColliders");
		ActivateCollider(yardColliders,active);
	}
	
	public void ActivateRunColliders(bool active)
	{
		Playfield.Log.t("GroundController", "GroundController :: ActivateRunColliders");
		ActivateCollider(runColliders,active);
	}
	
	public void ActivatePassColliders(bool active)
	{
		Playfield.Log.t("GroundController", "GroundController :: ActivatePassColliders");
		ActivateCollider(passColliders,active);
	}
	
	/// <summary>
	/// Both onside-kick methods force passColliders on whenever they are called, even with active
	/// false. Turning the onside colliders off therefore leaves the pass colliders active.
	/// </summary>
	public void ActivateOnsideKickCollidersLeft(bool active)
	{
		ActivateCollider(onSideCollider_Left,active);
		// Uses a plain SetActive on the root only when it is off, unlike the recursive helper, so
		// the children keep their own active flags.
		if(!passColliders.activeSelf)
			passColliders.SetActive(true);
	}
	
	public void ActivateOnsideKickCollidersRight(bool active)
	{
		ActivateCollider(onSideCollider_Right,active);
		if(!passColliders.activeSelf)
			passColliders.SetActive(true);
	}
	
	public void ActiveAllPenaltyFlags(bool active)
	{
		ActivateCollider(Penalty_Flags,active);
	}
	
	public void ActivateFumbles(bool active)
	{
		ActivateCollider(fumbles,active);
	}
	//end
	
}

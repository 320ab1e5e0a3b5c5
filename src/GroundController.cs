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
		// Turns off every group except the out-of-bounds and onside-kick colliders, which have
		// their own switches.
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
	
	public void deActivateOutOfBoundColliders(bool yesno)
	{
		// Unlike the others this goes straight to GameController rather than through
		// ActivateCollider, and DeActivateAllColliders leaves it alone.
		GameController.SetActiveRecursively(outOfBoundColliders,yesno);
	}
	
	
	//private collider activator
	private void ActivateCollider(GameObject colliderObject, bool yesno)
	{
		// Activation is recursive, so child colliders follow their parent's state.
		GameController.SetActiveRecursively(colliderObject,yesno);
	}
	//end
	
	
	//accessors
	public void ActivateZeroYardColliders(bool yesno)
	{
		ActivateCollider(zeroYardColliderLeft,yesno);
		ActivateCollider(zeroYardColliderRight,yesno);
	}
	
	public void ActivateZoneColliders(bool yesno)
	{
		ActivateCollider(zoneColliders,yesno);
	}
	
	public void ActivateLeftEndZoneCollider(bool yesno)
	{
		ActivateCollider(left_EndZone,yesno);
	}
	
	public void ActivateRightEndZoneCollider(bool yesno)
	{
		ActivateCollider(right_EndZone,yesno);
	}
	
	public void ActivateYardColliders(bool yesno)
	{
		Playfield.Log.t("GroundController", "GroundController :: ActivateYardColliders");
		ActivateCollider(yardColliders,yesno);
	}
	
	public void ActivateRunColliders(bool yesno)
	{
		Playfield.Log.t("GroundController", "GroundController :: ActivateRunColliders");
		ActivateCollider(runColliders,yesno);
	}
	
	public void ActivatePassColliders(bool yesno)
	{
		Playfield.Log.t("GroundController", "GroundController :: ActivatePassColliders");
		ActivateCollider(passColliders,yesno);
	}
	
	/// <summary>
	/// Whatever the flag, the pass colliders are always left active afterwards, even when this call
	/// turns the onside collider off.
	/// </summary>
	public void ActivateOnsideKickCollidersLeft(bool yesno)
	{
		ActivateCollider(onSideCollider_Left,yesno);
		// Only switches the pass colliders on, never off, so a later ActivatePassColliders(false)
		// is needed to clear them.
		if(!passColliders.activeSelf)
			passColliders.SetActive(true);
	}
	
	public void ActivateOnsideKickCollidersRight(bool yesno)
	{
		ActivateCollider(onSideCollider_Right,yesno);
		if(!passColliders.activeSelf)
			passColliders.SetActive(true);
	}
	
	public void ActiveAllPenaltyFlags(bool yesno)
	{
		ActivateCollider(Penalty_Flags,yesno);
	}
	
	public void ActivateFumbles(bool yesno)
	{
		ActivateCollider(fumbles,yesno);
	}
	//end
	
}

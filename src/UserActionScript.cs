/*
 * Tracks a three-stage touch action driven by the touch callbacks inherited from Parent. A touch
 * that begins on colliderToStartAction moves the state from IDLE to PREPARING. While preparing,
 * each move raycasts against mask, stores the hit point in actionLocation and moves the identifier
 * there. Releasing the touch starts the action only if the last move hit something; otherwise the
 * state returns to IDLE. Subclasses react through the virtual hooks, and only ResetActionState or
 * a subclass call leaves STARTED, since none of the touch handlers do.
 */
using System;
using UnityEngine;

public abstract class UserActionScript : Parent
{
    public enum ActionProgress
    {
        IDLE,
        PREPARING,
        STARTED
    }
    
    public Collider colliderToStartAction;
    public GameObject identifier;

    private RaycastHit rayhit;
    public LayerMask mask;

    private ActionProgress actionProgress = ActionProgress.IDLE;
    protected Nullable<Vector3> actionLocation;
    public Vector3 resetLocation;

    public override void TouchBegan()
    {
        if (IsActionIdle())
        {
            // Figure out whether we're touching the object "colliderToStartAction"
            Ray rayToTest = Camera.main.ScreenPointToRay(iPhoneTouchListner.CurrentPosition3.Value);

            // This cast uses no layer mask, so a nearer collider in front of colliderToStartAction
            // keeps the action idle.
            if (Physics.Raycast(rayToTest, out rayhit, 100000.0f) )
            {
                // This is the object we're waiting to start a countdown
                if (rayhit.collider == colliderToStartAction)
                {
                    SetActionProgress(ActionProgress.PREPARING);
                    OnActionLeftIdle();
                }
            }
        }
    }

    public override void TouchMoved()
    {
        if (IsActionPreparing())
        {
            //Calculate the location to display the identifier object
            Ray ray = Camera.main.ScreenPointToRay(iPhoneTouchListner.CurrentPosition3.Value);
            
            // A miss clears actionLocation, so releasing after a miss returns to IDLE without
            // starting.
            if (Physics.Raycast(ray, out rayhit, 100000.0f, mask))
            {
                actionLocation = rayhit.point;

                // An unassigned or destroyed identifier tests false here, and the position update
                // is skipped.
                if(identifier)
                {
                    identifier.transform.position = actionLocation.Value;
                    if(!identifier.activeSelf)
                    {
                        ActivateIdentifier();
                    }
                }
            }
            else
            {
                actionLocation = null;
                DeactivateIdentifier();
            }
        }
    }

    public override void TouchEnded()
    {
        //Start the action if we're currently preparing to start that action
        if (IsActionPreparing())
        {
            // IDLE is set first so that a release without a location leaves the action idle.
            SetActionProgress(ActionProgress.IDLE);

            if (actionLocation.HasValue)
            {
                SetActionProgress(ActionProgress.STARTED);
                OnActionStarted();
            }
        }
        
        // This clears the location, so the next action needs a new TouchMoved hit before it
        // can start.
        ResetActionLocation();
    }

    public virtual bool IsActionIdle()
    {
        return actionProgress == ActionProgress.IDLE;
    }

    public virtual bool IsActionStarted()
    {
        return actionProgress == ActionProgress.STARTED;
    }

    public virtual bool IsActionPreparing()
    {
        return actionProgress == ActionProgress.PREPARING;
    }

    protected void SetActionProgress(ActionProgress progress)
    {
        actionProgress = progress;
    }

    /// <summary>
    /// Gives subclasses the same transition as a TouchBegan hit, without needing the collider.
    /// </summary>
    protected void SetActionProgressToPreparing()
    {
        SetActionProgress(ActionProgress.PREPARING);                               
        OnActionLeftIdle();
    }

    /// <summary>
    /// Works from any state, but leaves actionLocation and the identifier's active flag unchanged.
    /// </summary>
    public virtual void ResetActionState()
    {
        actionProgress = ActionProgress.IDLE;
        if(identifier)
        {
            identifier.transform.position = resetLocation;
        }
    }

    protected virtual void OnActionLeftIdle() { }
    protected virtual void OnActionStarted() { }
    protected virtual void ResetActionLocation()
    {
        actionLocation = null;
    }

    protected virtual void ActivateIdentifier() { }
    protected virtual void DeactivateIdentifier() { }
}

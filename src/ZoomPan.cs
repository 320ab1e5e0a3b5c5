/*
 * Moves a camera in response to touch callbacks inherited from Parent. A two-finger pinch turns
 * the change in finger spacing into a vertical move, and the move is dropped when it would reach
 * the top or bottom collider. A one-finger drag moves the camera along local z for horizontal
 * motion and along local x for vertical motion, each scaled by 1/32 and dropped past the side
 * colliders. Both drag directions flip when the camera's yaw is between 89 and 91 degrees. Each
 * move is measured from the last stored touch, so motion is incremental.
 */
using System.Collections;
using UnityEngine;
public class ZoomPan : Parent
{
    public GameObject panCamera;
    public GameObject frontCollider;
    public GameObject backCollider;
    public GameObject leftCollider;
    public GameObject rightCollider;
    public GameObject topCollider;
    public GameObject bottomCollider;

    /// <summary>
    /// -1 means the pinch baseline is not set yet; 0 is the value after a touch ends.
    /// </summary>
    private float distance;
    /// <summary>
    /// Last single-finger position; each drag step is measured from it.
    /// </summary>
    private Vector2 touch;

    private void Start()
    {
        distance = 0.0f;
    }

    private void Update()
    {
    }

    public override void iPhoneTouchBegan(ArrayList touches, int fingerCount, int tapCount)
    {
        information = "Touch Began";
        // Marks the baseline as unset; it is filled in at once only if two fingers are already
        // down.
        distance = -1.0f;
        touch = (Vector2)touches[0];
        if (fingerCount == 2)
        {
            var firstFinger = (Vector2)touches[0];
            var secondFinger = (Vector2)touches[1];
            distance = Vector2.Distance(firstFinger, secondFinger);
        }
    }

    public override void iPhoneTouchMoved(ArrayList touches, int fingerCount, int tapCount)
    {
        if (fingerCount == 2)
        {
            var firstFinger = (Vector2)touches[0];
            var secondFinger = (Vector2)touches[1];
            float panPosition;
            var currentDistance = Vector2.Distance(firstFinger, secondFinger);
            // The first two-finger move after a one-finger start only records the baseline and
            // does not move the camera.
            if (distance == -1.0f)
            {
                distance = currentDistance;
                return;
            }
            var delta = currentDistance - distance;

            // Mathf.Cos and Mathf.Sin take radians, so 45 is treated as 45 radians. Sin(-45) is
            // about -0.851, so spreading the fingers by 20 pixels gives a yWise of about -0.851.
            var xWise = Mathf.Cos(45.0f) * delta / 20.0f;

            var yWise = Mathf.Sin(-45.0f) * delta / 20.0f;
            xWise = 0.0f;
            // The bound check adds the local-space step to the camera's world y before comparing
            // it with the colliders.
            panPosition = panCamera.transform.position.y + yWise;
            // When the step would reach or pass either collider, the whole step is dropped for
            // this frame instead of being clamped.
            if (panPosition <= bottomCollider.transform.position.y)
            {
                xWise = 0.0f;
                yWise = 0.0f;
            }
            if (panPosition >= topCollider.transform.position.y)
            {
                xWise = 0.0f;
                yWise = 0.0f;
            }
            panCamera.transform.Translate(-xWise, yWise, 0.0f);
            // Updating the baseline makes the next delta relative to this frame rather than to the
            // start of the pinch.
            distance = currentDistance;
            return;
        }
        if (fingerCount == 1)
        {
            var directionL = 1; // The left or right direction
            var directionF = 1; // The forward or backward direction

            // Only a yaw between 89 and 91 degrees inclusive inverts both drag directions.
            var angle = panCamera.transform.rotation.eulerAngles.y;
            if (angle <= 91.0f)
            {
                if (angle >= 89.0f)
                {
                    Debug.Log("*********** Changing Directions **************");
                    directionL = -directionL;
                    directionF = -directionF;
                }
            }

            var finalTouch = (Vector2)touches[0];
            finalTouch.y = 0.0f;

            var initialTouch = touch;
            initialTouch.y = 0.0f;

            // A rightward or purely vertical drag inverts the direction, so without the yaw flip
            // it gives -1.
            if (initialTouch.x <= finalTouch.x)
            {
                directionL = -directionL;
            }

            var distL = Vector2.Distance(initialTouch, finalTouch);
            // For example, a 64-pixel horizontal drag moves the camera 2 units.
            var mvL = directionL * (distL / 32.0f);
            
            // The check is against the left collider's z when moving negative and the right
            // collider's z when moving positive; a step that would pass the collider becomes 0.
            switch (directionL)
            {
                case -1:
                    if (panCamera.transform.position.z + mvL <= leftCollider.transform.position.z)
                    {
                        mvL = 0.0f;
                    }
                    break;

                case 1:
                    if (panCamera.transform.position.z + mvL >= rightCollider.transform.position.z)
                    {
                        mvL = 0.0f;
                    }
                    break;
            }

            panCamera.transform.Translate(0.0f, 0.0f, mvL);

            // The touch is read again with x zeroed so that only vertical motion drives the
            // forward move.
            finalTouch = (Vector2)touches[0];
            finalTouch.x = 0.0f;

            initialTouch = touch;
            initialTouch.x = 0.0f;

            // Screen y grows upward, so a downward drag or no vertical change inverts the
            // direction.
            if (initialTouch.y >= finalTouch.y)
            {
                directionF = -directionF;
            }

            var distF = Vector2.Distance(initialTouch, finalTouch);
            var mvF = directionF * (distF / 32.0f);

            switch (directionF)
            {
                case -1:
                    if (panCamera.transform.position.x + mvF <= frontCollider.transform.position.x)
                    {
                        mvF = 0.0f;
                    }
                    break;

                case 1:
                    if (panCamera.transform.position.x + mvF >= backCollider.transform.position.x)
                    {
                        mvF = 0.0f;
                    }
                    break;
            }

            panCamera.transform.Translate(mvF, 0.0f, 0.0f);
            // Storing the current position makes the next move measured from here, not from where
            // the touch began.
            touch = (Vector2)touches[0];
        }
    }

    public override void iPhoneTouchEnded(ArrayList touches, int fingerCount, int tapCount)
    {
        information = "Touch Ended";
        // Reset to 0 here; the next touch start sets it back to -1.
        distance = 0.0f;
    }

    /// <summary>
    /// Prints a fixed message and moves nothing.
    /// </summary>
    private void OnTriggerEnter()
    {
        print("Collision Enter");
    }
}

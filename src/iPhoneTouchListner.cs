/*
 * Each frame, merges mouse button 0 and the first touch into one phase and position, and publishes
 * the position in the static CurrentPosition2 and CurrentPosition3. It then forwards began, moved
 * and ended to the enabled listeners of the group whose mode matched the rule controller's game
 * mode when the touch began. The group is picked only on Began and cleared after Ended, so a
 * gesture stays with the group it started in. Disabling input takes effect at once; enabling waits
 * 0.5 s.
 */
using Playfield;
using System;
using System.Collections.Generic;
using UnityEngine;

public class iPhoneTouchListner
    : MonoBehaviour
{

    public RuleController ruleController;
    public bool enableTouchInput;
    public ListenerGroup[] groups;

    protected ListenerGroup currentGroup;

    /// <summary>
    /// Filled in Start from groups; two groups with the same mode make Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    protected Dictionary<GameModes, ListenerGroup> listenerGroupMap = new Dictionary<GameModes, ListenerGroup>();

    /// <summary>
    /// Static so other scripts can read the position; both are null in any frame with no input or
    /// with input disabled.
    /// </summary>
    public static Vector2? CurrentPosition2 { get; private set; }
    public static Vector3? CurrentPosition3 { get; private set; }

    #region Unity Methods
    private void Start()
    {
        enableTouchInput = true;

        // Touches also raise mouse events, so the mouse branches below cover touch devices too.
        Input.simulateMouseWithTouches = true;

        foreach (ListenerGroup group in groups)
        {
            listenerGroupMap.Add(group.mode, group);
        }
    }

    private void Update()
    {
        // Cleared before the enable check, so disabled input reads as null rather than as a stale
        // position.
        CurrentPosition2 = null;
        CurrentPosition3 = null;

        if (!enableTouchInput)
        {
            return;
        }
        HandleTouchInput();
    }

    private void SetPositions(Vector3 position)
    {
        CurrentPosition2 = position;
        CurrentPosition3 = position;
    }
    #endregion

    private void HandleTouchInput()
    {
        /*
        Debug Mouse Input
        */
        TouchPhase inputPhase = TouchPhase.Canceled;
        if (Input.GetMouseButtonDown(0))
        {
            SetPositions(Input.mousePosition);
            inputPhase = TouchPhase.Began;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            SetPositions(Input.mousePosition);
            inputPhase = TouchPhase.Ended;
        }
        else if (Input.GetMouseButton(0))
        {
            SetPositions(Input.mousePosition);
            inputPhase = TouchPhase.Moved;

        }

        // A touch overrides the mouse-derived phase, but the position is still taken from
        // Input.mousePosition.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            SetPositions(Input.mousePosition);
            inputPhase = touch.phase;
        }

        if (inputPhase == TouchPhase.Began)
        {
            // This is the only place the group is chosen, so a mode change in the middle of a
            // gesture does not reroute it.
            ChangeMode(ruleController.getGameMode());
        }

        // Phases such as Stationary or Canceled match no branch below, so the listeners get
        // nothing that frame.
        if (CurrentPosition2 != null && currentGroup != null)
        {
            foreach (Parent listener in currentGroup.listeners)
            {
                if (listener == null)
                {
                    continue;
                }

                if (!listener.isTouchEnabled)
                {
                    continue;
                }

                if (inputPhase == TouchPhase.Began && inputPhase != TouchPhase.Canceled)
                {
                    listener.TouchBegan();
                }
                else if (inputPhase == TouchPhase.Moved && inputPhase != TouchPhase.Canceled)
                {
                    listener.TouchMoved();
                }
                else if (inputPhase == TouchPhase.Ended && inputPhase != TouchPhase.Canceled)
                {
                    listener.TouchEnded();

                    // Clearing currentGroup does not stop the loop, which already holds the array,
                    // so every remaining listener still gets TouchEnded; moves after this go
                    // nowhere until the next Began.
                    currentGroup = null;
                }
            }

        }
    }

    public void ChangeMode(GameModes mode)
    {
        // TryGetValue sets currentGroup to null when the mode has no group, so touches are ignored
        // until a mapped mode begins one.
        listenerGroupMap.TryGetValue(mode, out currentGroup);

    }

    private void enableAllTouches()
    {
        enableTouchInput = true;
    }

    public void EnableTouchInput()
    {
        // Invoke calls the method by name after 0.5 s, and a DisableTouchInput made during that
        // delay is overridden when it fires.
        Invoke("enableAllTouches", 0.5f);
    }

    public void DisableTouchInput()
    {
        enableTouchInput = false;
    }

    /// <summary>
    /// Serializable so that the groups array can be filled in the inspector.
    /// </summary>
    [Serializable]
    public class ListenerGroup
    {
        public GameModes mode;
        public Parent[] listeners;
    }
}

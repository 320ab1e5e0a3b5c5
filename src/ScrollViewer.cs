/*
 * Touch-driven scroll area drawn with immediate-mode GUI. Update runs once a frame: it reads the
 * first screen touch, moves scrollPosition while a finger drags, and after release keeps it
 * coasting with a velocity that fades out. Render, called during OnGUI, opens a scroll view at
 * that position and lets the three content callbacks draw inside it. The touch kept in mouseTouch
 * carries state from frame to frame and holds back a drag until the finger has left its start
 * point by the move sensitivity. The spacer helpers draw empty blocks of fixed size and add up
 * their sizes until resetSpacerCount is called.
 */
using System;
using UnityEngine;

[Serializable()]
public class ScrollViewer
{
    /// <summary>
    /// Seconds over which the applied release velocity falls linearly to zero.
    /// </summary>
    private const float inertiaDuration = 1.5f;

    public bool allowHorizontalScrolling = false;
    public bool allowVerticalScrolling = true;

    public string horizontalScrollStyleName = string.Empty;

    /// <summary>
    /// True from touch-down until the finger is dragged; Update uses it to tell a tap from a fling.
    /// </summary>
    public bool selected = false;
    public Vector2 scrollPosition = Vector2.zero;
    public ARRect scrollARRect;
    public ARRect scrollViewARRect;

    public Action onRenderListBegin;
    public Action onRenderList;
    public Action onRenderListEnd;
    private MyTouch mouseTouch;
    private bool mouseDown;
    private bool Active;
    private float timeTouchPhaseEnded;
    /// <summary>
    /// Velocity captured at release, in pixels per second. Each frame without a touch, Update
    /// applies a shrinking fraction of it, while the stored value itself stays fixed until it is
    /// cleared.
    /// </summary>
    private Vector2 scrollVelocity = Vector2.zero;
    /// <summary>
    /// Drag and fling amounts are multiplied by scrollSpeed + 2, so the default of 1 triples finger
    /// movement.
    /// </summary>
    public float scrollSpeed = 1;
    /// <summary>
    /// Added to the app-wide BaseScrollViewSpeed to give the drag threshold in pixels.
    /// </summary>
    public float defaultMoveSensitivity;

    //used to count the amount of spacer that are used
    private Rect spacerCount;

    //Update for input
    public void Update()
    {

        // Null whenever no finger is on the screen, which sends Update down the inertia path.
        MyTouch touch = GetTouch();
        if (touch == null)
        {
            selected = false;
            if (scrollVelocity != Vector2.zero)
            {
                // Fraction of the inertia time elapsed since release. For example, 0.75 s after
                // release diff is 0.5, so half the release velocity is applied.
                float diff = ((Time.time - timeTouchPhaseEnded) / inertiaDuration);
                //slow everything
                if (allowVerticalScrolling)
                {
                    float yScrollVelocity = Mathf.Lerp(scrollVelocity.y, 0f, diff);
                    // Touch y grows upward while the GUI scroll offset grows downward through the
                    // content, so adding makes the content follow the finger; x is subtracted
                    // below for the same effect.
                    scrollPosition.y += yScrollVelocity * Time.deltaTime;
                }
                if (allowHorizontalScrolling)
                {
                    float xScrollVelocity = Mathf.Lerp(scrollVelocity.x, 0f, diff);
                    scrollPosition.x -= xScrollVelocity * Time.deltaTime;
                }
                //if its greater then our time just reset it
                if (diff >= inertiaDuration)
                {
                    // Mathf.Lerp clamps its fraction at 1, so the applied velocity is already zero
                    // once diff reaches 1, which is 1.5 s after release. The stored velocity is
                    // cleared once diff reaches 1.5, which is 2.25 s after release.
                    scrollVelocity = Vector2.zero;
                }

            }
            return;
        }


        switch (touch.phase)
        {
            case TouchPhase.Began:
                // A new touch stops any coasting and marks a possible tap.
                selected = true;
                scrollVelocity = Vector2.zero;
                break;

            case TouchPhase.Canceled:
                selected = false;

                break;

            case TouchPhase.Moved:
                // A drag cancels the tap, so the later Ended phase may start a fling.
                // GetScreenTouch keeps reporting Began until the finger passes the move
                // sensitivity, so small moves never reach this case.
                selected = false;
                if (allowVerticalScrolling)
                    scrollPosition.y += touch.deltaPosition.y * (scrollSpeed + 2);
                if (allowHorizontalScrolling)
                    scrollPosition.x -= touch.deltaPosition.x * (scrollSpeed + 2);
                break;

            case TouchPhase.Ended:
                // A touch that never became a drag is a tap and adds no fling.
                if (selected)
                    break;
                // A fling starts on an axis only if the last frame moved at least 10 px along it.
                if (Mathf.Abs(touch.deltaPosition.y) >= 10f && allowVerticalScrolling)
                {
                    // Pixels per second over the last frame, truncated to a whole number and then
                    // scaled. For example, 12 px over 0.016 s gives 750, which times 3
                    // (scrollSpeed 1) is 2250.
                    scrollVelocity.y = (int)(touch.deltaPosition.y / touch.deltaTime )* (scrollSpeed + 2);
                }
                if (Mathf.Abs(touch.deltaPosition.x) >= 10f && allowHorizontalScrolling)
                {
                    scrollVelocity.x = (int)(touch.deltaPosition.x / touch.deltaTime) * (scrollSpeed + 2);
                }
                // Start time for the inertia fraction.
                timeTouchPhaseEnded = Time.time;
                break;
        }
    }

    //Update drawing of everything
    public void Render()
    {
        // The GUILayout area matches the viewer's rect, and the callbacks' content is laid out
        // inside it.
        GUILayout.BeginArea(scrollARRect.GetRectAR());
        // A named horizontal bar style is looked up in the menu skin only when horizontal
        // scrolling is on; otherwise both scrollbar styles are GUIStyle.none. The returned
        // position is written back, so GUI-side scrolling and the touch code share one value.
        if(allowHorizontalScrolling && !string.IsNullOrEmpty(horizontalScrollStyleName))
            scrollPosition = GUILayout.BeginScrollView(scrollPosition,false,false,MenuManager.Instance.menuSkin.FindStyle(horizontalScrollStyleName),GUIStyle.none);
        else
            scrollPosition = GUILayout.BeginScrollView(scrollPosition,false,false,GUIStyle.none,GUIStyle.none);

            // Callbacks run in a fixed order (begin, list, end), and any that are null are
            // skipped.
            if (onRenderListBegin != null)
                onRenderListBegin();
            if (onRenderList != null)
                onRenderList();
            if (onRenderListEnd != null)
                onRenderListEnd();

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }


    //Gets a touch regardless of whether it's from the screen or the mouse
    private MyTouch GetTouch()
    {
        // Only the first screen touch is read; with no touch this returns null and leaves the
        // stored touch unchanged.
        if (Input.touchCount == 0)
            return null;
        return GetScreenTouch(Input.touches[0]);
                    
    }

    //gets the mouse input
    private MyTouch GetMouseTouch()
    {
        bool mouseButtonDown = Input.GetMouseButton(0);
        Vector2 mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (mouseDown)
        {
            if (Active)
            {
                if (mouseButtonDown)
                {
                    MyTouch next = new MyTouch();
                    next.fingerId = 0;
                    next.deltaPosition = mousePosition - mouseTouch.position;
                    next.phase = TouchPhase.Moved;
                    next.position = mousePosition;
                    next.deltaTime = Time.deltaTime;

                    //we need to the check the sensitivtity of the mouse movement should the initial be EndBegan instead of Began
                    if (mouseTouch.phase == TouchPhase.Began)
                    {
                        Vector2 sensitivtyTest = mouseTouch.position - next.position;
                        if (sensitivtyTest.magnitude >= GetMoveSensitivity())
                        {
                            mouseTouch = next;
                        }
                        else
                            return mouseTouch;
                    }
                    else
                        mouseTouch = next;
                    
                }
                else
                {
                    //ends mouse down time
                    mouseTouch.fingerId = 0;
                    mouseTouch.deltaPosition = mousePosition - mouseTouch.position;
                    mouseTouch.phase = TouchPhase.Ended;
                    mouseTouch.position = mousePosition;
                    mouseTouch.deltaTime = Time.deltaTime;
                    Active = false;
                }
            }

        }
        else
        {
            if (mouseButtonDown)
            {
                if (CheckBounds(mousePosition))
                {
                    mouseTouch = new MyTouch();
                    mouseTouch.fingerId = 0;
                    mouseTouch.deltaPosition = new Vector2();
                    mouseTouch.phase = TouchPhase.Began;
                    mouseTouch.position = mousePosition;
                    mouseTouch.deltaTime = 0f;
                    Active = true;
                }
                else
                {
                    Active = false;
                }
            }
            else
                mouseTouch = null;
        }
        mouseDown = mouseButtonDown;
        return mouseTouch;
    }

    //converts input touch => touchModule
    private MyTouch GetScreenTouch(Touch touch)
    {
        // Updates the stored touch and returns it, so the result can be an earlier touch rather
        // than this frame's.
        switch (touch.phase)
        {
            case TouchPhase.Began:
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                // Begin, end and cancel phases replace the stored touch as they arrive.
                mouseTouch = touch;
                break;
            case TouchPhase.Stationary:
                // While the stored touch is still the initial Began one it is kept, so the
                // starting position stays the reference for the drag threshold.
                if (mouseTouch == null || mouseTouch.phase != TouchPhase.Began)
                    mouseTouch = touch;
                break;
            case TouchPhase.Moved:
                MyTouch nextTouch = touch;

                //we need to the check the sensitivtity of the mouse movement should the initial be EndBegan instead of Began
                if (mouseTouch.phase == TouchPhase.Began)
                {
                    // Until the finger is at least the move sensitivity away from where it went
                    // down, the Began touch keeps being returned and Update keeps treating the
                    // contact as a press. For example, with a sensitivity of 20, a 12 px move
                    // returns Began and a 25 px move returns Moved.
                    Vector2 sensitivtyTest = mouseTouch.position - nextTouch.position;
                    if (sensitivtyTest.magnitude >= GetMoveSensitivity())
                    {
                        mouseTouch = nextTouch;
                    }
                }
                else
                    mouseTouch = nextTouch;
                break;
        }
        return mouseTouch;
    }

    //This was added to allow the base game to mapulate the touch sensitivity of the scrollviews
    private float GetMoveSensitivity()
    {
        // Both parts are read on every call, so a change in the app settings takes effect on the
        // next touch.
        return defaultMoveSensitivity + MenuManager.Instance.AppSettings.BaseScrollViewSpeed;
    }

    //block worldview from scrolling should GUI touches show up in the corresponding coord space
    private bool CheckBounds(Vector2 mouse)
    {
        Rect tempRect = scrollARRect.GetRectAR();
        if (scrollARRect.parent != null)
        {
            Rect parentRect = scrollARRect.parent.GetRectAR();
            tempRect.x += parentRect.x;
            tempRect.y += parentRect.y;
        }
        return (mouse.x >= tempRect.xMin && mouse.x <= tempRect.xMax)
            && (mouse.y >= tempRect.yMin && mouse.y <= tempRect.yMax);
    }

    public Rect drawHorizontalSpacer(float width, float height)
    {
        // Builds an ARRect of the given size and lets it produce the final rect, which is both
        // drawn and returned.
        ARRect rect = new ARRect();
        rect.rect.width = width;
        rect.rect.height = height;

        Rect draw = rect.GetRectAR();
        drawHorizontalSpacer(draw);

        return draw;
    }

    public void drawHorizontalSpacer(Rect rect)
    {
        // An empty label with fixed width and height reserves the space in the layout, and its
        // height is added to the running height total.
        GUILayout.BeginHorizontal(GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.BeginVertical(GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.Label(string.Empty, GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        spacerCount.height += rect.height;
    }

    public Rect drawVerticalSpacer(float width, float height)
    {
        ARRect rect = new ARRect();
        rect.rect.width = width;
        rect.rect.height = height;

        Rect result = rect.GetRectAR();
        drawVerticalSpacer(result);

        return result;
    }

    public void drawVerticalSpacer(Rect rect)
    {
        // Reserves space like the horizontal spacer but adds its width to the running width total.
        GUILayout.BeginVertical(GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.Label(string.Empty, GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.EndVertical();
        spacerCount.width += rect.width;
    }

    public void resetSpacerCount()
    {
        // Call before drawing a list so spacerWidth and spacerHeight report only that list's
        // spacers; otherwise the totals keep growing from frame to frame.
        spacerCount = new Rect(0, 0, 0, 0);
    }

    public float spacerWidth()
    {
        return spacerCount.width;
    }

    public float spacerHeight()
    {
        return spacerCount.height;
    }

    public void ClearRenderingEvents()
    {
        // Clears all three content callbacks, so Render then draws an empty scroll view.
        onRenderListBegin = null;
        onRenderList = null;
        onRenderListEnd = null;
    }

}

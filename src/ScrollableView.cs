using UnityEngine;

/// <summary>
/// Touch scrolling for a menu's IMGUI list: a drag moves scrollPosition, and selected stays true
/// only while the touch has not moved, so list buttons react to taps and not to drags.
/// </summary>
public class ScrollableView : MonoBehaviour
{
	public Vector2 scrollPosition = Vector2.zero;
	public bool selected = true;

	void Update()
	{
		if (Input.touchCount == 0)
		{
			selected = true;
			return;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began)
		{
			selected = true;
		}
		else if (touch.phase == TouchPhase.Moved)
		{
			selected = false;
			scrollPosition.y += touch.deltaPosition.y;
		}
	}
}

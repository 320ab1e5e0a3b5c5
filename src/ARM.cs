/*
 * Sizes and positions GUI rectangles against an 800 by 480 design layout. Each GetRectAR overload
 * scales a design-sized rect by the ratio of the real screen (or parent) size to
 * TargetAspectRatio. It then shifts the rect so the chosen alignment point sits on the anchor, and
 * moves that anchor to a fraction of the screen or parent size. The GameObject overloads use the
 * owner's world x and y as that fraction. The ARRect overload resolves a parent rect first, so
 * nested ARRects are laid out by recursion up the parent chain.
 */
using UnityEngine;

public class ARM {

	/// <summary>
	/// Design resolution that all scaling divides by; FontManager.TargetResolution holds its own
	/// copy, so changing one does not change the other.
	/// </summary>
	public static Vector2 TargetAspectRatio = new Vector2(800f, 480f);

	private ARM() {
	}

	public static Rect GetRectAR(ARAlignment alignment, PreserveAR preservation, Rect rect, Vector2 screenPosition) {
		Rect windowRect = new Rect();
		float screenWidth = (float)Screen.width;
		float screenHeight = (float)Screen.height;
		
		// Per-axis scale factors, e.g. a 1600x480 screen gives 2 and 1.
		float newWidth = screenWidth / TargetAspectRatio.x;
		float newHeight = screenHeight / TargetAspectRatio.y;
		
		// WIDTH copies the vertical factor into the horizontal one and HEIGHT does the reverse, so
		// both axes scale alike; any other value keeps the factors separate, which stretches the
		// rect with the screen shape.
		if(preservation == PreserveAR.WIDTH)
		{
			newWidth = newHeight;
		}
		else if(preservation == PreserveAR.HEIGHT)
		{
			newHeight = newWidth;
		}
		
		Vector2 aspectMultiplier = new Vector2(newWidth, newHeight);
		
		// Times the Rect dimensions by the Aspect Ratio Multiplier:
		windowRect.width = rect.width * aspectMultiplier.x;
		windowRect.height = rect.height * aspectMultiplier.y;
		
		// Setup initial screen position offsets.
		float width = windowRect.width;
		float height = windowRect.height;
		
		// Moves the rect so its named corner, edge centre or centre lands on the anchor; a value
		// with no case keeps 0, 0 as TOP_LEFT does. Example: on a 1600x480 screen with HEIGHT, a
		// 100x50 rect becomes 200x100, MIDDLE_CENTER gives -100, -50, and position 0.5, 0.5 moves
		// it to 700, 190.
		switch(alignment) {
		case ARAlignment.TOP_LEFT:
			windowRect.x = 0;
			windowRect.y = 0;
			break;
		case ARAlignment.TOP_CENTER:
			windowRect.x = -(width/2);
			windowRect.y = 0;
			break;
		case ARAlignment.TOP_RIGHT:
			windowRect.x = -width;
			windowRect.y = 0;
			break;
		case ARAlignment.BOTTOM_CENTER:
			windowRect.x = -(width/2);
			windowRect.y = -height;
			break;
		case ARAlignment.BOTTOM_LEFT:
			windowRect.x = 0;
			windowRect.y = -height;
			break;
		case ARAlignment.BOTTOM_RIGHT:
			windowRect.x =  -width;
			windowRect.y = -height;
			break;
		case ARAlignment.MIDDLE_CENTER:
			windowRect.x = -(width/2);
			windowRect.y = -(height/2);
			break;
		case ARAlignment.MIDDLE_LEFT:
			windowRect.x = 0;
			windowRect.y = -(height/2);
			break;
		case ARAlignment.MIDDLE_RIGHT:
			windowRect.x =  -width;
			windowRect.y = -(height/2);
			break;
		}
		
		// Offset by the screen position:
		windowRect.x += Screen.width * screenPosition.x;
		windowRect.y += Screen.height * screenPosition.y;
		
		return windowRect;
	}
	
	public static Rect GetRectAR(ARAlignment alignment, PreserveAR preservation, Rect rect, GameObject owner) {
		
		Vector3 position = owner.transform.position;
		return GetRectAR(alignment, preservation, rect, new Vector2(position.x, position.y));
	}
	
	public static Rect GetRectAR(ARAlignment alignment, PreserveAR preservation, GameObject owner, Vector2 size) {
		return GetRectAR(alignment, preservation, new Rect(0,0,size.x, size.y), owner);
	}
	
	public static Rect GetRectAR(ARRect rect)
	{
		Rect windowRect = new Rect();
		
		// The size to lay out against is taken from the parent ARRect first, else parentRect, else
		// the whole screen; only width and height are used, not the parent's x and y.
		Rect parentRect = new Rect(0,0,Screen.width, Screen.height);
		
		if (rect.parent != null) {
			parentRect = rect.parent.GetRectAR();
		} else if (rect.parentRect != null) {
			parentRect = (Rect)rect.parentRect;
		}
		
		Vector2 parentDimensions = new Vector2(parentRect.width, parentRect.height);
		
		float screenWidth = parentDimensions.x;
		float screenHeight = parentDimensions.y;
		
		float newWidth = screenWidth / TargetAspectRatio.x;
		float newHeight = screenHeight / TargetAspectRatio.y;
		
		if(rect.preservation == PreserveAR.WIDTH)
		{
			newWidth = newHeight;
		}
		else if(rect.preservation == PreserveAR.HEIGHT)
		{
			newHeight = newWidth;
		}
		
		Vector2 aspectMultiplier = new Vector2(newWidth, newHeight);
		
		// Times the Rect dimensions by the Aspect Ratio Multiplier:
		windowRect.width = rect.rect.width * aspectMultiplier.x;
		windowRect.height = rect.rect.height * aspectMultiplier.y;
		
		// Setup initial screen position offsets.
		float width = windowRect.width;
		float height = windowRect.height;
		
		switch(rect.alignment) {
		case ARAlignment.TOP_LEFT:
			windowRect.x = 0;
			windowRect.y = 0;
			break;
		case ARAlignment.TOP_CENTER:
			windowRect.x = -(width/2);
			windowRect.y = 0;
			break;
		case ARAlignment.TOP_RIGHT:
			windowRect.x = -width;
			windowRect.y = 0;
			break;
		case ARAlignment.BOTTOM_CENTER:
			windowRect.x = -(width/2);
			windowRect.y = -height;
			break;
		case ARAlignment.BOTTOM_LEFT:
			windowRect.x = 0;
			windowRect.y = -height;
			break;
		case ARAlignment.BOTTOM_RIGHT:
			windowRect.x =  -width;
			windowRect.y = -height;
			break;
		case ARAlignment.MIDDLE_CENTER:
			windowRect.x = -(width/2);
			windowRect.y = -(height/2);
			break;
		case ARAlignment.MIDDLE_LEFT:
			windowRect.x = 0;
			windowRect.y = -(height/2);
			break;
		case ARAlignment.MIDDLE_RIGHT:
			windowRect.x =  -width;
			windowRect.y = -(height/2);
			break;
		}
		
		Vector2 screenPosition = rect.screenPosition;
		
		// A non-percentage position is in 800x480 design pixels and becomes a fraction here, e.g.
		// 400, 240 becomes 0.5, 0.5.
		if (!rect.screenPositionIsPercentage) {
			screenPosition = new Vector2(rect.screenPosition.x/TargetAspectRatio.x, rect.screenPosition.y/TargetAspectRatio.y);
		}
		
		// Offset by the position within the parent:
		windowRect.x += parentDimensions.x * screenPosition.x;
		windowRect.y += parentDimensions.y * screenPosition.y;
		
		return windowRect;
	}
}

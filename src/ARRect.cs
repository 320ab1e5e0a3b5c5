/*
 * Serializable layout description that ARM.GetRectAR turns into a pixel Rect, sized against an
 * optional parent ARRect or fixed parentRect; Draw outlines the result with debug lines.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ARRect {
	
	public Rect rect;
	public Vector2 screenPosition = Vector2.one*.5f;
	public ARAlignment alignment = ARAlignment.MIDDLE_CENTER;
	public PreserveAR preservation;
	public bool screenPositionIsPercentage = true;
	
	public ARRect parent;	// The parent rect
	public Nullable<Rect> parentRect;
	
	public ARRect() {
		
	}
	
	public Rect GetRectAR() {
		return ARM.GetRectAR(this);	
	}
	
	/// <summary>
	/// Lays out at another position without keeping it: screenPosition is swapped in, used and put
	/// back, so the stored value is unchanged afterwards.
	/// </summary>
	public Rect GetRectAR(Vector2 screenPos, bool isPercentage) {
		Vector2 screenPosArrangement = screenPos;
		
		if (!isPercentage) {
			screenPosArrangement = new Vector2(screenPosArrangement.x/ARM.TargetAspectRatio.x, screenPosArrangement.y/ARM.TargetAspectRatio.y);
		}
		
		Vector2 oldScreenPosition = screenPosition;
		screenPosition = screenPosArrangement;
		
		Rect newRect = GetRectAR();
		screenPosition = oldScreenPosition;
		
		return newRect;
	}
	
	public Rect GetRectAR(Vector2 screenPos) {
		return GetRectAR(screenPos, true);
	}
	
	/// <summary>
	/// The copy shares the same parent ARRect object rather than a copy of it.
	/// </summary>
	public ARRect Duplicate() {
		return new ARRect() { 
			rect = new Rect(rect), alignment = alignment,
			parent = parent, parentRect = parentRect,
			preservation = preservation, screenPosition = screenPosition,
			screenPositionIsPercentage = screenPositionIsPercentage
		};
	}
	
	public void Draw(Color drawColor)
	{
		Rect drawRect = GetRectAR();
		
		// GUI rects measure y down from the top while screen points measure up from the bottom,
		// hence Screen.height minus y; corners sit 5 units in front of Camera.main, which must
		// exist.
		Vector3 pos1 = Camera.main.ScreenToWorldPoint(new Vector3(drawRect.x, Screen.height - drawRect.y, 5));
		Vector3 pos2 = Camera.main.ScreenToWorldPoint(new Vector3(drawRect.x + drawRect.width, Screen.height - drawRect.y, 5));
		Vector3 pos3 = Camera.main.ScreenToWorldPoint(new Vector3(drawRect.x + drawRect.width, Screen.height - (drawRect.y + drawRect.height), 5));
		Vector3 pos4 = Camera.main.ScreenToWorldPoint(new Vector3(drawRect.x, Screen.height - (drawRect.y + drawRect.height), 5));
		
		// Duration 0 shows the lines for one frame only, and false draws them without depth
		// testing.
		Debug.DrawLine(pos1, pos2, drawColor, 0f, false);
		Debug.DrawLine(pos2, pos3, drawColor, 0f, false);
		Debug.DrawLine(pos3, pos4, drawColor, 0f, false);
		Debug.DrawLine(pos4, pos1, drawColor, 0f, false);
	}
}

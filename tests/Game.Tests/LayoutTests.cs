using UnityEngine;
using Xunit;

public class LayoutTests
{
	[Fact]
	public void RectsScaleFromTheReferenceScreenAndAlignOnTheirPosition()
	{
		// 1024x768 screen: scale 1.28 across, 1.6 down; a 100x50 rect centred on the screen.
		Rect r = ARM.GetRectAR(ARAlignment.MIDDLE_CENTER, PreserveAR.NONE, new Rect(0, 0, 100, 50), new Vector2(0.5f, 0.5f));
		Assert.Equal(new Rect(448, 344, 128, 80), r);

		// A child is scaled within its parent and placed by reference pixels when not a percentage.
		ARRect parent = new ARRect { rect = new Rect(0, 0, 400, 240), alignment = ARAlignment.TOP_LEFT, screenPosition = Vector2.zero };
		ARRect child = new ARRect { rect = new Rect(0, 0, 100, 50), alignment = ARAlignment.BOTTOM_RIGHT, parent = parent, screenPosition = new Vector2(400, 240), screenPositionIsPercentage = false };
		Assert.Equal(new Rect(256 - 64, 192 - 40, 64, 40), child.GetRectAR());
	}
}

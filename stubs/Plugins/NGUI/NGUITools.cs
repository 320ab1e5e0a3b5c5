// Stand-in for NGUI's NGUITools helpers: only Destroy.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Detaches a GameObject from its parent at once, then destroys it (at the end of the frame), as NGUI does.
	/// </summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null)
			return;
		GameObject go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}
}

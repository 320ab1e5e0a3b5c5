// Stand-in for NGUI's layout helpers (UIGrid, UICenterOnChild): child lists and plain positions.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	private const float CellHeight = 100f;

	public Action onReposition;

	public void AddChild(Transform child)
	{
		child.parent = transform;
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			list.Add(transform.GetChild(i));
		return list;
	}

	/// <summary>Null past the end; a negative index throws, as in NGUI.</summary>
	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	/// <summary>Lays the children out in one column, then calls onReposition.</summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(0f, -i * CellHeight, 0f);
		if (onReposition != null)
			onReposition();
	}
}

public class UICenterOnChild : MonoBehaviour
{
	/// <summary>Scrolling to the child is only visual; the console screen lists every item anyway.</summary>
	public void CenterOn(Transform target)
	{
	}
}

/*
 * Base for MonoBehaviour layouts; FindLayoutItem returns the first item with the given layoutName,
 * or null when this layout does not implement ILayoutItemType for that item type or has no list.
 */
using UnityEngine;

public abstract class BaseLayout : MonoBehaviour {
	
	public abstract void InitARRects();
	public abstract void InitStyles();
	public abstract void InitLayoutItems();
	
	public ItemType FindLayoutItem<ItemType>(string layoutName) where ItemType : LayoutItem {
		ILayoutItemType<ItemType> currentLayoutItem = this as ILayoutItemType<ItemType>;
		
		if (currentLayoutItem != null && currentLayoutItem.Items != null)
			return currentLayoutItem.Items.Find(obj => obj.layoutName == layoutName);
		
		return null;
	}
}

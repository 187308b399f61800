/*
 * Rebuilds a UI list by destroying every child of a content transform and instantiating one prefab
 * copy per ItemData, then setting its icon and optional count badge. An optional per-item callback
 * receives the data, the new row and its icon. AdjustItemMinWidth and
 * InventoryItemLongPressHandler match that signature.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListUtils 
{
	public class ItemData
	{
		public Sprite icon;
		public int count;
		public object customData;
	}

	public static void AdjustItemMinWidth(ItemData itemData, RectTransform item, Image icon)
	{
		var itemLayout = item.GetComponent<LayoutElement>();
		if (itemLayout)
		{
			var minWidth = icon.GetComponent<RectTransform>().sizeDelta.x;
			// An icon 120 wide with a minWidth of 100 raises minWidth to 120, and a wider minWidth
			// is kept.
			item.GetComponent<LayoutElement>().minWidth = Mathf.Max(minWidth, itemLayout.minWidth);
		}
	}

	public static void InventoryItemLongPressHandler(ItemData data, RectTransform item, Image icon)
	{
		AdjustItemMinWidth(data, item, icon);

		// customData must hold an InventoryItemBase, otherwise the cast throws.
		var foodItem = ((InventoryItemBase) data.customData).GetComponent<FoodItem>();
		if (foodItem)
		{
			var trigger = icon.GetComponent<LongPressEventTrigger>();
			if (trigger)
			{
				// Each call adds another listener, and the dialog opens at the icon's position.
				trigger.onLongPress.AddListener(() => 
				{
					var dialog = DialogManager.Instance.GetDialog<DialogItemInfo>();
					dialog.UpdateData(foodItem);
					dialog.OpenPosition = icon.transform.position;
					dialog.Open(() => {});
				});
			}
			else
			{
				Debug.LogWarning("Can't find LongPressEventTrigger on Icon: " + icon.gameObject.name, icon.gameObject);
			}
		}
	}

	public static void UpdateItemsList(List<ItemData> data, RectTransform content, GameObject itemPrefab, bool setCounts = true, System.Action<ItemData, RectTransform, Image> onItem = null)
	{
		//clear current items
		var childCount = content.childCount;
		// Walking down from the last index keeps the remaining indices valid while
		// DestroyImmediate removes children at once.
		while(--childCount >= 0)
		{
			GameObject.DestroyImmediate(content.GetChild(childCount).gameObject);
		}

		//populate with new ones
		for(var i = 0; i < data.Count; i++)
		{
			GameObject newRecord = GameObject.Instantiate<GameObject>(itemPrefab, content.position, Quaternion.identity);
			newRecord.name = "Item" + i;

			RectTransform newRecordTransform = newRecord.GetComponent<RectTransform>();
			// The world position from Instantiate is kept, and the scale is reset afterwards
			// because reparenting can change it.
			newRecordTransform.SetParent(content, true);
			newRecordTransform.localScale = Vector3.one;
			newRecord.SetActive(true);

			if (setCounts)
			{
				Transform countObj = newRecord.transform.FindChild("TextPanel/Text");
				countObj.GetComponent<Text>().text = data[i].count.ToString();
				// The count badge is shown only for counts above one.
				countObj.parent.gameObject.SetActive(data[i].count > 1);
			}

			Image iconImage = newRecord.transform.FindChild("ItemIcon").GetComponent<Image>();
			iconImage.sprite = data[i].icon;
			iconImage.SetNativeSize();

			if (onItem != null) 
				onItem(data[i], newRecordTransform, iconImage);
		}
	}
}

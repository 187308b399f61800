/*
 * Fills the two lists shown after a level. Found items get cells that respond to long presses
 * through the inventory handler, while collected items get plain cells. Open and Close only pass
 * through to the base dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogM3LevelComplete : DialogBase
{
  [Space(20f)]
  [SerializeField] private RectTransform m_foundItemsContent;
  [SerializeField] private RectTransform m_collectedItemsContent;

  [SerializeField] private GameObject m_collectedItemPrefab;
  [SerializeField] private GameObject m_foundItemPrefab;

  public void UpdateFoundItemsList(List<UIItemListUtils.ItemData> data)
  {
    UIItemListUtils.UpdateItemsList(data, m_foundItemsContent, m_foundItemPrefab, true, UIItemListUtils.InventoryItemLongPressHandler);
  }

  public void UpdateCollectedItemsList(List<UIItemListUtils.ItemData> data)
  {
    UIItemListUtils.UpdateItemsList(data, m_collectedItemsContent, m_collectedItemPrefab);
  }

  public override void Open(Action onClose)
  {
    base.Open(onClose);
  }

  public override void Close()
  {
    base.Close();
  }
}

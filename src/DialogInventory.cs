/*
 * Fills the inventory grid with items from the chosen groups and pads it with disabled cells. Each
 * item cell opens an item info dialog placed at its icon. The padding is added after the list
 * update, so the grid shows at least m_minCellsCount cells.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogInventory : DialogBase
{
  [Space(20f)]
  [SerializeField] private GameObject m_cellButtonPrefab;
  [SerializeField] private ScrollRect m_scrollRect;
  [SerializeField] private RectTransform m_content;
  [SerializeField] public InventoryItemGroup[] m_inventoryGroups;
  [SerializeField] public int m_minCellsCount = 16;

  public void UpdateData()
  {
    // Counts are truncated to int for the filter but rounded for display, so a count of 0.6 is
    // dropped instead of being shown as 1.
    var list = Inventory.Instance.GetItemsByGroups(m_inventoryGroups)
      .Where(x => (int)x.count > 0)
      .Select(x => new UIItemListUtils.ItemData { icon = x.item.Icon, customData = x.item, count = Mathf.RoundToInt(x.count) })
      .ToList();

    UIItemListUtils.UpdateItemsList(list, this.m_content, this.m_cellButtonPrefab, true, (data, rt, icon) =>
    {
      rt.GetComponent<Button>().onClick.AddListener(() =>
      {
        var itemInfoDialog = DialogManager.Instance.GetDialog<DialogItemInfo>();
        itemInfoDialog.UpdateData((InventoryItemBase)data.customData);
        itemInfoDialog.OpenPosition = icon.transform.position;
        itemInfoDialog.transform.SetAsLastSibling();
        itemInfoDialog.Open(() => { });
      });
    });

    // With 5 items and a minimum of 16, eleven empty cells named Item5 through Item15 are added.
    for (int i = list.Count; i < this.m_minCellsCount; ++i)
    {
      var cell = Instantiate(m_cellButtonPrefab).GetComponent<Button>();
      cell.gameObject.name = "Item" + i;
      cell.interactable = false;

      cell.transform.SetParent(this.m_content, false);
      cell.transform.localScale = Vector3.one;
      cell.gameObject.SetActive(true);
    }

    this.m_scrollRect.normalizedPosition = Vector2.up;
  }
}

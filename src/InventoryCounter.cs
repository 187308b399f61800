/*
 * Shows on a TextMesh the inventory count of one item, or of a whole group when the item id is
 * None, and refreshes it every half second. The "N0" format rounds to whole numbers with group
 * separators, so 1234.6 shows as 1,235 in English cultures.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TextMesh))]
public class InventoryCounter : MonoBehaviour 
{
    [SerializeField]
    private InventoryItemId m_itemId;
    [SerializeField]
    private InventoryItemGroup m_itemGroup;

    private TextMesh m_textMesh;

    private void Awake()
    {
        m_textMesh = GetComponent<TextMesh>();
    }

	private IEnumerator Start()
    {
        while (true)
        {
            float count = 0;
            if (m_itemId == InventoryItemId.None)
            {
                count = Inventory.Instance.GetGroupCount(m_itemGroup);
            }
            else
            {
                count = Inventory.Instance.GetCount(m_itemId);
            }
            m_textMesh.text = count.ToString("N0"); ;
            yield return new WaitForSeconds(0.5f);
        }
    }

}

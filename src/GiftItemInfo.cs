/*
 * Shows one inventory item as a card with icon, count text and localized description.
 * ShowItemDescription and ShowItemCount toggle the description and the count's container, and the
 * one-argument SetItem writes a count of 0.
 */
using TextUtils;
using UnityEngine;
using UnityEngine.UI;

public class GiftItemInfo : BaseRectTransform
{
    [SerializeField]
    private Image m_itemImage;
    [SerializeField]
    private Text m_itemCount;
    [SerializeField]
    private TextLocalization m_itemDescription;

    private bool m_showItemDescription = false;
    public bool ShowItemDescription
    {
        get
        {
            return m_showItemDescription;
        }
        set
        {
            m_showItemDescription = value;
            m_itemDescription.gameObject.SetActive(m_showItemDescription);
        }
    }

    private bool m_showItemCount = false;
    public bool ShowItemCount
    {
        get
        {
            return m_showItemCount;
        }
        set
        {
            m_showItemCount = value;
            // The count's parent is toggled, so its container hides together with the text.
            m_itemCount.transform.parent.gameObject.SetActive(m_showItemCount);
        }
    }

    public void SetItem(InventoryItemBase item, int count)
    {
        m_itemImage.sprite = item.Icon;
        m_itemCount.text = count.ToString();

        m_itemDescription.TextID = item.DescriptionId;
    }

    public void SetItem(InventoryItemBase item)
    {
        SetItem(item, 0);
    }
}

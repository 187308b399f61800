/*
 * Displays one inventory item in a UI row with its icon, count and localized name. The name is
 * hidden by default, and setting IsGrayscale swaps in the locked material. A null material lets
 * the Image fall back to the default UI material.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemInfo : BaseRectTransform
{
    [SerializeField]
    private TextUtils.TextLocalization m_nameTextLocalization;
    [SerializeField]
    private Image m_itemImage;
    [SerializeField]
    private Text m_itemCount;
    [SerializeField]
    private Material m_giftImageLockedMaterial;

    private bool m_showItemName;
    private bool m_isGrayScale;

    public bool ShowItemName
    {
        get
        {
            return m_showItemName;
        }
        set
        {
            m_showItemName = value;
            m_nameTextLocalization.gameObject.SetActive(m_showItemName);
        }
    }

    public bool IsGrayscale
    {
        get
        {
            return m_isGrayScale;
        }
        set
        {
            m_isGrayScale = value;
            if (IsGrayscale)
            {
                m_itemImage.material = m_giftImageLockedMaterial;
            }
            else
            {
                m_itemImage.material = null;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ShowItemName = false;
    }

    public void SetItem(InventoryItemBase item, int count)
    {
        m_itemImage.sprite = item.Icon;
        m_itemCount.text = count.ToString();
        // A null NameId becomes an empty text id.
        m_nameTextLocalization.TextID = item.NameId ?? "";
    }
}

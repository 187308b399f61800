/*
 * One day cell in the daily bonus view. Setting BonusItems fills the cell with item icons, or with
 * a single end-of-week gift image. Setting BonusState restyles the cell as locked (grayscale),
 * available (green pulse) or received (check mark). Set BonusItems before BonusState, because the
 * grayscale styling only reaches items already added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DailyBonusButton : BaseRectTransform
{
    [SerializeField]
    private RectTransform m_giftImagesPanel;
    [SerializeField]
    private InventoryItemInfo m_itemInfoPrefab;
    [SerializeField]
    private Image m_markImage;
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private Image m_cellImage;
    [SerializeField]
    private Sprite m_endWeekGiftSprite;
    [SerializeField]
    private Image m_endWeekGiftImage;
    [SerializeField]
    private Material m_grayScale;

    private BonusStates m_bonusState;
    private BaseDailyBonusItems m_bonusItems;

    /// <summary>
    /// Item views created by AddItem; BonusState walks this list to toggle grayscale.
    /// </summary>
    private List<InventoryItemInfo> m_itemsInfo = new List<InventoryItemInfo>();

    public int Day { get; set; }

    public Button.ButtonClickedEvent OnClick
    {
        get
        {
            return m_button.onClick;
        }
    }
    
    public BonusStates BonusState
    {
        get { return m_bonusState; }
        set
        {
            // First undoes every state's styling (pulse tween, scale, colour, mark, grayscale) so
            // that any state can follow any other.
            LeanTween.cancel(m_cellImage.gameObject);
            m_cellImage.gameObject.transform.localScale = Vector3.one;
            m_cellImage.color = Color.white;
            m_markImage.gameObject.SetActive(false);

            foreach (var itemInfo in m_itemsInfo)
            {
                itemInfo.IsGrayscale = false;
            }

            m_endWeekGiftImage.material = null;
            
            m_bonusState = value;
            switch (m_bonusState)
            {
                case BonusStates.Locked:
                    foreach (var itemInfo in m_itemsInfo)
                    {
                        itemInfo.IsGrayscale = true;
                    }

                    m_endWeekGiftImage.material = m_grayScale;
                    
                    break;
                case BonusStates.Available:
                    // Pulses to 0.75 of the scale just reset to one, so repeated sets never shrink
                    // the cell cumulatively.
                    LeanTween.scale(m_cellImage.gameObject, m_cellImage.transform.localScale * 0.75f, 0.5f)
                        .setLoopPingPong();
                    m_cellImage.color = Color.green;
                    break;
                case BonusStates.Recieved:
                    m_markImage.gameObject.SetActive(true);
                    break;
            }
        }
    }

    public BaseDailyBonusItems BonusItems
    {
        get { return m_bonusItems; }
        set
        {
            m_bonusItems = value;
            // End-of-week days show only the gift image. Other days hide it and list every item
            // from AllItems.
            m_endWeekGiftImage.enabled = false;
            // Old item views are cleared before new ones are added, so reassigning never
            // duplicates icons.
            ClearItems();
            if (BonusItems.IsEndWeekBonus)
            {
                m_endWeekGiftImage.enabled = true;
                m_endWeekGiftImage.sprite = m_endWeekGiftSprite;
            }
            else
            {
                foreach (var giftItem in BonusItems.AllItems)
                {
                    AddItem(giftItem);
                }
            }
        }
    }

    private void AddItem(GiftItem item)
    {
        InventoryItemInfo itemInfo = Instantiate(m_itemInfoPrefab);
        itemInfo.SetItem(item.m_loot, item.m_count);
        // Passing false keeps the prefab's local layout values when it is placed under the panel.
        itemInfo.RectTransform.SetParent(m_giftImagesPanel, false);
        m_itemsInfo.Add(itemInfo);
    }

    private void ClearItems()
    {
        for (int i = 0; i < m_giftImagesPanel.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays stable through
            // this loop.
            Destroy(m_giftImagesPanel.GetChild(i).gameObject);
        }

        m_itemsInfo.Clear();
    }
}

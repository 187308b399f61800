/*
 * Runs a map HUD with several slide-out item panels. Each panel lists consumable inventory items
 * from its own set of inventory groups. m_panelsGroup, m_panelsInventoryGroups and m_panelCounters
 * are parallel arrays indexed by panel, and m_panelsShownState tracks which panels are open.
 * Showing a panel rebuilds its item list, and at most one panel is open after a toggle. Widths are
 * tweened with LeanTween. The counters refresh on every InventoryChanged event, and clicking an
 * item consumes one unit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;


public class MapHudItemsPanel : MonoBehaviour
{
    [System.Serializable]
    public class PanelGroups
    {
        public InventoryItemGroup[] groups;
    }

    public Transform[] m_panelsGroup;
    public PanelGroups[] m_panelsInventoryGroups;
    public GameObject m_itemPrefab;
    public LeanTweenType m_openCloseTween = LeanTweenType.easeInOutSine;
    public float m_openCloseTime = 0.5f;
    /// <summary>
    /// Open width of a panel; it also scales the closing time.
    /// </summary>
    public float m_panelsMaxWidth = 480;
    public Text[] m_panelCounters;

    [SerializeField]
    private AudioClip m_itemsPanelOpenCloseClip;

    /// <summary>
    /// Sized in Awake to match m_panelsGroup, so every panel starts closed.
    /// </summary>
    private bool[] m_panelsShownState;

    private void Awake()
    {
        m_panelsShownState = new bool[m_panelsGroup.Length];
    }

    private void Start()
    {
        UpdateAllPanelsCounters();
		EventManager.Connect(SimpleEvents.InventoryChanged, OnInventoryChanged);
    }

    private void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.InventoryChanged, OnInventoryChanged);
    }

    private void OnInventoryChanged()
    {
        UpdateAllPanelsCounters();
    }
     
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (DialogManager.Instance.OpenedDialogs.Count == 0 && !TutorialBase.IsAnyTutorialsEnable)
            {
                OpenSettings();
            }
        }
    }

    void UpdatePanelData(int panelIndex)
    {
        // Each panel must have a ScrollView/Content child that holds its item views.
        var content = m_panelsGroup[panelIndex].FindChild("ScrollView/Content");

        // destroy every panel items
        for (int i = content.childCount - 1; i >= 0; --i)
        {
            // Destroy takes effect at the end of the frame, so old children are still counted
            // until then.
            Destroy(content.GetChild(i).gameObject);
        }

        // populate panel items
        var itemGroups = m_panelsInventoryGroups[panelIndex].groups;

        foreach (Inventory.Record record in Inventory.Instance.GetItemsByGroups(itemGroups))
        {
            // Records with no units get no view.
            if (record.count > 0)
            {
                FoodItem foodItem = record.item.GetComponent<FoodItem>();

                var itemObj = Instantiate(m_itemPrefab, content.position, Quaternion.identity);
                itemObj.name = record.item.name;
                RectTransform rectTransform = itemObj.GetComponent<RectTransform>();
                rectTransform.SetParent(content);
                rectTransform.localScale = Vector3.one;
                itemObj.SetActive(true);

                var id = record.item.Id;
                itemObj.GetComponent<LongPressEventTrigger>().onClick.AddListener(() =>
                {

                    EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);

                    // Clicks only consume while the panel is open, so clicks during the closing
                    // tween are ignored.
                    if (m_panelsShownState[panelIndex])
                    {
                        if (Inventory.Instance.ConsumeItem(id, 1))
                        {
                            // The consume sound plays only when an item was actually consumed and
                            // has a FoodItem.
                            if (foodItem)
                            {
                                AudioManager.PlaySfx(foodItem.ConsumeAudioClip);
                            }
                        }

                        // The count is read back from the inventory instead of decremented
                        // locally, so the label matches the stored total even if the consume
                        // failed.
                        var count = Inventory.Instance.GetCount(id);

                        itemObj.transform.FindChild("TextPanel/Text").GetComponent<Text>().text = count.ToString();

                        if (count <= 0)
                        {
                            // Hidden at zero rather than destroyed; the next UpdatePanelData
                            // removes it.
                            itemObj.SetActive(false);
                        }

                        UpdateAllPanelsCounters();
                    }
                });

                if (foodItem)
                {
                    // Only food items get a long-press info dialog, opened at the item's position.
                    itemObj.GetComponent<LongPressEventTrigger>().onLongPress.AddListener(() =>
                    {
                        var dialogInfo = DialogManager.Instance.GetDialog<DialogItemInfo>();
                        dialogInfo.UpdateData(foodItem);
                        dialogInfo.OpenPosition = itemObj.transform.position;
                        dialogInfo.Open(() => { });
                    });
                }

                itemObj.transform.FindChild("TextPanel/Text").GetComponent<Text>().text = record.count.ToString();
                var iconImg = itemObj.transform.FindChild("Icon").GetComponent<Image>();
                iconImg.sprite = record.item.Icon;
                iconImg.SetNativeSize();
            }
        }
    }

    void UpdateAllPanelsCounters()
    {
        for (int i = 0; i < m_panelsGroup.Length; ++i)
        {
            UpdatePanelCounter(i);
        }
    }

    void UpdatePanelCounter(int panelIndex)
    {
        // Counts are summed as a float and truncated to an int for display; records with zero or
        // fewer units add nothing.
        float count = 0;
        var itemGroups = m_panelsInventoryGroups[panelIndex].groups;

        foreach (Inventory.Record record in Inventory.Instance.GetItemsByGroups(itemGroups))
        {
            if (record.count > 0)
            {            
                count += record.count;
            }
        }

        m_panelCounters[panelIndex].text = ((int)count).ToString();
    }

    void HidePanelsExcept(int except)
    {
        for (int i = 0; i < m_panelsGroup.Length; ++i)
        {
            if (i != except)
            {
                HidePanel(i);
            }
        }
    }

    void HidePanel(int index)
    {
        // Skipped for a panel that is already closed, so hiding others plays no sound for them.
        if (m_panelsShownState[index])
        {
            AudioManager.PlaySfx(m_itemsPanelOpenCloseClip);

            m_panelsShownState[index] = false;
            RectTransform panelRT = m_panelsGroup[index].GetComponent<RectTransform>();
            float from = panelRT.rect.width;

            // Cancelling first makes a toggle during an animation continue from the current width.
            LeanTween.cancel(m_panelsGroup[index].gameObject);

            LeanTween.value(m_panelsGroup[index].gameObject, (t) =>
            {
                panelRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, t);
            },
            from,
            0,
            from < m_panelsMaxWidth ? m_openCloseTime : ((from * m_openCloseTime) / m_panelsMaxWidth))
            .setEase(m_openCloseTween);
        }
    }

    void ShowPanel(int index)
    {
        if (!m_panelsShownState[index])
        {
            AudioManager.PlaySfx(m_itemsPanelOpenCloseClip);

            m_panelsShownState[index] = true;
            // The list is rebuilt on every open, so it reflects the current inventory.
            UpdatePanelData(index);
            RectTransform panelRT = m_panelsGroup[index].GetComponent<RectTransform>();
            float from = panelRT.rect.width;
            LeanTween.cancel(m_panelsGroup[index].gameObject);

            LeanTween.value(m_panelsGroup[index].gameObject, (t) =>
            {
                panelRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, t);
            },
            from,
            m_panelsMaxWidth,
            from < m_panelsMaxWidth ? m_openCloseTime : ((1 - from / m_panelsMaxWidth) * m_openCloseTime))
            .setEase(m_openCloseTween);
        }
    }

    public void TogglePanel(int index)
    {
        EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);

        // Other panels close first, so at most one panel stays open.
        HidePanelsExcept(index);
        if (m_panelsShownState[index])
        {
            HidePanel(index);
        }
        else
        {
            ShowPanel(index);
        }
    }

    public void HidePanels()
    {
        // -1 matches no panel index, so every panel closes.
        HidePanelsExcept(-1);
    }

    public void OpenSettings()
    {
        DialogPauseAndSettings dialogSettings = DialogManager.Instance.GetDialog<DialogPauseAndSettings>();
        dialogSettings.UpdateData(DialogPauseAndSettings.ConfigMapSettings, null);
        dialogSettings.Open(() => { });
    }
}

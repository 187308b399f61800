/*
 * Prepares the dialog shown before a match-three level. UpdateData fills the location title, icon,
 * time limit, start prices, progress, tasks and findable items, and enables Start only when both
 * prices are affordable. Start only invokes the onStartClick callback set by the caller. The shop
 * button opens the gift shop. Opening first closes the other dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogM3LevelStart : DialogBase
{
  [Space(20f)]
  [SerializeField] private RectTransform m_canFindItemsContent;
  [SerializeField] private RectTransform m_tasksContent;
  [SerializeField] private GameObject m_canFindItemPrefab;
  [SerializeField] private GameObject m_tasksItemPrefab;

  [SerializeField] private Text m_title;
  [SerializeField] private Image m_icon;
  [SerializeField] private Text m_priceFood;
  [SerializeField] private Text m_priceEnergy;
  [SerializeField] private Text m_progressText;
  [SerializeField] private Image m_progressBar;
  [SerializeField] private GameObject m_timeParentObject;
  [SerializeField] private Text m_timeText;

  [SerializeField] private Button m_buttonStart;

  [Header("Task icons")]
  [SerializeField] private Sprite m_iconTaskAmmunition;
  [SerializeField] private Sprite m_iconTaskFood;
  [SerializeField] private Sprite m_iconTaskMoney;
  [SerializeField] private Sprite m_iconTaskFuel;

  private Color m_textColorDefault;
  private bool m_isTextColorDefaultInited;

  public Action onStartClick = null;

  public void StartButtonClick()
  {
    if (this.onStartClick != null)
    {
      this.onStartClick();
    }
  }

  public void ShopButtonClick()
  {
    var shopDialog = DialogManager.Instance.GetDialog<DialogBuyGift>();
    shopDialog.Open(() =>
    {
      // A purchase closes the level start dialog as well; closing the shop without buying leaves
      // it open.
      if (shopDialog.WasGiftBought)
      {
        this.Close();
      }
    });
  }

  public void UpdateData(MapLocation mapLocation, M3Level m3LevelParams)
  {
    // The default color is captured on the first call, before any price text can have been turned
    // red.
    if (!this.m_isTextColorDefaultInited)
    {
      this.m_textColorDefault = this.m_priceFood.color;
      this.m_isTextColorDefaultInited = true;
    }

    this.m_title.GetComponent<TextUtils.TextLocalization>().TextID = mapLocation.LocationName;
    this.m_icon.sprite = mapLocation.Icon;
    this.m_icon.SetNativeSize();

    // Only minutes and seconds are shown, so a limit of 3700 seconds shows 01:40 because the hour
    // is dropped; with no limit the row is hidden.
    m_timeParentObject.SetActive(m3LevelParams.timeLimit > 0);

    var ts = TimeSpan.FromSeconds(m3LevelParams.timeLimit);
    this.m_timeText.text = ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");

    int basePrice = mapLocation.GetNextLevelBasePrice();
    int priceEnergy = GamePlayer.Instance.CharacterParams.GetStartLevelEnergyPrice(basePrice);
    int priceFullness = GamePlayer.Instance.CharacterParams.GetStartLevelFullnessPrice(basePrice);

    this.m_priceFood.text = "-" + priceFullness;
    // This is the Start test inverted, so a price shows red exactly when it would block the start.
    this.m_priceFood.color = priceFullness >= (int)GamePlayer.Instance.Fullness ? Color.red : this.m_textColorDefault;

    this.m_priceEnergy.text = "-" + priceEnergy;
    this.m_priceEnergy.color = priceEnergy >= (int)GamePlayer.Instance.Energy ? Color.red : this.m_textColorDefault;

    this.m_progressText.text = "Lv. " + GameProgress.Instance.GetLocationProgress(mapLocation.Index) + "/" + mapLocation.LevelsCount;
    // For example, 3 of 12 levels done gives a fill of 0.25.
    this.m_progressBar.fillAmount = GameProgress.Instance.GetLocationProgress(mapLocation.Index) / (float)mapLocation.LevelsCount;

    // Only branches with a positive target get a cell, in the fixed order ammunition, food, fuel,
    // money. Without an M3Tasks component the old task cells are destroyed.
    M3Tasks tasks = m3LevelParams.GetComponent<M3Tasks>();
    if (tasks)
    {
      var taskItemList = new List<UIItemListUtils.ItemData>(8);

      if (tasks[MatchItemParams.MatchBranches.Ammunition] > 0)
      {
        taskItemList.Add(new UIItemListUtils.ItemData { icon = this.m_iconTaskAmmunition, count = tasks[MatchItemParams.MatchBranches.Ammunition] });
      }
      if (tasks[MatchItemParams.MatchBranches.Food] > 0)
      {
        taskItemList.Add(new UIItemListUtils.ItemData { icon = this.m_iconTaskFood, count = tasks[MatchItemParams.MatchBranches.Food] });
      }
      if (tasks[MatchItemParams.MatchBranches.Fuel] > 0)
      {
        taskItemList.Add(new UIItemListUtils.ItemData { icon = this.m_iconTaskFuel, count = tasks[MatchItemParams.MatchBranches.Fuel] });
      }
      if (tasks[MatchItemParams.MatchBranches.Money] > 0)
      {
        taskItemList.Add(new UIItemListUtils.ItemData { icon = this.m_iconTaskMoney, count = tasks[MatchItemParams.MatchBranches.Money] });
      }

      UIItemListUtils.UpdateItemsList(taskItemList, m_tasksContent, m_tasksItemPrefab);
    }
    else
    {
      m_tasksContent.DestroyChildren();
    }

    if (m3LevelParams.lootLists.Length > 0)
    {
      // The set keeps each item once even when several loot lists include it.
      var items = new HashSet<InventoryItemBase>();
      foreach (var lootList in m3LevelParams.lootLists)
      {
        foreach (var lootItem in lootList.LootItems)
        {
          if (!items.Contains(lootItem.loot.m_item))
          {
            items.Add(lootItem.loot.m_item);
          }
        }
      }
      // Findable-item cells carry no counts, only the icon and the item for the long-press
      // handler.
      UIItemListUtils.UpdateItemsList(items.Select(x => new UIItemListUtils.ItemData{ icon = x.Icon, customData = x }).ToList(), m_canFindItemsContent, m_canFindItemPrefab, false, UIItemListUtils.InventoryItemLongPressHandler);
    }
    else
    {
      m_canFindItemsContent.DestroyChildren();
    }

    // Both stats must be strictly above their prices after truncation to int; fullness 10.7 counts
    // as 10, so a price of 10 disables Start.
    this.m_buttonStart.interactable = priceFullness < (int)GamePlayer.Instance.Fullness && priceEnergy < (int)GamePlayer.Instance.Energy;
  }

  public override void Open(Action onClose)
  {
    DialogManager.Instance.CloseDialogs();
    base.Open(onClose);
  }
}

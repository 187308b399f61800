/*
 * Fills the end-of-episode summary for the current episode index. It shows the title and episode
 * number, the most used weapon, the food, drug, vitamin and premium items used, and the enemies
 * killed. Each list shows only entries with a count above zero.
 */
using System.Linq;
using System.Collections.Generic;
using TextUtils;
using UnityEngine;

public class DialogEpisodeComplete : DialogBase
{
    public GameObject complButton;
    public GameObject complPremButton;

    [SerializeField]
	private TextLocalization m_title;
	[SerializeField]
	private TextLocalization m_episodeNumber;
	[SerializeField]
	private RectTransform m_weaponContent;
	[SerializeField]
	private GameObject m_weaponItemPrefab;
	[SerializeField]
	private RectTransform m_foodContent;
	[SerializeField]
	private GameObject m_foodItemPrefab;
	[SerializeField]
	private RectTransform m_enemyContent;
	[SerializeField]
	private GameObject m_enemyItemPrefab;

	public void UpdateData()
	{
        // Premium players get the premium complete button in place of the standard one; otherwise
        // both buttons keep their scene state.
        if (GameManager.IsPremium)
        {
            complButton.SetActive(false);
            complPremButton.SetActive(true);
        }

		int ep = GameProgress.Instance.EpisodeIndex;
		// The token holds the one-based number, so episode index 0 shows as 1.
		TextTokenManager.GlobalInsance.SetToken("%EPISODE_NUM%", ep + 1);

		// title
		m_title.TextID = GameData.Instance.Episodes [ep].NameTextId;
		m_episodeNumber.TextID = "ID_EPISODE_NUM";

		// favorite weapon and food
		InventoryItemBase favWeaponItem = GetFavoriteWeapon(ep);
		List<UIItemListUtils.ItemData> favWeapon = new List<UIItemListUtils.ItemData>();
		// The weapon list holds one entry, or none when no weapon was used in this episode.
		if (favWeaponItem != null)
		{
			favWeapon.Add(new UIItemListUtils.ItemData() {
				icon = favWeaponItem.Icon,
				customData = favWeaponItem
			});
		}
		UIItemListUtils.UpdateItemsList(favWeapon, m_weaponContent, m_weaponItemPrefab, false);

		List<UIItemListUtils.ItemData> food = Inventory.Instance.AllItems.Where(x => (x.Group == InventoryItemGroup.Food || x.Group == InventoryItemGroup.Drugs || x.Group == InventoryItemGroup.Vitamins || x.Group == InventoryItemGroup.Premium)
            && GamePlayer.Instance.GetInventoryItemUsed(ep, x.Id) > 0).Select(x => new UIItemListUtils.ItemData() {
			count = GamePlayer.Instance.GetInventoryItemUsed(ep, x.Id),
			icon = x.Icon,
			customData = x
		}).ToList();
		UIItemListUtils.UpdateItemsList(food, m_foodContent, m_foodItemPrefab, true);

		List<UIItemListUtils.ItemData> enemies = GameData.Instance.m_enemyPrefabs.Select(x => x.GetComponent<CombatEnemy>()).Where(
			x => GamePlayer.Instance.GetEnemyKilled(ep, x.EnemyId) > 0).Select(x => new UIItemListUtils.ItemData() {
				count = GamePlayer.Instance.GetEnemyKilled(ep, x.EnemyId),
			icon = x.Icon,
			customData = x
		}).ToList();
		UIItemListUtils.UpdateItemsList(enemies, m_enemyContent, m_enemyItemPrefab, true);
	}

	/// <summary>
	/// Picks the weapon with the highest use count in the episode. The strict comparison keeps the
	/// first weapon found on a tie, and the method returns null when no weapon was used.
	/// </summary>
	private InventoryItemBase GetFavoriteWeapon(int episodeIndex)
	{
		InventoryItemBase bestItem = null;
		int bestCount = 0;

		foreach (InventoryItemBase item in Inventory.Instance.AllItems.Where(x => x.Group == InventoryItemGroup.Weapon))
		{
			int currentCount = GamePlayer.Instance.GetInventoryItemUsed(episodeIndex, item.Id);
			if (currentCount > bestCount)
			{
				bestItem = item;
				bestCount = currentCount;
			}
		}

		return bestItem;
	}

    public void OnMainMenu()
    {
        Close();
    }

    public void OnStorySummary()
    {
    }

    public void OnShare()
    {
    }
}

/*
 * Dialog shown before a combat level. It shows the location name, the energy and food costs,
 * progress through the location and a merged count of the level's enemies. Start is enabled only
 * when the player can pay both costs. Opening it first closes other dialogs, and the shop button
 * opens the gift shop and closes this dialog if a gift was bought there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class DialogCombatLevelStart : DialogBase
{
	[Space(20)]
	[SerializeField]
	private RectTransform m_tasksContent;
	[SerializeField]
	private GameObject m_tasksItemPrefab;

	[SerializeField]
	private Text m_title;

	[SerializeField]
	private Text m_priceFood;
	[SerializeField]
	private Text m_priceEnergy;

	[SerializeField]
	private Text m_progressText;
	[SerializeField]
	private Image m_progressBar;

	[SerializeField]
	private Button m_buttonStart;

	[Header("Task icons")]
	[SerializeField]
	private Sprite m_iconTaskAmmunition;
	[SerializeField]
	private Sprite m_iconTaskFood;
	[SerializeField]
	private Sprite m_iconTaskMoney;
	[SerializeField]
	private Sprite m_iconTaskFuel;

	private Color m_textColorDefault;
	/// <summary>
	/// The label's original colour is captured once, before it can be turned red, so later updates
	/// can restore it.
	/// </summary>
	private bool m_isTextColorDefaultInited = false;

	public System.Action onStartClick;

	#region Interface impl

	public void StartButtonClick()
	{
		EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);

		if(onStartClick != null)
			onStartClick();
	}

	public void ShopButtonClick()
	{
		var dialog = DialogManager.Instance.GetDialog<DialogBuyGift>();

		dialog.Open(() => 
		{
			if(dialog.WasGiftBought)
				Close();
		});

	}

	#endregion

		#region Public methods
	public void UpdateData(MapLocation mapLocation, CombatSettings levelParams)
	{
		if(!m_isTextColorDefaultInited)
		{
			m_textColorDefault = m_priceFood.color;
			m_isTextColorDefaultInited = true;
		}

		m_title.GetComponent<TextUtils.TextLocalization>().TextID = mapLocation.LocationName;

		int basePrice = mapLocation.GetNextLevelBasePrice();

		int energyPrice = GamePlayer.Instance.CharacterParams.GetStartLevelEnergyPrice(basePrice);
		int fullnessPrice = GamePlayer.Instance.CharacterParams.GetStartLevelFullnessPrice(basePrice);

		m_priceFood.text = "-" + fullnessPrice;
		// Shown red when the cost is at least the current stock, so a cost of 10 with 10 fullness
		// is red.
		m_priceFood.color = (fullnessPrice >= GamePlayer.Instance.Fullness) ? Color.red : m_textColorDefault;
		m_priceEnergy.text = "-" + energyPrice;
		m_priceEnergy.color = (energyPrice >= GamePlayer.Instance.Energy) ? Color.red : m_textColorDefault;

		m_progressText.text = "Lv. " + GameProgress.Instance.GetLocationProgress(mapLocation.Index) + "/" + mapLocation.LevelsCount;
		// Completion fraction, so 3 of 10 levels gives a fill of 0.3.
		m_progressBar.fillAmount = (float)GameProgress.Instance.GetLocationProgress(mapLocation.Index) / mapLocation.LevelsCount;

		// Counts are summed per enemy type across all columns and extra enemies. Entries with a
		// count of zero or no prefab are skipped.
		Dictionary<CombatEnemy, int> enemyCountDic = new Dictionary<CombatEnemy, int>();
		foreach(var column in levelParams.m_enemyColumns)
		{
			foreach(var enemyCount in column.m_enemiesCounts)
			{
				if(enemyCount.count > 0 && enemyCount.m_enemiesPrefab)
				{
					if(enemyCountDic.ContainsKey(enemyCount.m_enemiesPrefab))
						enemyCountDic[enemyCount.m_enemiesPrefab] += enemyCount.count;
					else
						enemyCountDic.Add(enemyCount.m_enemiesPrefab, enemyCount.count);
				}
			}
		}
		foreach(var item in levelParams.m_extraEnemies)
		{
			if(item.count > 0)
			{
				// Extra enemies are looked up by using their enemy id as an index into GameData's
				// prefab list.
				var combatEnemy = GameData.Instance.m_enemyPrefabs[(int)item.m_enemyId].GetComponent<CombatEnemy>();
                if(enemyCountDic.ContainsKey(combatEnemy))
					enemyCountDic[combatEnemy] += item.count;
				else
					enemyCountDic.Add(combatEnemy, item.count);
			}
		}

		var itemsList = enemyCountDic.Select(kv => new UIItemListUtils.ItemData
            {
                icon = kv.Key.Icon, 
                count = kv.Value,
            }).ToList();

		UIItemListUtils.UpdateItemsList(itemsList, m_tasksContent, m_tasksItemPrefab, true);

		// Uses strict comparisons to match the red highlight, so a cost equal to the stock
		// disables Start.
		m_buttonStart.interactable = energyPrice < GamePlayer.Instance.Energy && fullnessPrice < GamePlayer.Instance.Fullness;
	}
	#endregion

	public override void Open(System.Action onClose)
	{
		DialogManager.Instance.CloseDialogs();

		base.Open(onClose);
	}
}

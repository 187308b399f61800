/*
 * Runs a prize-box dialog that spins a vertical reel of a gift's possible rewards and stops it on
 * one reward drawn at random. SelectGift must run first: it builds one reel entry per loot item
 * and keeps the gift, the free-open flag and the layout group that ScrollCoroutine later reads.
 * Open and BuyGift then start ScrollCoroutine. It moves the entries by hand, recycling those that
 * leave the top to the bottom, and slows the reel so the drawn reward lands on the selection line.
 * Only after the reel stops does it grant the reward, charge coins or record a free opening, and
 * send the analytics spend events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZExtra;
using UnityEngine.UI;
using System.Linq;

public class GiftRandomScrollDialog : DialogBase
{
	[SerializeField] private GiftItemInfo m_itemInfoPrefab;
	[SerializeField] private GiftGunInfo m_gunInfoPrefab;
	[SerializeField] private float m_scrollSpeed = 5f;
	/// <summary>
	/// The number of full reel lengths is drawn between these bounds on each spin; fractional
	/// values are allowed.
	/// </summary>
	[SerializeField] private MinMaxValuesFloat m_turnsRange = new MinMaxValuesFloat(1f, 5f);
	[SerializeField] private RectTransform m_content;
	[SerializeField] private RectTransform m_selection;
	[SerializeField] private Image m_scrollOverlay;
	[SerializeField] private RectTransform m_buyPanel;
	[SerializeField] private Text m_priceText;
	[SerializeField] private InventoryItemInfo m_inventoryItemInfoPrefab;
	[SerializeField] private float m_animSelectedScale = 1.5f;
	[SerializeField] private float m_animSelectedTime = 1f;
	[SerializeField] private float m_animSelectedItemDelay = 1f;
	[SerializeField] private RectTransform m_scrollArea;
	[SerializeField] private AudioClip m_itemSwitchClip;
	[SerializeField] private AudioClip m_animSelectedClip;
	[SerializeField] private RectTransform m_selectedItemViewPanel;
	[SerializeField] private float m_minSpeedRatio = 0.5f;
	[SerializeField] private float m_minSpeedDistancePart = 0.1f;
	[SerializeField] private float m_selectionHeightStopPart = 0.03f;

	private GiftRandomItemsList m_currentGift;
	/// <summary>
	/// Entries currently shown and moving, ordered top to bottom; entries that scroll out wait in
	/// m_waitingScrolling, which is first in, first out, until there is room below the last entry.
	/// </summary>
	private List<ScrollingItem> m_currentScrolling = new List<ScrollingItem>();
	private List<ScrollingItem> m_waitingScrolling = new List<ScrollingItem>();
	private List<ScrollingItem> m_scrollingItems;
	private VerticalLayoutGroup m_contentVerLayGr;

	private InventoryItemInfo m_selectedItemView;
	private bool m_isFreeOpen;
	private Coroutine m_scrollCoroutine;

	/// <summary>
	/// The reel starts only after the dialog's open and overlay time, so SelectGift must already
	/// have been called by then.
	/// </summary>
	public override void Open(System.Action onClose)
	{
		base.Open(onClose);
		LeanTween.delayedCall(OpenAndOverlayTime, () =>
		{
			m_scrollCoroutine = StartCoroutine(ScrollCoroutine());
		});
	}

	/// <summary>
	/// The layout group is enabled here so the new entries are stacked vertically; ScrollCoroutine
	/// turns it off again after one frame so that its manual positions are not overwritten.
	/// </summary>
	public void SelectGift(GiftRandomItemsList gift, bool isFreeOpen)
	{
		m_currentGift = gift;
		m_isFreeOpen = isFreeOpen;

		m_contentVerLayGr = m_content.GetComponent<VerticalLayoutGroup>();
		m_contentVerLayGr.enabled = true;
		m_priceText.text = m_currentGift.Price.ToString();
		m_buyPanel.gameObject.SetActive(false);
		UndoAnimationEffects();
		// Destroy takes effect at the end of the frame, so childCount stays fixed and the loop
		// reaches every old child.
		for (int i = 0; i < m_content.childCount; i++)
		{
			Destroy(m_content.GetChild(i).gameObject);
		}

		m_scrollingItems = new List<ScrollingItem>();
		foreach (var loot in gift.LootList.LootItems)
		{
			RectTransform rect;
			var giftItem = new GiftItem(loot.loot.m_item, Mathf.RoundToInt(loot.loot.GetCount()));
			// Ids strictly between 1000 and 2000 are shown with the weapon view, without stats;
			// all other ids use the item view.
			if ((int)loot.loot.m_item.Id>1000 && (int)loot.loot.m_item.Id<2000)
			{
				var info = Instantiate(m_gunInfoPrefab);
				info.ShowStats = false;
				info.SetWeapon(loot.loot.m_item.Id);
				rect = info.RectTransform;
			}
			else
			{
				var info = Instantiate(m_itemInfoPrefab);
				info.ShowItemDescription = false;

				info.SetItem(giftItem.m_loot, giftItem.m_count);
				rect = info.RectTransform;
			}
			
			// With the pivot on the bottom edge, an entry's anchoredPosition.y is its bottom, and
			// the reel logic relies on this.
			rect.pivot = new Vector2(.5f, 0);
			rect.SetParent(m_content, false);
			m_scrollingItems.Add(new ScrollingItem(giftItem, rect));
		}
	}

	/// <summary>
	/// This only checks the balance and spins the reel again; coins are taken when that spin
	/// finishes.
	/// </summary>
	public void BuyGift()
	{
		if (GamePlayer.Instance.Coins >= m_currentGift.Price)
		{
			m_buyPanel.gameObject.SetActive(false);
			SelectGift(m_currentGift, m_isFreeOpen);
			m_scrollCoroutine = StartCoroutine(ScrollCoroutine());
		}
		else
		{
			GameManager.Instance.HandleNotEnoughCoins(m_currentGift.Price);
		}
	}

	private IEnumerator ScrollCoroutine()
	{
		yield return new WaitForEndOfFrame();
		m_currentScrolling.Clear();
		m_waitingScrolling.Clear();

		m_contentVerLayGr.enabled = false;
		bool? selectedItemLowerFirstTime = null;
		float reverseDistance = 0f;

		// The reward is drawn before the reel moves, and the reel is steered toward the first
		// entry with the same item id.
		var selectedLootItem = m_currentGift.LootList.GenerateItem();
		var selectedItem = m_scrollingItems.Find(i => i.GiftItem.m_loot.Id == selectedLootItem.m_item.Id);

		var maxSpeed = m_scrollSpeed;
		var minSpeed = maxSpeed * m_minSpeedRatio;
		var speed = maxSpeed;

		// Final distance that has to be reached
		var itemsHeight = m_scrollingItems.Sum(i => i.RectTransform.rect.height); // Sum of items heights without margin
		var turn = Random.Range(m_turnsRange.Min, m_turnsRange.Max); // Full wheel scroll
		var minDistanceY = turn * itemsHeight; // Minimal distance needed to make a few full turns
		// preEndScrollY puts the bottom of the selected entry so that the entry is centred in the
		// scroll area; endScrollY sits a small fraction of its height above that. For example,
		// with an area 300 high and an entry 100 high, preEndScrollY is -200 and endScrollY is
		// -197.
		var preEndScrollY = -m_scrollArea.rect.height / 2 - selectedItem.RectTransform.rect.height / 2;
		var endScrollY = preEndScrollY + selectedItem.RectTransform.rect.height * m_selectionHeightStopPart;

		// Check visible items and add the rest to waiting scroll
		foreach (var item in m_scrollingItems)
		{
			var pos = item.RectTransform.anchoredPosition;
			// An entry is hidden when its top edge lies below the bottom of the scroll area.
			if (pos.y + item.RectTransform.rect.height < -m_scrollArea.rect.height) // Not visible
			{
				m_waitingScrolling.Add(item);
				item.RectTransform.gameObject.SetActive(false);
			}
			else // Visible
			{
				m_currentScrolling.Add(item);
			}
		}

		// This entry is the next one whose top will cross the stop line; each crossing plays the
		// click sound.
		var itemBelowEndScrollY = m_currentScrolling.Find(i => i.RectTransform.anchoredPosition.y +
			i.RectTransform.rect.height < preEndScrollY);

		// Calculate one wheel extra distance to track selection below selector
		var selectedItemEndPosY = -(itemsHeight - (minDistanceY - Mathf.Abs(selectedItem.RectTransform.anchoredPosition.y)) % itemsHeight);
		var addDistance = selectedItemEndPosY < endScrollY ? endScrollY - selectedItemEndPosY :
			Mathf.Abs(selectedItemEndPosY) + (endScrollY - m_scrollingItems[m_scrollingItems.Count - 1].RectTransform.anchoredPosition.y);
		var predictDistance = minDistanceY + addDistance;
		Debug.Log("predictDistance " + predictDistance);
		var realDistance = 0f; // How much distance is traveled

		// Full speed is kept until the last m_minSpeedDistancePart of the predicted distance. With
		// 1403 predicted and a part of 0.1, slowing starts at 1262.7.
		var distanceMinSpeed = predictDistance - predictDistance * m_minSpeedDistancePart; // When to start decelerating

		bool scrolling = true;
		while (scrolling)
		{
			float deltaY = speed * Time.deltaTime;
			realDistance += deltaY;
			minDistanceY -= deltaY;

			// Decelerate
			if (realDistance < distanceMinSpeed)
			{
				speed = maxSpeed;
			}
			else
			{
				// Speed drops by maxSpeed each second until it reaches the minSpeed floor, where
				// the reel crawls.
				speed -= maxSpeed * Time.deltaTime;
				if (speed < minSpeed) // Crawl
				{
					speed = minSpeed;
				}
			}

			// Scroll
			foreach (var item in m_currentScrolling)
			{
				item.RectTransform.anchoredPosition += new Vector2(0, deltaY);
			}

			// Wait to calculate layout
			yield return new WaitForEndOfFrame();

			// Move first item to last one
			var topItem = m_currentScrolling[0];
			// An entry whose bottom has passed above the content top is moved to the waiting
			// queue. The loop repeats in case several entries left in one frame.
			while (topItem.RectTransform.anchoredPosition.y > 0)
			{
				m_currentScrolling.Remove(topItem);
				m_waitingScrolling.Add(topItem);
				topItem.RectTransform.gameObject.SetActive(false);  // Wait for next turn
				topItem = m_currentScrolling[0];
			}

			var lastCurrent = m_currentScrolling[m_currentScrolling.Count - 1];
			// While the bottom of the last visible entry is still inside the area, the next
			// waiting entry, if any, is placed directly below it.
			while (m_waitingScrolling.Count > 0 && lastCurrent.RectTransform.anchoredPosition.y >= -m_scrollArea.rect.height) // New item needed
			{
				var newItem = m_waitingScrolling[0];
				m_currentScrolling.Add(newItem);
				m_waitingScrolling.Remove(newItem);
				newItem.RectTransform.anchoredPosition = new Vector2(newItem.RectTransform.anchoredPosition.x,
					lastCurrent.RectTransform.anchoredPosition.y - newItem.RectTransform.rect.height);
				newItem.RectTransform.gameObject.SetActive(true);   // From next turn

				lastCurrent = m_currentScrolling[m_currentScrolling.Count - 1];
			}

			// Stop looping when enough distance traveled and selected item not going upper the selection less than 1 time
			if (minDistanceY <= 0)
			{
				var pos = selectedItem.RectTransform.anchoredPosition;
				var selectedItemLowerNow = pos.y < endScrollY;
				if (!selectedItemLowerFirstTime.HasValue && selectedItemLowerNow)
				{
					selectedItemLowerFirstTime = true;
				}

				scrolling = !selectedItemLowerFirstTime.HasValue || (selectedItemLowerFirstTime.HasValue &&
					selectedItemLowerFirstTime.Value && selectedItemLowerNow);
			}


			if (itemBelowEndScrollY != null && itemBelowEndScrollY.RectTransform.anchoredPosition.y + itemBelowEndScrollY.RectTransform.rect.height >= preEndScrollY)
			{
				AudioManager.PlaySfx(m_itemSwitchClip);
				itemBelowEndScrollY = m_currentScrolling.Find(i => i.RectTransform.anchoredPosition.y +
					i.RectTransform.rect.height < preEndScrollY);
			}
		}

		Debug.Log("realDistance " + realDistance);
		// This is how far the selected entry overshot the centred position. Every visible entry
		// ping-pongs by that amount three times, 0.1 seconds each way.
		reverseDistance = selectedItem.RectTransform.anchoredPosition.y - preEndScrollY;

		// Animate to smooth finish
		foreach (var cur in m_currentScrolling)
		{
			LeanTween.moveLocalY(cur.RectTransform.gameObject, cur.RectTransform.anchoredPosition.y - reverseDistance, .1f)
				.setLoopPingPong()
				.setLoopCount(3);
		}

		yield return new WaitForSeconds(m_animSelectedItemDelay);

		m_selectedItemView = Instantiate(m_inventoryItemInfoPrefab);
		m_selectedItemView.SetItem(selectedItem.GiftItem.m_loot, selectedItem.GiftItem.m_count);
		m_selectedItemView.ShowItemName = true;
		m_selectedItemView.RectTransform.SetParent(m_selectedItemViewPanel, false);

		AudioManager.PlaySfx(m_animSelectedClip);
		LeanTween.scale(m_selectedItemView.RectTransform.gameObject, m_selectedItemView.RectTransform.localScale * m_animSelectedScale, m_animSelectedTime)
			.setEase(LeanTweenType.easeInOutBack);
		LeanTween.value(m_scrollOverlay.gameObject, (t) =>
		{
			m_scrollOverlay.color = new Color(m_scrollOverlay.color.r, m_scrollOverlay.color.g, m_scrollOverlay.color.b, t);
		}, 0f, 1f, m_animSelectedTime);
		LeanTween.delayedCall(m_animSelectedTime, () =>
		{
			m_buyPanel.gameObject.SetActive(true);
		});

		// The reward is granted and GiftBought is sent before payment, whether or not the opening
		// is free.
		GameProgress.Instance.AddGifts(m_currentGift.ProductId, new GiftItem[] { selectedItem.GiftItem });
		EventManager.SendSimpleEvent(SimpleEvents.GiftBought);

		var price = m_currentGift.Price;
		var productId = m_currentGift.ProductId;
		// A free opening charges nothing, reports the product id with a "_free" suffix and stores
		// the current unbiased time as the last free opening on DialogBuyGift. The flag is
		// cleared, so a later BuyGift pays full price.
		if (m_isFreeOpen)
		{
			m_isFreeOpen = false;
			price = 0;
			productId = m_currentGift.ProductId + "_free";
			var dialogBuyGift = DialogManager.Instance.GetDialog<DialogBuyGift>();
			dialogBuyGift.FreeGiftLastOpen = UnbiasedTimeProvider.Now;
		}
		GamePlayer.Instance.Coins -= price;
		
		// Both analytics providers receive the same spend as a coin sink, with zero for free
		// openings.
		AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, GameData.ResourceCurrencies.Coins, price, GameData.ResourceItemTypes.All, productId);
		AnalyticsManager.Instance.Herocraft.ResourceEvent(Assets.Scripts.Analytics.HerocraftProvider.ResourceFlowTypes.Sink, productId, GameData.ResourceCurrencies.Coins, price);
	}

	protected override void OnClose()
	{
		base.OnClose();

		if (m_scrollCoroutine != null)
		{
			StopCoroutine(m_scrollCoroutine);
		}
		m_currentGift = null;
		EventManager.SendSimpleEvent(SimpleEvents.AdditionalDialogBuyGiftClosed);
	}

	/// <summary>
	/// This removes the enlarged reward view from the last spin and makes the overlay fully
	/// transparent again, ready for a new reel.
	/// </summary>
	private void UndoAnimationEffects()
	{
		if (m_selectedItemView != null)
		{
			Destroy(m_selectedItemView.RectTransform.gameObject);
		}
		m_scrollOverlay.color = new Color(m_scrollOverlay.color.r, m_scrollOverlay.color.g, m_scrollOverlay.color.b, 0);
	}

	private class ScrollingItem
	{
		public GiftItem GiftItem { get; private set; }
		public RectTransform RectTransform { get; private set; }

		public ScrollingItem(GiftItem giftItem, RectTransform rectTransform)
		{
			GiftItem = giftItem;
			RectTransform = rectTransform;
		}
	}
}

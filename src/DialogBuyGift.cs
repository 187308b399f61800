/*
 * Shop dialog that offers static gift packs, random gift packs and a free gift on a timer. Open
 * subscribes to the gift-bought and starter-pack-closed events. It also requests store product
 * info, may open the starter pack offer on top, and starts a loop that refreshes the free-gift
 * slot every second. OnClose removes the subscriptions and stops that loop. Regular players see
 * static gift prices from store product info, while premium players see a base price scaled by a
 * coefficient.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class DialogBuyGift : DialogIapAutoOffer
{
	/// <summary>
	/// Inspector group for one gift slot's title, price label and price icon. The arrays of these
	/// are indexed by the same gift number passed to GameData.
	/// </summary>
	[Serializable]
	private class GiftControls
	{
		[SerializeField]
		private TextUtils.TextLocalization m_titleTextLoc;
		[SerializeField]
		private Text m_priceText;
		[SerializeField]
		private Image m_priceIcon;

		public TextUtils.TextLocalization TitleTextLoc { get { return m_titleTextLoc; } }
		public Text PriceText { get { return m_priceText; } }
		public Image PriceIcon { get { return m_priceIcon; } }
	}

	/// <summary>
	/// Multiplier that GetPricePremium applies to a static gift's premium base price.
	/// </summary>
	[Space(20)]
	[SerializeField]
	private float m_staticGiftPriceCoef = 1;

	[SerializeField]
	private GiftInfoDialog m_staticGiftInfoDialog;

	[SerializeField]
	private GiftControls[] m_staticGiftsControls;

	[SerializeField]
	private GiftRandomInfoDialog m_randomGiftInfoDialog;

	[SerializeField]
	private GiftControls[] m_randomGiftsControls;

	[SerializeField]
	private TextUtils.TextLocalization m_freeGiftTitleTextLoc;

	[SerializeField]
	private Text m_freeGiftTimer;

	/// <summary>
	/// Hours that must pass after FreeGiftLastOpen before the free gift becomes available again.
	/// </summary>
	[Header("Free gift settings")]
	[SerializeField]
	private float m_freeGiftOpenHoursInterval = 4;

	/// <summary>
	/// Reset on each Open and set by the GiftBought event. OnClose and
	/// OnAdditionalDialogBuyGiftClosed check it.
	/// </summary>
	private bool m_giftBought = false;
	public bool WasGiftBought { get { return m_giftBought; } }
	
	public static string ShopId { get { return "Gift"; } }

	private const string c_FreeGiftLastOpenKey = "FreeGiftLastOpen";
	/// <summary>
	/// Random gift index that also serves as the free gift slot.
	/// </summary>
	private const int c_freeGiftNum = 0;
	private GiftRandomItemsList m_freeGift;

	/// <summary>
	/// Kept so that Open and OnClose can stop the refresh loop, which keeps two loops from running
	/// at once.
	/// </summary>
	private Coroutine m_freeGiftCoroutine;

	public DateTime FreeGiftLastOpen
	{
		get { return ZPlayerPrefs.GetDateTime(c_FreeGiftLastOpenKey, true);}
		set { ZPlayerPrefs.SetDateTime(c_FreeGiftLastOpenKey, value, true); }
	}

	public bool FreeGiftAvailable { get { return FreeGiftTimeLeft == TimeSpan.Zero; } }

	public TimeSpan FreeGiftTimeLeft
	{
		get
		{
			// Remaining time is the interval minus the time elapsed since the last open, clamped
			// at zero. With a 4 h interval and a last open 1.5 h ago, 2.5 h remain. With a last
			// open 5 h ago the result is -1 h, which is clamped to zero, so FreeGiftAvailable
			// becomes true.
			TimeSpan time = TimeSpan.FromHours(m_freeGiftOpenHoursInterval) - (UnbiasedTimeProvider.Now - FreeGiftLastOpen);
			if(time < TimeSpan.Zero) time = TimeSpan.Zero;
			return time;
		}
	}

	protected override string OfferTriggerLocPlayedKey { get { return "DialogBuyGift.OfferTriggerLocationPlayed"; } }

	protected override string OpeningOfferCountKey { get { return "DialogBuyGift.OpeningOfferCount"; } }

	protected override string IsOfferBoughtKey { get { return "DialogBuyGift.IsOfferBought"; } }

	protected override void Awake()
	{
		base.Awake();
		// Cached so the refresh loop can show this gift's price in the free slot while the timer
		// runs.
		m_freeGift = GameData.Instance.GetRandomGift(c_freeGiftNum);
	}

	protected override void Start()
	{
		base.Start();
		// Subscribed once for the component's lifetime and removed in OnDestroy.
		PaymentManager.Instance.ProductsInfoReceived += OnProductsInfoReceived;
		InitPrices();
	}

	public override void Open(System.Action onClose)
	{
		Debug.Log("DialogBuyGift Open");
		// Paired with the Disconnect calls in OnClose, so handlers are live only while the dialog
		// is open.
		EventManager.Connect(SimpleEvents.GiftBought, OnGiftBought);
		EventManager.Connect(SimpleEvents.AdditionalDialogBuyGiftClosed, OnAdditionalDialogBuyGiftClosed);

		RequestProductsInfo();
		// Cleared so that a purchase from an earlier opening neither closes this one nor sends
		// MapGiftBought.
		m_giftBought = false;

		base.Open(onClose);

		SendAnalyticsShopOpen();

		DialogBuyStarterPack dialogStartPack = DialogManager.Instance.GetDialog<DialogBuyStarterPack>();

		// The starter pack sends AdditionalDialogBuyGiftClosed when it closes, and this dialog
		// handles that event.
		if(dialogStartPack.CanOpen)
			dialogStartPack.OpenAsOffer(null);
		
		// Stop any loop left over from an earlier opening before starting a new one.
		if(m_freeGiftCoroutine != null)
			StopCoroutine(m_freeGiftCoroutine);
		m_freeGiftCoroutine = StartCoroutine(FreeGiftCoroutine());
	}

	public void BuyStaticGift(int giftNum)
	{
		m_staticGiftInfoDialog.Open();
		GiftItemsList giftItemsList = GameData.Instance.GetStaticGift(giftNum);
		// Premium players get the scaled base price. Other players get whatever the price label
		// holds, which is the store price once product info has arrived.
		if(GameManager.IsPremium)
			m_staticGiftInfoDialog.SelectGiftPremium(giftItemsList, m_staticGiftsControls[giftNum].TitleTextLoc.TextID, GetPricePremium(giftItemsList.BasePricePremium));
		else
			m_staticGiftInfoDialog.SelectGift(giftItemsList, m_staticGiftsControls[giftNum].TitleTextLoc.TextID, m_staticGiftsControls[giftNum].PriceText.text);
	}

	public void BuyRandomGift(int giftNum)
	{
		m_randomGiftInfoDialog.Open();
		// The free option is offered only for the free slot, and only after its timer has run out.
		bool showFreeGift = (giftNum == c_freeGiftNum) && FreeGiftAvailable;
		m_randomGiftInfoDialog.SelectGift(GameData.Instance.GetRandomGift(giftNum), m_randomGiftsControls[giftNum].TitleTextLoc.TextID, m_randomGiftsControls[giftNum].PriceText.text, showFreeGift);
	}

	protected override void OnClose()
	{
		EventManager.Disconnect(SimpleEvents.GiftBought, OnGiftBought);
		EventManager.Disconnect(SimpleEvents.AdditionalDialogBuyGiftClosed, OnAdditionalDialogBuyGiftClosed);
		// The map is notified only when a gift was bought during this opening.
		if(m_giftBought)
		{
			EventManager.SendSimpleEvent(SimpleEvents.MapGiftBought);
		}
		if(m_freeGiftCoroutine != null)
		{
			StopCoroutine(m_freeGiftCoroutine);
			m_freeGiftCoroutine = null;
		}
	}

	void InitPrices()
	{
		// The control arrays must be at least as long as GameData's gift counts, or the indexing
		// fails.
		for(int i = 0; i < GameData.Instance.RandomGiftsCount; i++)
		{
			GiftRandomItemsList giftItemsList = GameData.Instance.GetRandomGift(i);
			m_randomGiftsControls[i].PriceText.text = giftItemsList.Price.ToString();
		}

		for(int i = 0; i < GameData.Instance.StaticGiftsCount; i++)
		{
			GiftItemsList giftItemsList = GameData.Instance.GetStaticGift(i);
			// Other players see "-" and no icon until OnProductsInfoReceived writes the store
			// price.
			if(GameManager.IsPremium)
			{
				m_staticGiftsControls[i].PriceText.text = GetPricePremium(giftItemsList.BasePricePremium).ToString();
				m_staticGiftsControls[i].PriceIcon.gameObject.SetActive(true);
			}
			else
			{
				m_staticGiftsControls[i].PriceText.text = "-";
				m_staticGiftsControls[i].PriceIcon.gameObject.SetActive(false);
			}
		}
		RequestProductsInfo();
	}

	void RequestProductsInfo()
	{
		// Premium players never use store prices, so no request is made for them.
		if(GameManager.IsPremium)
			return;
		Debug.Log("DialogBuyGift RequestProductsInfo");
		PaymentManager.Instance.RequestProductsInfo();
	}

	void OnProductsInfoReceived(List<PaymentManager.ProductInfo> productsInfo)
	{
		if(GameManager.IsPremium)
			return;
		Debug.Log("DialogBuyGift OnProductsInfoReceived");
		for(int i = 0; i < GameData.Instance.StaticGiftsCount; i++)
		{
			GiftItemsList giftPack = GameData.Instance.GetStaticGift(i);
			PaymentManager.ProductInfo info = productsInfo.Find(p => p.ProductName == giftPack.ProductId);
			// The label gets two lines, the price text and then the currency code. It is left
			// empty when the store reported no product with the pack's id.
			m_staticGiftsControls[i].PriceText.text = info == null ? string.Empty : info.PriceText + Environment.NewLine + info.CurrencyCode;
		}
	}

	void OnAdditionalDialogBuyGiftClosed()
	{
		// Closes the shop only if a gift was bought in this opening, so dismissing the starter
		// pack without buying leaves the shop open.
		if(m_giftBought == true)
			Close();
	}

	void SendAnalyticsShopOpen()
	{
		AnalyticsManager.Instance.Herocraft.ShopOpenEvent(ShopId);
		AnalyticsManager.Instance.GameAnalytics.ShopOpenDesignEvent(ShopId);
	}

	void OnGiftBought()
	{
		m_giftBought = true;
		IsOfferBought = true;
	}

	void OnDestroy()
	{
		PaymentManager.Instance.ProductsInfoReceived -= OnProductsInfoReceived;
	}

	/// <summary>
	/// Runs until stopped, updating the free-gift title, timer and slot price once per second.
	/// </summary>
	IEnumerator FreeGiftCoroutine()
	{
		WaitForSeconds wait = new WaitForSeconds(1);
		while(true)
		{
			if(FreeGiftAvailable)
			{
				m_freeGiftTitleTextLoc.TextID = "ID_FREE_GIFT_AVAILABLE";
				m_freeGiftTimer.text = string.Empty;
				m_randomGiftsControls[c_freeGiftNum].PriceText.text = TextUtils.LocalizationManager.Instance.GetString("ID_FREE_GIFT_GET").stringValue;
				m_randomGiftsControls[c_freeGiftNum].PriceIcon.gameObject.SetActive(false);
			}
			else
			{
				m_freeGiftTitleTextLoc.TextID = "ID_FREE_GIFT_TIME_LEFT";
				TimeSpan time = FreeGiftTimeLeft;
				// Shows the hours part unpadded with minutes and seconds padded, so 2 h 5 min 9 s
				// reads 2:05:09.
				m_freeGiftTimer.text = string.Format("{0}:{1}:{2}", time.Hours, time.Minutes.ToString("00"), time.Seconds.ToString("00"));
				m_randomGiftsControls[c_freeGiftNum].PriceText.text = m_freeGift.Price.ToString();
				m_randomGiftsControls[c_freeGiftNum].PriceIcon.gameObject.SetActive(true);
			}
			yield return wait;
		}
	}

	int GetPricePremium(int basePrice)
	{
		// Base 150 with coefficient 0.8 gives 120.
		return Mathf.RoundToInt(basePrice * m_staticGiftPriceCoef);
	}
}

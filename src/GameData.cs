/*
 * Scene-persistent singleton holding inspector-tuned game settings: gift and coin packs, prices
 * for lives, energy and cheats, combat move costs, match-three conversion coefficients, enemy
 * prefabs and the ordered episode list. Nothing in this class changes these values at runtime.
 * Other code reads them through Instance, which is null until this object's Awake has run, and
 * IsInstantiated lets callers check that first.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameData : MonoBehaviour
{
    public enum ResourceCurrencies
    {
        Coins,
        Ammo,
    }

    public enum ResourceItemTypes
    {
        All,
        RewardedVideoCombat,
    }

    public GameObject[] m_enemyPrefabs;

    [Tooltip("Array of gift packs")]
    [SerializeField] private GiftItemsList[] m_staticGifts;
    [SerializeField] private GiftRandomItemsList[] m_randomGifts;
    [Header("IAP")]
    [Tooltip("Settings for packs of coins")]
    [SerializeField] private CoinsPack[] m_coinsPackSettings;

    [SerializeField]
    private int m_minutesToRewind = 60;

    [Tooltip("Price in coins of Defeat cheat")]
    [SerializeField]
    private int m_defeatCheatPrice = 10;

    [Tooltip("Use cheat dialog timer in seconds")]
    [SerializeField]
    private int m_defeatCheatTimer = 10;

    [SerializeField]
    private int m_refillLivesPrice = 50;

    [SerializeField]
    private int m_increaseMaxLivesPrice = 70;

	/// <summary>
	/// Public fields rather than properties: other code can read and also overwrite these
	/// coefficients.
	/// </summary>
	[Header("M3")]
	[Tooltip("Coefficient to convert collected in M3 ammo to players ammo")]
	public float m_m3AmmoCoeff = 1.0f;

	[Tooltip("Coefficient to convert collected in M3 food to players food")]
	public float m_m3FoodCoeff = 1.0f;

	[Tooltip("Coefficient to convert collected in M3 coins to players coins")]
	public float m_m3CoinsCoeff = 1.0f;

	[Tooltip("Amount of energy added if you buy it in M3")]
	[SerializeField]
	private int m_m3BonusEnergyBuyAmout = 1000;

	[Tooltip("Cost of energy in M3")]
	[SerializeField]
	private int m_m3BonusEnergyCost = 10;

	[Header("Combat")]
	[Tooltip("Price of left move in Combat (Action Points)")]
	[SerializeField]
	private int m_combatMoveLeftPrice = 5;

	[Tooltip("Price of right move in Combat (Action Points)")]
	[SerializeField]
	private int m_combatMoveRightPrice = 3;

    /// <summary>
    /// Order matters: DebugPanel treats the last element's index as the last episode.
    /// </summary>
    [SerializeField] private EpisodeParams[] m_episodes = null;

    public static GameData Instance
    {
        get
        {
            return m_instance;
        }
    }

    public static bool IsInstantiated
    {
        get
        {
            return m_instance != null;
        }
    }

    public int M3BonusEnergyCost
    {
        get
        {
            return m_m3BonusEnergyCost;
        }
    }

    public int M3BonusEnergyBuyAmout
    {
        get
        {
            return m_m3BonusEnergyBuyAmout;
        }
    }

    public int RefillLivesPrice
    {
        get
        {
            return m_refillLivesPrice;
        }
    }

    public int IncreaseMaxLivesPrice
    {
        get
        {
            return m_increaseMaxLivesPrice;
        }
    }

    public int CombatMoveLeftPrice
    {
        get
        {
            return m_combatMoveLeftPrice;
        }
    }

    public int CombatMoveRightPrice
    {
        get
        {
            return m_combatMoveRightPrice;
        }
    }

    public int DefeatCheatTimer
    {
        get
        {
            return m_defeatCheatTimer;
        }
    }

    public int DefeatCheatPrice
    {
        get
        {
            return m_defeatCheatPrice;
        }
    }
    
    public int MinutesToRewind
    {
        get
        {
            return m_minutesToRewind;
        }
    }

    public EpisodeParams[] Episodes
    {
        get { return m_episodes; }
    }

    public int StaticGiftsCount
    {
        get
        {
            return m_staticGifts.Length;
        }
    }

    /// <summary>
    /// Index lookups do no range check: an index outside 0 to StaticGiftsCount minus one throws.
    /// </summary>
    public GiftItemsList GetStaticGift(int giftPackNum)
    {
        return m_staticGifts[giftPackNum];
    }

    public GiftItemsList GetStaticGift(string productId)
    {
        // Returns the first pack whose ProductId matches, or the element type's default when none
        // does.
        return Array.Find(m_staticGifts, gift => gift.ProductId == productId);
    }

    public int RandomGiftsCount
    {
        get
        {
            return m_randomGifts.Length;
        }
    }

    public GiftRandomItemsList GetRandomGift(int giftPackNum)
    {
        return m_randomGifts[giftPackNum];
    }

    public int CoinsPackCount
    {
        get
        {
            return m_coinsPackSettings.Length;
        }
    }

    /// <summary>
    /// Same indexing rule as the gift lookups, bounded by CoinsPackCount.
    /// </summary>
    public CoinsPack GetCoinPack(int packNum)
    {
        return m_coinsPackSettings[packNum];
    }

    public CoinsPack GetCoinPack(string packId)
    {
        // If ids repeat, the first pack with a matching PackId wins; no match gives the default
        // value.
        return m_coinsPackSettings.FirstOrDefault(x => x.PackId == packId);
    }

    void Awake()
    {
        // A second instance logs an error and leaves the existing Instance in place.
        if (m_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            m_instance = this;
            // Kept across scene loads so Instance stays valid after the first scene.
            DontDestroyOnLoad(gameObject);
        }
    }

    private static GameData m_instance;
}

/*
 * Persistent singleton that holds the player's survival stats, coins, ammo and lives. Each value
 * is saved to ZPlayerPrefs when it changes and loaded back in Awake. Fullness, energy and health
 * are capped by the current CharacterParams, taken from the first entry of m_characterParams, and
 * every setter raises negative values to zero. Lives refill over time from UnbiasedTimeProvider,
 * measured from m_lastLifeRefillTime, and are recomputed whenever they are read. Item uses and
 * enemy kills are counted per episode in PlayerPrefs to drive achievements, and pausing or
 * quitting schedules a lives-full notification.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using TextUtils;
using ZExtra;
using ZExtra.SVars;
using Assets.Scripts.Achievements;

public class GamePlayer : MonoBehaviour
{
    /// <summary>
    /// Only the first entry is used, and it becomes the current character in Awake.
    /// </summary>
    public CharacterParams[] m_characterParams;
    /// <summary>
    /// Seconds per refilled life; every lives timing calculation divides or multiplies by it.
    /// </summary>
    public float m_lifeRefillTime = 3600; // In seconds, by default - 1 hour
    public int m_maxLivesCount = 3;
    /// <summary>
    /// The value m_maxLivesCount switches to in SetIncreasedMaxLives.
    /// </summary>
    public int m_increasedMaxLivesCount = 5;

    private CharacterParams m_currentCharacterParams = null;
    /// <summary>
    /// Start of the refill interval in progress; it moves forward by whole intervals as lives are
    /// granted and resets to now when lives reach the maximum.
    /// </summary>
    private DateTime m_lastLifeRefillTime;
    private SInt m_fullness = 100;
    private SInt m_energy = 100;
    private SInt m_health = 100;
    private SInt m_ammo = 10;
    private SInt m_coins = 20;
    private SInt m_livesCount;
    /// <summary>
    /// Per-item use counts since the player last moved or a map location started loading; both
    /// events clear it.
    /// </summary>
    private Dictionary<InventoryItemId, int> m_nonMapMovingItemsUsed = new Dictionary<InventoryItemId, int>();

    private static GamePlayer m_instance;
    public static GamePlayer Instance
    {
        get { return m_instance; }
    }

    public static bool IsInstantiated
    {
        get { return m_instance != null; }
    }

    public int MaxLivesCount
    {
        get  { return m_maxLivesCount;  }
    }

    public int IncreasedMaxLivesCount
    {
        get  { return m_increasedMaxLivesCount;  }
    }

    public SInt Fullness
    {
        get { return m_fullness; }
        set
        {
            // The cap comes from CharacterParams, so Awake must have set m_currentCharacterParams
            // first; negative values become 0 with a warning before the value is saved.
            m_fullness = Mathf.Min(m_currentCharacterParams.MaxFullness, value);
            if (m_fullness < 0)
            {
                m_fullness = 0;
                Debug.LogWarning("Can't set player Fullness < 0");
            }
            ZPlayerPrefs.SetInt("PlayerFullness", m_fullness, true);
        }
    }

    public SInt Energy
    {
        get { return m_energy; }
        set
        {
            // Same cap and floor as Fullness, saved under its own key.
            m_energy = Mathf.Min(m_currentCharacterParams.MaxEnergy, value);
            if (m_energy < 0)
            {
                m_energy = 0;
                Debug.LogWarning("Can't set player Energy < 0");
            }
            ZPlayerPrefs.SetInt("PlayerEnergy", m_energy, true);
        }
    }

    public SInt Health
    {
        get { return m_health; }
        set
        {
            m_health = Mathf.Min(m_currentCharacterParams.MaxHealth, value);
            if (m_health < 0)
            {
                m_health = 0;
                Debug.LogWarning("Can't set player Health < 0");
            }
            ZPlayerPrefs.SetInt("PlayerHealth", m_health, true);
        }
    }

    public SInt Ammo
    {
        get { return m_ammo; }
        set
        {
            // Ammo and Coins have no upper cap, only the floor at zero.
            m_ammo = value;
            if (m_ammo < 0)
            {
                m_ammo = 0;
                Debug.LogWarning("Can't set player Ammo < 0");
            }
            ZPlayerPrefs.SetInt("PlayerAmmo", m_ammo, true);
        }
    }

    public SInt Coins
    {
        get { return m_coins; }
        set
        {
            m_coins = value;
            if (m_coins < 0)
            {
                m_coins = 0;
                Debug.LogWarning("Can't set player Coins < 0");
            }
            ZPlayerPrefs.SetInt("PlayerCoins", m_coins, true);
        }
    }

    private void UpdateLivesCount()
    {
        // At or above the maximum nothing refills and the timestamp is left as it is.
        if (m_livesCount < m_maxLivesCount)
        {
            DateTime now = UnbiasedTimeProvider.Now;
            TimeSpan timeSinceRefillStart = now - m_lastLifeRefillTime;
            if (timeSinceRefillStart.TotalSeconds >= m_lifeRefillTime)
            {
                // Example with 3600 s and a maximum of 3: 1 life and 2.5 h elapsed adds 2,
                // reaching the maximum and resetting the timer to now; 0 lives and 1.5 h adds 1
                // and moves the start forward 1 h, keeping the spare 0.5 h toward the next life.
                int livesToRefill = (int)(timeSinceRefillStart.TotalSeconds / m_lifeRefillTime);
                m_lastLifeRefillTime += TimeSpan.FromSeconds(livesToRefill * m_lifeRefillTime);
                if (m_livesCount + livesToRefill >= m_maxLivesCount)
                {
                    m_lastLifeRefillTime = now;
                }

                m_livesCount = Mathf.Clamp(m_livesCount + livesToRefill, 0, m_maxLivesCount);

                // Invariant culture keeps the saved timestamp readable by Convert.ToDateTime in
                // Awake whatever the device locale.
                ZPlayerPrefs.SetString("LastLifeRefillTime", Convert.ToString(m_lastLifeRefillTime, CultureInfo.InvariantCulture), true);
                ZPlayerPrefs.SetInt("LivesCount", m_livesCount, true);
            }
        }
    }

    public int GetLivesCount()
    {
        UpdateLivesCount();

        return m_livesCount;
    }

    public int SecondsToNextLife()
    {
        UpdateLivesCount();
        // Below the maximum, the catch-up leaves less than one interval elapsed, so the result
        // lies between 0 and m_lifeRefillTime.
        TimeSpan span = UnbiasedTimeProvider.Now - m_lastLifeRefillTime;

        return Mathf.RoundToInt(m_lifeRefillTime - (float)span.TotalSeconds);
    }

    public int SecondsToMaxLives()
    {
        // Example: 1 of 3 lives with 1200 s to the next gives 1200 + (3 - 1 - 1) * 3600 = 4800 s.
        return Mathf.RoundToInt(SecondsToNextLife() + (MaxLivesCount - GetLivesCount() - 1) * m_lifeRefillTime);
    }

    public void AddLives(int amount)
    {
        // Leaves the refill timer alone and clamps the sum to 0..maximum.
        m_livesCount = Mathf.Clamp(m_livesCount + amount, 0, m_maxLivesCount);

        ZPlayerPrefs.SetInt("LivesCount", m_livesCount, true);
    }

    public void RefillLivesToMax()
    {
        m_livesCount = m_maxLivesCount;

        ZPlayerPrefs.SetInt("LivesCount", m_livesCount, true);
    }

    public void SpendLife(bool restoreParams = true)
    {
        if (m_livesCount > 0)
        {
            // GameManager.IsPremium returns true, so this branch is skipped and the count is not
            // lowered; parameters are still restored and the count saved.
            if (!GameManager.IsPremium)
            {
                // Leaving a full count starts the refill timer now, since UpdateLivesCount does
                // not advance it while lives are full.
                if (m_livesCount == m_maxLivesCount)
                {
                    m_lastLifeRefillTime = UnbiasedTimeProvider.Now;
                    ZPlayerPrefs.SetString("LastLifeRefillTime", Convert.ToString(m_lastLifeRefillTime, CultureInfo.InvariantCulture), true);
                }
                --m_livesCount;
            }
            
            if (restoreParams)
            {
                RestoreParametersToMax();
            }
            
            ZPlayerPrefs.SetInt("LivesCount", m_livesCount, true);
        }
    }

    /// <summary>
    /// Goes through the property setters so each value is capped and saved.
    /// </summary>
    public void RestoreParametersToMax()
    {
        Fullness = CharacterParams.MaxFullness;
        Energy = CharacterParams.MaxEnergy;
        Health = CharacterParams.MaxHealth;
    }

    public void SetIncreasedMaxLives()
    {
        // Saved and flushed at once so the larger cap survives a restart; Awake reads it back.
        m_maxLivesCount = m_increasedMaxLivesCount;
        ZPlayerPrefs.SetInt("MaxLivesCount", m_maxLivesCount, true);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Missing keys default to 1, so sound and effects start on.
    /// </summary>
    public bool GetSoundSetting() { return PlayerPrefs.GetInt("SettingSound", 1) == 0 ? false : true; }
    public void SetSoundSetting(bool isOn){ PlayerPrefs.SetInt("SettingSound", isOn ? 1 : 0); }

    public bool GetSfxSetting() { return PlayerPrefs.GetInt("SettingSfx", 1) == 0 ? false : true; }
    public void SetSfxSetting(bool isOn){ PlayerPrefs.SetInt("SettingSfx", isOn ? 1 : 0); }

    public int GetInventoryItemUsed(int episodeIndex, InventoryItemId itemId)
    {
        // The key joins the episode and the item's enum name, e.g. "InventoryItemUsed:2:Spam".
        return PlayerPrefs.GetInt("InventoryItemUsed:" + episodeIndex + ":" + itemId, 0);
    }

    public void AddInventoryItemUsed(InventoryItemId itemId)
    {
        int epIndex = GameProgress.Instance.EpisodeIndex;
        // A persistent per-episode total, separate from the in-memory count below.
        PlayerPrefs.SetInt("InventoryItemUsed:" + epIndex + ":" + itemId, GetInventoryItemUsed(epIndex, itemId) + 1);

        if (m_nonMapMovingItemsUsed.ContainsKey(itemId))
        {
            m_nonMapMovingItemsUsed[itemId]++;
        }
        else
        {
            m_nonMapMovingItemsUsed.Add(itemId, 1);
        }
        // Achievement 05 syncs once Spam uses since the last move reach the configured threshold.
        if (m_nonMapMovingItemsUsed.ContainsKey(InventoryItemId.Spam) && 
            m_nonMapMovingItemsUsed[InventoryItemId.Spam] >= AchievementsManager.Instance.AchievementsValues.Ach05SpamUsed)
        {
            AchievementsManager.Instance.SyncAchievement(Achievements.Achievement05GoodDinner);
        }

        // Every Spam use also adds 1 to the progress of achievement 10.
        if (itemId == InventoryItemId.Spam)
        {
            AchievementsManager.Instance.SyncAchievement(
                Achievements.Achievement10FoodStocks, 1, 
                AchievementsManager.Instance.AchievementsValues.Ach10SpamUsed,
                "Achievement10SpamUsed");
        }
    }

    public int GetEnemyKilled(int episodeIndex, CombatManager.EnemyId enemyId)
    {
        return PlayerPrefs.GetInt("EnemyKilled:" + episodeIndex + ":" + enemyId, 0);
    }

    public void AddEnemyKilled(CombatManager.EnemyId enemyId, InventoryItemId weaponId)
    {
        int epIndex = GameProgress.Instance.EpisodeIndex;
        // Uses the same per-episode key scheme as item uses.
        PlayerPrefs.SetInt("EnemyKilled:" + epIndex + ":" + enemyId, GetEnemyKilled(epIndex, enemyId) + 1);

        if (enemyId == CombatManager.EnemyId.Zombie)
        {
            // Zombie kills add progress to achievement 02, and zombie kills with the knife also to
            // achievement 11.
            AchievementsManager.Instance.SyncAchievement(Achievements.Achievement02PathClear, 1, 
                AchievementsManager.Instance.AchievementsValues.Ach02ZombieKilled,
                "Achievement02ZombieKilled");
            if (weaponId == InventoryItemId.Knife)
            {
                AchievementsManager.Instance.SyncAchievement(Achievements.Achievement11KnifeFight, 1, 
                    AchievementsManager.Instance.AchievementsValues.Ach11ZombieKilled,
                    "Achievement11ZombieKilled");
            }
        }
    }

    public CharacterParams CharacterParams
    {
        get
        {
            return m_currentCharacterParams;
        }
    }

	// Use this for initialization
	void Awake () 
    {
        if (m_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }

	    // Runs for every instance, even an unregistered duplicate. Saved stats are capped to the
	    // character's maximums, and ammo and coins fall back to the character's initial values.
	    m_currentCharacterParams = m_characterParams[0];
        m_fullness = Mathf.Min(CharacterParams.MaxFullness, ZPlayerPrefs.GetInt("PlayerFullness", CharacterParams.MaxFullness, true));
        m_energy = Mathf.Min(CharacterParams.MaxEnergy, ZPlayerPrefs.GetInt("PlayerEnergy", CharacterParams.MaxEnergy, true));
        m_health = Mathf.Min(CharacterParams.MaxHealth, ZPlayerPrefs.GetInt("PlayerHealth", CharacterParams.MaxHealth, true));
        m_ammo = ZPlayerPrefs.GetInt("PlayerAmmo", CharacterParams.InitialAmmo, true);
        m_coins = ZPlayerPrefs.GetInt("PlayerCoins", CharacterParams.InitialCoins, true);

	    // With no saved time, the refill start defaults to now.
	    m_lastLifeRefillTime = Convert.ToDateTime(ZPlayerPrefs.GetString("LastLifeRefillTime", Convert.ToString(UnbiasedTimeProvider.Now, CultureInfo.InvariantCulture), true), CultureInfo.InvariantCulture);
        // The saved value, or 3, replaces the serialized m_maxLivesCount, and a fresh save starts
        // with full lives.
        m_maxLivesCount = ZPlayerPrefs.GetInt("MaxLivesCount", 3, true);
        m_livesCount = ZPlayerPrefs.GetInt("LivesCount", m_maxLivesCount, true);
	    // Grants the lives earned while the app was closed.
	    UpdateLivesCount();
	}

    public void OnApplicationQuit()
    {
        // Flushes prefs before the app exits, then schedules the lives-full reminder.
        PlayerPrefs.Save();
        SendNotificationMaxLivesRefill();
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            PlayerPrefs.Save();
            SendNotificationMaxLivesRefill();
        }
    }

    void SendNotificationMaxLivesRefill()
    {
        // Scheduled only while lives are missing; GetLivesCount catches up the refill first.
        if (GetLivesCount() < MaxLivesCount)
        {
            NotificationManager.SendNotification(
                LocalizationManager.Instance.GetString("ID_NOTIFY_MAX_LIVES_REFILL", string.Empty).stringValue, 
                TimeSpan.FromSeconds(SecondsToMaxLives()));
        }
    }

    void OnEnable()
    {
        EventManager.Connect<MapLocationLoading>(OnMapLocationLoading);
        // Paired with OnDisable so both handlers are removed when the object is disabled.
        EventManager.Connect(SimpleEvents.PlayerMoving, OnPlayerMoving);
    }

    void OnDisable()
    {
        EventManager.Disconnect<MapLocationLoading>(OnMapLocationLoading);
        EventManager.Disconnect(SimpleEvents.PlayerMoving, OnPlayerMoving);
    }

    void OnPlayerMoving()
    {
        m_nonMapMovingItemsUsed.Clear();
    }

    void OnMapLocationLoading(MapLocationLoading data)
    {
        m_nonMapMovingItemsUsed.Clear();
    }
}

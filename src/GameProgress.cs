/*
 * A persistent singleton keeps the player's campaign progress in player prefs: per-location
 * progress counters and the player's map point per episode, episode-complete and dialog-shown
 * flags, pending gift items and the set of visited locations. Awake registers the instance and
 * loads gifts and visited locations into memory, while the other values are read and written
 * straight from prefs on each call. Several keys use EpisodeIndex, so SetCurrentEpisode must run
 * before them. Adding gifts also reports them to analytics.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ZExtra.SVars;

public class GameProgress : MonoBehaviour
{
	private static GameProgress m_instance = null;

	public static GameProgress Instance
	{
		get { return m_instance; }
	}

	public static bool IsInstantiated
	{
		get { return m_instance != null; }
	}

	private readonly string KeyLocationPrefix = "Location";
	private readonly string KeyPlayerLevelPrefix = "PlayerLevel";

	[SerializeField]
	private UnlockRule[] m_unlockRules;

	/// <summary>
	/// Stays -1 until SetCurrentEpisode is called; keys built before then contain -1, and
	/// CurrentEpisode indexes Episodes with it.
	/// </summary>
	private int m_episodeIndex = -1;

	public int EpisodeIndex
	{
		get { return m_episodeIndex; }
	}

	public EpisodeParams CurrentEpisode
	{
		get { return GameData.Instance.Episodes[EpisodeIndex]; }
	}

    public IEnumerable UnlockRules { get { return m_unlockRules; } }

	#region Gifts

	private readonly string KeyNotConsumedGifts = "NotConsumedGifts";
	private readonly string KeyNotConsumedGiftsNum = "NotConsumedGiftsNum";

	/// <summary>
	/// Counts AddGifts calls since the last ConsumeGifts, not items: one call with three GiftItems
	/// adds 1.
	/// </summary>
	public int GiftCount
	{
		get { return PlayerPrefs.GetInt(KeyNotConsumedGiftsNum); }
	}

	private Dictionary<InventoryItemId, int> m_gifts = new Dictionary<InventoryItemId, int>();

	/// <summary>
	/// Returns a copy, so callers can't change pending gifts except through AddGifts or
	/// ConsumeGifts.
	/// </summary>
	public Dictionary<InventoryItemId, int> Gifts
	{
		get { return new Dictionary<InventoryItemId, int>(m_gifts); }
	}

	#endregion

	public int LastEpisodeIndex
	{
		get { return PlayerPrefs.GetInt("LastEpisodeIndex", 0); }
		set { PlayerPrefs.SetInt("LastEpisodeIndex", value); }
	}

	public int WinsInSessionNoTutorials { get; set; }

	public bool TutorialM3LocationComplete
	{
		get { return GetLocationProgress(0, 1) > 0; }
	}

	public bool TutorialCombatLocationComplete
	{
		get { return GetLocationProgress(0, 3) > 0; }
	}

	/// <summary>
	/// A second instance only logs an error and loads nothing; the first survives scene loads and
	/// loads saved gifts and visited locations.
	/// </summary>
	private void Awake()
	{
		if (m_instance != null)
		{
			Debug.LogError("Attempt to initialize singleton " + name + " second time.");
		}
		else
		{
			m_instance = this;
			DontDestroyOnLoad(gameObject);

			DeserializeGifts();
			DeserializeVisitedLocations();
		}
	}

    public void SetCurrentEpisode(int episodeIndex)
    {
        m_episodeIndex = episodeIndex;
    }

	/// <summary>
	/// Increments the current episode's counter for this location by reading it and writing it
	/// back.
	/// </summary>
	public void IncLocationProgress(int locationIndex)
	{
		SetLocationProgress(locationIndex, GetLocationProgress(locationIndex) + 1);
	}

	/// <summary>
	/// The key has the form Location:&lt;episode&gt;:&lt;location&gt;; e.g. episode 2, location 5
	/// gives Location:2:5.
	/// </summary>
	public int GetLocationProgress(int locationIndex)
	{
		return ZPlayerPrefs.GetInt(KeyLocationPrefix + ":" + EpisodeIndex + ":" + locationIndex);
	}

	public int GetLocationProgress(int episodeIndex, int locationIndex)
	{
		return ZPlayerPrefs.GetInt(KeyLocationPrefix + ":" + episodeIndex + ":" + locationIndex);
	}

	public void SetLocationProgress(int locationIndex, int value)
	{
		ZPlayerPrefs.SetInt(KeyLocationPrefix + ":" + EpisodeIndex + ":" + locationIndex, value);
	}

	/// <summary>
	/// Holds one value per episode under PlayerLevel:&lt;episode&gt;; each call overwrites the
	/// previous point.
	/// </summary>
	public void SetPlayerPointId(int pointId)
	{
		ZPlayerPrefs.SetInt(KeyPlayerLevelPrefix + ":" + EpisodeIndex, pointId);
	}

	public int GetPlayerPointId()
	{
		return ZPlayerPrefs.GetInt(KeyPlayerLevelPrefix + ":" + EpisodeIndex);
	}

	#region Episodes complete

	private readonly string KeyEpisodeCompletePrefix = "EpisodeComplete";

	/// <summary>
	/// Any nonzero stored value counts as complete; a missing key reads as PlayerPrefs' default of
	/// 0, so it reports false.
	/// </summary>
	public bool IsEpisodeComplete(int index)
	{
		return PlayerPrefs.GetInt(KeyEpisodeCompletePrefix + ":" + index) != 0;
	}

	public void SetCurrentEpisodeComplete()
	{
		PlayerPrefs.SetInt(KeyEpisodeCompletePrefix + ":" + EpisodeIndex, 1);
	}

	#endregion

	#region Episode complete dialog

	/// <summary>
	/// Uses its own key, EpisodeCompleteDialogShown:&lt;index&gt;, so showing the dialog is tracked
	/// apart from completing the episode.
	/// </summary>
	public bool HasShownEpisodeCompleteDialog(int index)
	{
		return PlayerPrefs.GetInt(KeyEpisodeCompletePrefix + "DialogShown:" + index) != 0;
	}

	public void SetEpisodeCompleteDialogShown(int index)
	{
		PlayerPrefs.SetInt(KeyEpisodeCompletePrefix + "DialogShown:" + index, 1);
	}

	#endregion

	/// <summary>
	/// Prefs are flushed on quit and on pause, so writes made since the last save persist if the
	/// app is closed while in the background.
	/// </summary>
	public void OnApplicationQuit()
	{
		PlayerPrefs.Save();
	}

	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Wipes every PlayerPrefs key, not just this class's, and saves at once; in-memory gifts,
	/// visited locations and the episode index are left as they are.
	/// </summary>
	public void ResetData()
	{
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
	}

	/// <summary>
	/// Writes the whole gift dictionary as JSON; it runs after each change so prefs mirror m_gifts.
	/// </summary>
	private void SerializeGifts()
	{
		var json = JsonWriter.Serialize(m_gifts);
		PlayerPrefs.SetString(KeyNotConsumedGifts, json);
	}

	/// <summary>
	/// Saved keys are enum names: each InventoryItemId whose name is present gets its count, and
	/// names matching no enum value are dropped. With no saved string, m_gifts stays empty.
	/// </summary>
	private void DeserializeGifts()
	{
		var json = PlayerPrefs.GetString(KeyNotConsumedGifts);
		if (json.Length > 0)
		{
			var giftsDict = JsonReader.Deserialize<Dictionary<string, int>>(json);
			foreach (InventoryItemId value in Enum.GetValues(typeof(InventoryItemId)))
			{
				var valueStr = value.ToString();
				if (giftsDict.ContainsKey(valueStr))
				{
					m_gifts[value] = giftsDict[valueStr];
				}
			}
		}
	}

	/// <summary>
	/// Adds each gift's count to any pending count for the same id, e.g. 5 coins pending plus a
	/// gift of 3 coins gives 8. productId is passed only to analytics.
	/// </summary>
	public void AddGifts(string productId, params GiftItem[] giftItems)
	{
		foreach (GiftItem giftItem in giftItems)
		{
			InventoryItemId id = giftItem.m_loot.Id;
			int count = giftItem.m_count;
			if (m_gifts.ContainsKey(id))
			{
				m_gifts[id] += count;
			}
			else
			{
				m_gifts[id] = count;
			}
		}

		// The counter rises by one per call, however many items were given.
		var giftsCount = PlayerPrefs.GetInt(KeyNotConsumedGiftsNum) + 1;
		PlayerPrefs.SetInt(KeyNotConsumedGiftsNum, giftsCount);
		SerializeGifts();

		SendAnalyticsGift(productId, giftItems);
	}

	/// <summary>
	/// Clears all pending gifts and the counter, saves, then notifies listeners; the counts are not
	/// moved into the inventory here.
	/// </summary>
	public void ConsumeGifts()
	{
		m_gifts.Clear();
		PlayerPrefs.SetInt(KeyNotConsumedGiftsNum, 0);
		SerializeGifts();

		EventManager.SendSimpleEvent(SimpleEvents.MapGiftConsumed);
	}

	#region CompletedLocations

	private readonly string KeyVisitedLocations = "VisitedLocations";

	/// <summary>
	/// Maps an episode index to the location indices visited in it; the HashSet makes repeated
	/// visits harmless.
	/// </summary>
	private Dictionary<int, HashSet<int>> m_visitedLocations = new Dictionary<int, HashSet<int>>();

	private void SerializeVisitedLocations()
	{
		var json = JsonWriter.Serialize(m_visitedLocations);
		ZPlayerPrefs.SetString(KeyVisitedLocations, json);
	}

	/// <summary>
	/// The map is replaced rather than merged. JSON object keys are strings, so episode indices are
	/// parsed back with the invariant culture, and keys that don't parse are skipped.
	/// </summary>
	private void DeserializeVisitedLocations()
	{
		m_visitedLocations = new Dictionary<int, HashSet<int>>();
		var json = ZPlayerPrefs.GetString(KeyVisitedLocations);
		if (string.IsNullOrEmpty(json))
		{
			return;
		}

		var visitedLocations = JsonReader.Deserialize<Dictionary<string, int[]>>(json);
		foreach (var locationData in visitedLocations)
		{
			int episodeIndex;
			if (int.TryParse(locationData.Key, NumberStyles.Integer, CultureInfo.InvariantCulture, out episodeIndex))
			{
				m_visitedLocations.Add(episodeIndex, new HashSet<int>(locationData.Value));
			}
		}
	}

	public bool IsLocationVisited(int episodeIndex, int locationIndex)
	{
		return m_visitedLocations.ContainsKey(episodeIndex) && m_visitedLocations[episodeIndex].Contains(locationIndex);
	}

	/// <summary>
	/// Saves after every call, even when the location was already in the set.
	/// </summary>
	public void AddVisitedLocation(int episodeIndex, int locationIndex)
	{
		if (m_visitedLocations.ContainsKey(episodeIndex))
		{
			m_visitedLocations[episodeIndex].Add(locationIndex);
		}
		else
		{
			m_visitedLocations.Add(episodeIndex, new HashSet<int>() { locationIndex });
		}

		SerializeVisitedLocations();
	}

	#endregion

	#region Analytics

	/// <summary>
	/// Coins go to both providers and ammo to GameAnalytics only; other item ids are not reported.
	/// Each GiftItem produces its own event, with productId as the source.
	/// </summary>
	private void SendAnalyticsGift(string productId, GiftItem[] giftItems)
	{
		foreach (GiftItem giftItem in giftItems)
		{
			InventoryItemId id = giftItem.m_loot.Id;
			int count = giftItem.m_count;

			switch (id)
			{
				case InventoryItemId.Coins:
					AnalyticsManager.Instance.Herocraft.ResourceEvent(Assets.Scripts.Analytics.HerocraftProvider.ResourceFlowTypes.Source,
						productId, GameData.ResourceCurrencies.Coins, count);
					AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,
						GameData.ResourceCurrencies.Coins, count, GameData.ResourceItemTypes.All, productId);
					break;
				case InventoryItemId.Ammo:
					AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,
						GameData.ResourceCurrencies.Ammo, count, GameData.ResourceItemTypes.All, productId);
					break;
			}

		}
	}

	#endregion
}

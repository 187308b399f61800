/*
 * Keeps one persistent instance that holds the achievements' targets, keeps the counted ones'
 * progress in PlayerPrefs and reports progress and unlocks to the social network.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Achievements
{
    [Serializable]
    public class AchievementsValues
    {
        public int Ach01TalkedCharacters = 5;
        public int Ach02ZombieKilled = 50;
        public int Ach03EnergyEarned = 100;
        public int Ach04BonusesApplied = 20;
        public int Ach05SpamUsed = 3;
        public int Ach06CoinsCollected = 100;
        public int Ach07AmmoCollected = 50;
        public int Ach08BonusesApplied = 3;
        public int Ach10SpamUsed = 20;
        public int Ach11ZombieKilled = 10;
    }

    public class AchievementsManager : MonoBehaviour
    {
        [SerializeField] private AchievementsValues m_achievementsValues = new AchievementsValues();

        private static AchievementsManager s_instance;

        public static AchievementsManager Instance { get { return s_instance; } }

        public AchievementsValues AchievementsValues { get { return m_achievementsValues; } }

        private void Awake()
        {
            if (s_instance)
            {
                Debug.LogError("Attempt to initialize singleton " + name + " second time.");
            }
            else
            {
                s_instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void SyncAchievement(Achievements id)
        {
            HeroCraftSDK.API.SocialNetwork.ReportAchievement(PlatformSpecific.SocialNetworkProfiler, id.ToString(), 100, null);
        }

        // With a prefs key the manager counts: the increment adds to the kept count; without one
        // the caller counts and passes its count as the increment.
        public void SyncAchievement(Achievements id, int increment, int target, string prefsKey = null)
        {
            int count = increment;
            if (!string.IsNullOrEmpty(prefsKey))
            {
                int kept = PlayerPrefs.GetInt(prefsKey, 0);
                if (kept >= target)
                {
                    return;
                }
                count = Math.Min(kept + increment, target);
                PlayerPrefs.SetInt(prefsKey, count);
            }
            HeroCraftSDK.API.SocialNetwork.ReportAchievement(PlatformSpecific.SocialNetworkProfiler, id.ToString(), 100.0 * count / target, null);
        }
    }
}

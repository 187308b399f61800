/*
 * Keeps one persistent instance that exposes three analytics providers set in the Inspector, and
 * decides at startup whether the GameAnalytics provider's object stays active; other code reaches
 * the providers through Instance, so it is null until this Awake has run.
 */
using Assets.Scripts.Analytics;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    #region Fields

    [SerializeField] private MobileAppTrackingProvider m_mobileAppTracking;
    [SerializeField] private HerocraftProvider m_herocraft;
    [SerializeField] private GameAnalyticsProvider m_gameAnalytics;

    private static AnalyticsManager s_instance;

    #endregion

    #region Properties

    public MobileAppTrackingProvider MobileAppTracking { get { return m_mobileAppTracking; } }

    public HerocraftProvider Herocraft { get { return m_herocraft; } }

    public GameAnalyticsProvider GameAnalytics { get { return m_gameAnalytics; } }

    public static AnalyticsManager Instance { get { return s_instance; } }

    #endregion

    #region Worker methods

    private void Awake()
    {
        // Check for instance
        if (s_instance)
        {
            // Enable only one instance of the manager
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);

            // The GameAnalytics object is turned off for premium games and whenever either the key
            // or the secret read from the SDK properties is empty, so both must be non-empty to
            // keep it on.
            var showGaService = false;
            if (!GameManager.IsPremium)
            {
                var key = HeroCraftSDK.API.Properties.Get("game_analytics_key", string.Empty);
                var secret = HeroCraftSDK.API.Properties.Get("game_analytics_secret", string.Empty);
                showGaService = !string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(secret);
            }
            m_gameAnalytics.gameObject.SetActive(showGaService);
        }
    }

    #endregion
}

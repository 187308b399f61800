/*
 * The map scene's singleton. It places the avatar on the saved point, applies the episode's unlock
 * rules to the locations, shows the path and its prices to a chosen location, and walks the avatar
 * there after charging the path's energy and fullness. It also names its scene as the map that
 * levels return to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapManager : MonoBehaviour
{
    [SerializeField] private MapGraph m_graph;
    [SerializeField] private MapPathRenderer m_pathRenderer;
    [SerializeField] private MapPathPopup m_pathPopup;
    [SerializeField] private Transform m_playerAvatar;
    /// <summary>
    /// Avatar speed in world units per second, used by Move.
    /// </summary>
    [SerializeField] private float m_avatarSpeed = 2f;

    private MapLocation[] m_locations;
    /// <summary>
    /// Set for the whole Move coroutine; it blocks GoToLocation and time rewind.
    /// </summary>
    private bool m_isMoving;

    /// <summary>
    /// Set in Awake, so the most recently woken map manager is the one returned.
    /// </summary>
    public static MapManager Instance { get; private set; }

    public MapPoint PlayerPoint { get; private set; }
    /// <summary>
    /// Set by ShowPathToLocation and cleared when Move reaches the end of the path.
    /// </summary>
    public MapPoint CurrentPathTargetPoint { get; private set; }
    public Transform PlayerAvatar { get { return m_playerAvatar; } }

    /// <summary>
    /// False when no map manager exists or while the avatar walks.
    /// </summary>
    public static bool IsTimeRewindAllowed()
    {
        return Instance != null && !Instance.m_isMoving;
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Order matters: the locations must be collected before the unlock rules run, because
    /// FindLocation searches m_locations.
    /// </summary>
    void Start()
    {
        GameManager.Instance.CurrentMapLevelName = SceneManager.GetActiveScene().name;

        PlayerPoint = m_graph.GetPointById(GameProgress.Instance.GetPlayerPointId());
        m_playerAvatar.position = PlayerPoint.transform.position;

        m_locations = FindObjectsOfType<MapLocation>();

        foreach (UnlockRule rule in GameProgress.Instance.UnlockRules)
        {
            // A rule applies only in the current episode and only when every trigger holds;
            // Array.TrueForAll returns true for an empty trigger list, so a rule without triggers
            // always applies. Rules run in list order, so a later rule can overwrite a state set
            // by an earlier one.
            if (rule.episodeIndex == GameProgress.Instance.EpisodeIndex && Array.TrueForAll(rule.m_triggers, IsTriggered))
            {
                foreach (UnlockRuleAction action in rule.m_actions)
                {
                    MapLocation location = FindLocation(action.m_location);

                    // Actions naming an unknown location are skipped.
                    if (location)
                    {
                        location.SetMapState(action.m_state);
                    }
                }
            }
        }

        UpdateButtons();
    }

    bool IsTriggered(UnlockRuleTrigger trigger)
    {
        // A trigger written as "Location[level]" or "Func(args)" is parsed once.
        if (!trigger.IsFunction && (trigger.m_location.Contains("[") || trigger.m_location.Contains("(")))
        {
            trigger.SetFromString(trigger.m_location);
        }

        if (trigger.IsFunction)
        {
            return trigger.CallFunc();
        }

        MapLocation location = FindLocation(trigger.m_location);

        // A location trigger needs Progress strictly above m_level: with m_level 2, Progress 3 or
        // more passes. A missing location fails the trigger.
        return location && location.Progress > trigger.m_level;
    }

    MapLocation FindLocation(string locationName)
    {
        // Returns the first location with that name, or null.
        return Array.Find(m_locations, l => l.LocationName == locationName);
    }

    void UpdateButtons()
    {
        // A button that has not started yet reads the states in its own Start.
        foreach (MapLocation location in m_locations)
        {
            if (location.MapButton)
            {
                location.MapButton.UpdateData();
            }
        }
    }

    public MapLocation GetPlayerMapLocation()
    {
        // Null when no location sits on the player's point.
        return Array.Find(m_locations, l => l.Point == PlayerPoint);
    }

    public void UnlockAllLocations()
    {
        foreach (MapLocation location in m_locations)
        {
            location.SetMapState(MapLocation.State.Open);
        }

        UpdateButtons();
    }

    public void ShowPathToLocation(MapLocation location)
    {
        float length;
        List<MapPoint> path = m_graph.FindPath(PlayerPoint, location.Point, out length);

        CurrentPathTargetPoint = location.Point;

        // An empty path leaves the renderer with zero vertices, and Build is skipped.
        m_pathRenderer.SetVertexCount(path.Count);

        for (int i = 0; i < path.Count; ++i)
        {
            m_pathRenderer.SetPosition(i, path[i].transform.position);
        }

        if (path.Count > 0)
        {
            m_pathRenderer.Build();
        }
    }

    public void ShowPathPopupToLocation(MapLocation location, Vector3 position)
    {
        float length;
        // Here the path matters only for its length, which the popup turns into prices.
        m_graph.FindPath(PlayerPoint, location.Point, out length);

        // The popup fills itself only when it opens, so a shown one is closed first.
        m_pathPopup.Hide();
        m_pathPopup.Show(location.GetNextLevelBasePrice(), length, position);
    }

    public void GoToLocation(MapLocation location, Action onArrived)
    {
        if (m_isMoving)
        {
            return;
        }

        float length;
        List<MapPoint> path = m_graph.FindPath(PlayerPoint, location.Point, out length);

        int energyPrice = GamePlayer.Instance.CharacterParams.GetPathEnergyPrice(length);
        int fullnessPrice = GamePlayer.Instance.CharacterParams.GetPathFullnessPrice(length);

        // An unreachable location returns before anything is charged.
        if (path.Count == 0)
        {
            return;
        }

        // Each price must be strictly below the current value: with Energy 5, an energy price of 5
        // opens the not-enough dialog.
        if (energyPrice >= GamePlayer.Instance.Energy || fullnessPrice >= GamePlayer.Instance.Fullness)
        {
            DialogNotEnoughParams dialog = DialogManager.Instance.GetDialog<DialogNotEnoughParams>();
            dialog.UpdateData();
            dialog.Open(null);
            return;
        }

        // Both costs are paid in full before the walk starts.
        GamePlayer.Instance.Energy -= energyPrice;
        GamePlayer.Instance.Fullness -= fullnessPrice;

        StartCoroutine(Move(path, onArrived));
    }

    IEnumerator Move(List<MapPoint> path, Action onArrived)
    {
        m_isMoving = true;
        m_pathPopup.Hide();

        EventManager.SendSimpleEvent(SimpleEvents.PlayerMoving);

        // Starts at index 1, treating path[0] as the start point.
        for (int i = 1; i < path.Count; ++i)
        {
            Vector3 target = path[i].transform.position;

            while (m_playerAvatar.position != target)
            {
                Vector3 delta = target - m_playerAvatar.position;
                float step = m_avatarSpeed * Time.deltaTime;

                // step = speed * deltaTime, e.g. 2 * 0.02 = 0.04; when the remaining distance is
                // at most the step, the avatar snaps onto the target, so the exact equality test
                // in the loop can end.
                m_playerAvatar.position = delta.magnitude <= step ? target : m_playerAvatar.position + delta.normalized * step;
                yield return null;
            }
        }

        // PlayerPoint changes only after the last node is reached.
        PlayerPoint = path[path.Count - 1];
        CurrentPathTargetPoint = null;
        m_pathRenderer.Clear();
        m_isMoving = false;

        // Called last, after m_isMoving is cleared, so the callback may start a new move.
        onArrived();
    }
}

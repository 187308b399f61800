/// <summary>
/// Class to store Tutorial For TutorialM3BonusClock Bonus.
/// </summary>
public class TutorialM3BonusClock : BaseTutorialM3Bonus
{
    /// <summary>
    /// Index of episode to get progress.
    /// </summary>
    private const int c_episodeIndex = 0;
    /// <summary>
    /// Index of location to get progress.
    /// </summary>
    private const int c_locationIndex = 2;
    /// <summary>
    /// Progress of location to stop Tutorial.
    /// </summary>
    private const int c_locationProgress = 5;

    protected override M3BonusType.BonusType BonusType { get { return M3BonusType.BonusType.Clock; } }

    public bool TriggerLocation
    {
        get
        {
            return GameProgress.Instance.EpisodeIndex == c_episodeIndex &&
                        GameManager.Instance.CurrentLocation.Index == c_locationIndex &&
                        GameProgress.Instance.GetLocationProgress(c_episodeIndex, c_locationIndex) >= c_locationProgress;
        }
    }
}

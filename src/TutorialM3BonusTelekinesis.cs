/// <summary>
/// Class to store Tutorial For TutorialM3BonusTelekinesis Bonus.
/// </summary>
public class TutorialM3BonusTelekinesis : BaseTutorialM3Bonus
{
    protected override M3BonusType.BonusType BonusType { get { return M3BonusType.BonusType.Telekinesis; } }
}

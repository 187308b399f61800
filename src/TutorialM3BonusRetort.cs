/// <summary>
/// Class to store Tutorial For TutorialM3BonusRetort Bonus.
/// </summary>
public class TutorialM3BonusRetort : BaseTutorialM3Bonus
{
    protected override M3BonusType.BonusType BonusType { get { return M3BonusType.BonusType.Retort; } }
}

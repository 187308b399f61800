/// <summary>
/// Class to store Tutorial For TutorialM3BonusCrowbar Bonus.
/// </summary>
public class TutorialM3BonusCrowbar : BaseTutorialM3Bonus
{
    protected override M3BonusType.BonusType BonusType { get { return M3BonusType.BonusType.CrowBar; } }
}

/// <summary>
/// Class to store Tutorial For TutorialM3BonusMat Bonus.
/// </summary>
public class TutorialM3BonusMat : BaseTutorialM3Bonus
{
    protected override M3BonusType.BonusType BonusType { get { return M3BonusType.BonusType.Mat; } }
}

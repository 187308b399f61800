/// <summary>
/// Class to store Tutorial For TutorialM3BonusBomb Bonus.
/// </summary>
public class TutorialM3BonusBomb : BaseTutorialM3Bonus
{
    protected override M3BonusType.BonusType BonusType { get { return M3BonusType.BonusType.Bomb; } }
}

/// <summary>
/// Tutorial for Energy.
/// </summary>
public class TutorialM3Energy : TutorialBase
{
}

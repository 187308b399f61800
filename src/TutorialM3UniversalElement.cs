/// <summary>
/// Class To Store The Universal Element Tutorial.
/// </summary>
public class TutorialM3UniversalElement : TutorialM3Element
{
    protected override string ElementName { get { return "Universal"; } }

}

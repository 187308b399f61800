/// <summary>
/// Class to Store The Base Element Tutorial.
/// </summary>
public class TutorialM3BaseElement : TutorialM3Element
{
    protected override string ElementName { get { return "Base"; } }
}

/// <summary>
/// Dialog whose OnClick handler simply closes it.
/// </summary>
public class DialogTasksAccomplished : DialogBase
{
    public void OnClick()
    {
        Close();
    }
}

/// <summary>
/// The state of a daily bonus day.
/// </summary>
public enum BonusStates
{
    Locked,
    Available,
    Recieved
}

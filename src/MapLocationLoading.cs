/// <summary>
/// Wraps a map location reference that is fixed at construction.
/// </summary>
public class MapLocationLoading
{
    public MapLocation MapLocation { get; private set; }

    public MapLocationLoading(MapLocation mapLocation)
    {
        MapLocation = mapLocation;
    }
}

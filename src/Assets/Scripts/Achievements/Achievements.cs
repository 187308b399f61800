/*
 * Lists the game's thirteen achievements as one enum; with no explicit values, members number from
 * 0 in order, so inserting one shifts every later value.
 */
namespace Assets.Scripts.Achievements
{
    public enum Achievements
    {
        Achievement01FirstMeetings,
        Achievement02PathClear,
        Achievement03LongSearch,
        Achievement04LuckyFinds,
        Achievement05GoodDinner,
        Achievement06LittleWealth,
        Achievement07IncreasedAmmo,
        Achievement08QuickSearch,
        Achievement09NewPlaces,
        Achievement10FoodStocks,
        Achievement11KnifeFight,
        Achievement12DoublePunch,
        Achievement13DesultoryFire
    }
}

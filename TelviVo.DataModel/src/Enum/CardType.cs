/*
 * Kinds of card: favorites, places near me, search and recent locations.
 */
namespace TelviVo.DataModel.Enum
{
    public enum CardType
    {
        Favorite = 1,
        PlacesNearMe = 2,
        Search = 3,
        RecentLocations = 4
    }
}

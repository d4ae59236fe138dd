/*
 * Distance units numbered 1 to 6, miles through yards.
 */
namespace TelviVo.DataModel.Enum
{
    public enum UnitDistance
    {
        Miles = 1,
        Kilometers = 2,
        Meters = 3,
        Feet = 4,
        NauticalMiles = 5,
        Yards = 6,
    }   
}

/*
 * Named features; global reporting, value 1, is the only member.
 */
namespace TelviVo.DataModel.Enum
{
    public enum FeatureType
    {
        GlobalReporting = 1
    }
}

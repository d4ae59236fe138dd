/*
 * Built-in record properties a generic filter condition can test, numbered 1 to 14: keys, audit
 * stamps and users, completion, coordinates, distance and sub-module links.
 */
namespace TelviVo.DataModel.Enum
{
    public enum GenericFilterConditionPropertyType
    {
        ModuleContentId = 1,
        Created = 2,
        Modified = 3,
        CompletedByUserId = 4,
        Completed = 5,
        Latitude = 6,
        Longitude = 7,
        Distance = 8,
        SurveyInstanceId = 9,
        SubModule = 10,
        PrimarySubModule = 11,
        LastModifiedByUserId = 12,
        CreatedByUserId = 13,
        IsCompleted = 14
    }
}

/*
 * Field types numbered 1 to 21 without gaps, covering text, numbers, dates, choices, links,
 * coordinates, files, system stamps, colours and module lists.
 */
namespace TelviVo.DataModel.Enum
{
    public enum FieldType
    {
        Text = 1,
        LongText = 2,
        WholeNumber = 3,
        Decimal = 4,
        Date = 5,
        Time = 6,
        YesNo = 7,
        Select = 8,
        MultiSelect = 9,
        Hyperlink = 10,
        Latitude = 11,
        Longitude = 12,
        UserGroup = 13,
        File = 14,
        SystemId = 15,
        SystemCreated = 16,
        SystemModified = 17,
        Geography = 18,
        Color = 19,
        Bool = 20,
        ModuleListFieldType = 21,
    }
}

/*
 * Question kinds numbered 1 to 23 without gaps, spanning text, numbers, dates and times, choices,
 * media, contact fields, sub-surveys, links, work orders, calculations and layout items.
 */
namespace TelviVo.DataModel.Enum
{
    public enum QuestionType
    {
        Text = 1,
        TextArea = 2,
        Numeric = 3,
        DateTime = 4,
        Select = 5,
        Image = 6,
        GeoLocation = 7,
        Date = 8,
        Time = 9,
        Email = 10,
        Phone = 11,
        Signature = 12,
        SubSurvey = 13,
        ExternalLink = 14,
        UserGroup = 15,
        WorkOrder = 16,
        File = 17,
        Barcode = 18,
        Calculation = 19,
        Header = 20,
        Line = 21,
        Switch = 22,
        Image360 = 23
    }
}

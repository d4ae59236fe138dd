/*
 * Kinds of tab numbered 1 to 10, from module and related content to documents, surveys,
 * assessments and work orders.
 */
namespace TelviVo.DataModel.Enum
{
    public enum TabType
    {
        Module = 1,
        AdditionalDetails = 2,
        Related = 3,
        Documents = 4,
        Surveys = 5,
        Assessments = 6,
        WorkOrders = 7,
        Custom = 8,
        Subtab = 9,
        SI7WorkOrders = 10
    }
}

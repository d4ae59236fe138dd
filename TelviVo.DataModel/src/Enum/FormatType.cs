/*
 * Export formats: Excel, PDF or CSV, numbered 1 to 3.
 */
namespace TelviVo.DataModel.Enum
{
    public enum FormatType
    {
        Excel = 1,
        Pdf = 2,
        Csv = 3
    }
}

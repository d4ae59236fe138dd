/*
 * Personal (1) or global (2) report scope.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ReportType
    {
        Personal = 1,
        Global = 2
    }
}

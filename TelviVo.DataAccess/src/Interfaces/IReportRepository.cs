/*
 * Loads a report search request through one parameterless call.
 */
namespace TelviVo.DataAccess.Interfaces
{
    public interface IReportRepository
    {
        void LoadSearchRequest();
    }
}

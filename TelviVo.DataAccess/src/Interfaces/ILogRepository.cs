/*
 * Records LogDTO log messages and uploads logs through a separate call.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ILogRepository : IRepository<LogDTO>
    {
        void LogMessage(LogDTO dto);
        void UploadLogs();
    }
}

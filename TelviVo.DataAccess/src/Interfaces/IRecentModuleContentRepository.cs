/*
 * Repository over the SQLite RecentModuleContent table that loads recent content, returns it
 * hydrated asynchronously and uploads recent locations.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLiteTable = TelviVo.SQLiteAccess.Tables;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IRecentModuleContentRepository : IRepository<SQLiteTable.RecentModuleContent>
    {
        Task<IList<ModuleContentHydratedDTO>> GetRecentHydratedModuleContent();
        void LoadRecentModuleContent();
        void UploadRecentLocation();
    }
}

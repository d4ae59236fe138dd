/*
 * Loads and uploads data asynchronously, each with one optional flag, and synchronizes a single
 * module content by id.
 */
using TelviVo.DataModel.Entities;
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ISynchronizeRepository : IRepository<UserGroup>
    {
        Task LoadDataAsync(bool isSync = false);
        Task UploadDataAsync(bool resetEditingFlags = false);

        void SyncByModuleContentId(int moduleContentId);
    }
}

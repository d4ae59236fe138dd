using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.DataAccess.Interfaces
{
    /// <summary>
    /// Work order lookups for Galralin, where each list is filtered by the item picked one level
    /// above it.
    /// </summary>
    public interface IGalralinWorkOrderRepository
    {
        /// <summary>
        /// Floors are looked up by customer number, problem areas by floor, categories by problem
        /// area, and tasks by category.
        /// </summary>
        List<GalralinFloor> GetFloors(string CustomerNumber);
        List<GalralinProblemArea> GetProblemAreas(int floorId);
        List<GalralinCategory> GetCategories(int paroblemAreaId);
        List<GalralinTask> GetTasks(int categoryId, bool isRetail);
        void SetDoSync();

        /// <summary>
        /// Sends the work order and returns the server's response.
        /// </summary>
        GalralinResponseDTO SendWorkorder(WorkOrderDTO workorder);
    }
}

/*
 * Report contract for two request kinds, module content search requests and geo ReportDTOs. Each
 * kind is added as a list and read back singly by module id. A places-near-me request is read with
 * no arguments.
 */
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlReportRepository : ISQLiteDatabaseBase
    {
        void AddModuleContentRequest(List<ModuleContentSearchRequest> requests);

        void AddGeoRequest(List<ReportDTO> requests);

        ReportDTO GetGeoReportForModuleId(int moduleId);

        ModuleContentSearchRequest GetModuleContentReportForModuleId(int moduleId);

        ModuleContentSearchRequest GetPlacesNearMeRequest();
    }
}

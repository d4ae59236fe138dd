/*
 * Assessment instance contract. Instances are created or added from AssessmentInstanceContentDTO
 * objects, one at a time or as a list. Reads return either a paged list of mobile DTOs or a single
 * AssessmentInstance row, and id lists come back for sorting and for module content.
 */
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlAssessmentInstanceRepository : ISQLiteDatabaseBase
    {
        /// <summary>
        /// doSync defaults to false, and the method returns an int.
        /// </summary>
        int CreateAssessmentInstance(AssessmentInstanceContentDTO assessmentInstance, bool doSync = false);
        
        void AddAssessmentInstances(List<AssessmentInstanceContentDTO> assessmentInstances);

        int AddAssessmentInstance(AssessmentInstanceContentDTO assessmentInstance);

        /// <summary>
        /// Both trailing flags default to false, so callers may pass just the ids, page number and
        /// page size.
        /// </summary>
        List<AssessmentInstancesByPageMobileDTO> GetAssessmentInstanceByPage(int masterAssessmentId, int moduleContentId, int pageNumber, int pageSize, bool returnLastCompletedAndActiveInstancesOnly=false, bool returnLocalAssessmentInstancesOnly=false);

        AssessmentInstance GetByAssessmentInstanceId(int assessmentInstanceId);

        /// <summary>
        /// orderDesc defaults to false here and in the completed-date variant. Both return int ids
        /// rather than rows.
        /// </summary>
        List<int> SortAssessmentInstancesByModifiedDate(int moduleContentId, bool orderDesc = false);

        List<int> SortAssessmentInstancesByCompletedDate(int moduleContentId, bool orderDesc = false);

        List<int> GetModuleContentIds();
    }

}

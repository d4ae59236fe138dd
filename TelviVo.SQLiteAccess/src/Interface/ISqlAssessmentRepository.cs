/*
 * Assessment contract covering master assessment ids for the user, bulk add of full assessment
 * DTOs, and the latest published id for a master assessment. It also creates an instance DTO from
 * an assessment id and a module content id.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlAssessmentRepository : ISQLiteDatabaseBase
    {
        List<int> GetMasterAssessmentIdsForUser();

        void AddAssessments(List<AssessmentFullDTO> assessments);

        /// <summary>
        /// countLocalInstancesOnly defaults to false.
        /// </summary>
        List<AssessmentNameWithInstanceCountDTO> GetAssessmentCounts(int moduleContentId, bool countLocalInstancesOnly = false);

        int GetMostRecentPublishedAssessmentId(int masterAssessmentId);

        AssessmentInstanceContentDTO CreateAssessmentInstance(int assessmentId, int moduleContentId);
    }
}

/*
 * Declares the assessment instance contract on top of the generic repository over
 * AssessmentInstanceDTO. It covers paged and counted queries per module content, loading hydrated
 * or new instance content, creating and completing instances, updating modified dates, and
 * uploading instances together with their survey instances. Most members are asynchronous, while
 * load, complete and the modified-date update are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IAssessmentInstanceRepository : IRepository<AssessmentInstanceDTO>
    {
        /// <summary>
        /// Results are scoped by both a master assessment id and a module content id, and are paged
        /// by page number and page size.
        /// </summary>
        Task<List<AssessmentInstancesByPageMobileDTO>>
            GetAssessmentInstancesByPage
            (
                int masterAssessmentId,
                int moduleContentId,
                int pageNumber,
                int pageSize,
                bool returnLastCompletedAndActiveInstancesOnly = false
            );

        Task<List<AssessmentNameWithInstanceCountDTO>> GetAssessmentsWithAssessmentInstanceCount(int moduleContentId);

        void LoadLastCompletedAndActiveAssessmentInstances();

        /// <summary>
        /// Takes a server instance id plus an optional local instance id that defaults to 0.
        /// </summary>
        Task<AssessmentInstanceContentDTO> GetHydratedAssessmentInstance
            (int assessmentInstanceId, int localAssessmentInstanceId = 0);

        Task<AssessmentInstanceContentDTO> GetNewAssessmentInstanceContentDto(int masterAssessmentId,
            int moduleContentId);

        /// <summary>
        /// The completed timestamp is nullable and defaults to null, and the local instance id
        /// defaults to 0.
        /// </summary>
        Task<AssessmentInstanceContentDTO> CreateNewAssessmentInstance(
            int assessmentId, int moduleContentId, int localAssessmentInstanceId = 0, System.DateTimeOffset? completed = default);

        Task UploadAssessmentInstancesAndAssessmentSurveyInstances();
        bool Complete(int assessmentInstanceId);

        void UpdateAssessmentInstanceModifiedDate(int assessmentInstanceId, System.DateTimeOffset modifiedDate);
    }
}

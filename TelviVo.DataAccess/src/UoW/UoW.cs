/*
 * Concrete unit of work over the default RepositoryFactory that exposes each repository interface
 * as a property. Every property asks the factory on each access, and this class keeps no
 * repository instances of its own.
 */
using TelviVo.DataAccess.Factory;
using TelviVo.DataAccess.Interfaces;

namespace TelviVo.DataAccess.UoW
{
    public class UoW : DataUoW<RepositoryFactory>, IUoW
    {
        /// <summary>
        /// Each access calls GetRepo, so two reads of the same property make two factory requests.
        /// Whether they return the same object depends on the factory.
        /// </summary>
        public IAdminRepository Admins => GetRepo<IAdminRepository>();

        public IAssessmentRepository Assessments => GetRepo<IAssessmentRepository>();

        public IAssessmentInstanceRepository AssessmentInstances => GetRepo<IAssessmentInstanceRepository>();

        public IBookmarkRepository Bookmarks => GetRepo<IBookmarkRepository>();

        public IGalralinWorkOrderRepository GalralinWorkOrders => GetRepo<IGalralinWorkOrderRepository>();

        public IDocumentRepository Documents => GetRepo<IDocumentRepository>();

        public IFeedbackRepository Feedbacks => GetRepo<IFeedbackRepository>();

        public IGlobalSettingRepository GlobalSettings => GetRepo<IGlobalSettingRepository>();

        public IImageRepository Images => GetRepo<IImageRepository>();

        public ILogRepository Logs => GetRepo<ILogRepository>();

        public IModuleAttributeRepository ModuleAttributes => GetRepo<IModuleAttributeRepository>();

        public IModuleContentRepository ModuleContents => GetRepo<IModuleContentRepository>();

        public IModuleRepository Modules => GetRepo<IModuleRepository>();

        public IRecentModuleContentRepository RecentModuleContents => GetRepo<IRecentModuleContentRepository>();

        public IReportRepository Reports => GetRepo<IReportRepository>();
        public ISearchRepository Searches => GetRepo<ISearchRepository>();

        public ISurveyRepository Surveys => GetRepo<ISurveyRepository>();
        /// <summary>
        /// SubSurveys and Surveys both resolve ISurveyRepository, so both are served by the same
        /// kind of repository.
        /// </summary>
        public ISurveyRepository SubSurveys => GetRepo<ISurveyRepository>();
  
        public ISurveyInstanceRepository SurveyInstances => GetRepo<ISurveyInstanceRepository>();

        public ISynchronizeRepository Synchronizes => GetRepo<ISynchronizeRepository>();

        public IUserGroupRepository UserGroups => GetRepo<IUserGroupRepository>();

        public IValueListRepository ValueLists => GetRepo<IValueListRepository>();

        public ICompanyAdminInfoRepository CompanyAdminInfo => GetRepo<ICompanyAdminInfoRepository>();
        /// <summary>
        /// It is resolved the same way as the other properties, through GetRepo on the shared
        /// factory created in the base constructor.
        /// </summary>
        public ISI7WorkOrderRepository SI7WorkOrders => GetRepo<ISI7WorkOrderRepository>();

    }
}

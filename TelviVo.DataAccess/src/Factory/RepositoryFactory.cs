/*
 * Supplies the concrete repository table for RepositoryFactoryBase. When GetRepository<T> misses
 * its cache, MakeRepository<T> calls BuildRepositories if no table is stored yet. It keeps the
 * returned dictionary, casts the entry for typeof(T) to T and copies it into Repositories. Later
 * requests for the same type then return that same instance instead of reaching this method again.
 */
using System;
using System.Collections.Generic;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Repository;

namespace TelviVo.DataAccess.Factory
{
    /// <summary>
    /// Class that returns repositories locally or from the network.
    /// </summary>
    public class RepositoryFactory : RepositoryFactoryBase
    {
        /// <summary>
        ///  Builds a table of data repositories.
        /// </summary>
        /// <returns>Dictionary of repositories.</returns>
        protected override IDictionary<Type, object> BuildRepositories()
        {
            // Each key must be the exact interface type callers pass as T. A type absent from this
            // table makes the base indexer throw KeyNotFoundException, and an instance not
            // implementing its key fails the cast to T. Every repository here is constructed in
            // one call, not one at a time per request.
            var repositoryList = new Dictionary<Type, object>
            {
                { typeof(IAdminRepository), new AdminRepository() },
                { typeof(IAssessmentRepository), new AssessmentRepository()},
                { typeof(IAssessmentInstanceRepository), new AssessmentInstanceRepository()},
                { typeof(IBookmarkRepository), new BookmarkRepository()},
                { typeof(IGalralinWorkOrderRepository), new GalralinWorkOrderRepository()},
                { typeof(ISI7WorkOrderRepository), new SI7WorkOrderRepository()},
                { typeof(IDocumentRepository), new DocumentRepository()},
                { typeof(IFeedbackRepository), new FeedbackRepository()},
                { typeof(IGlobalSettingRepository), new GlobalSettingRepository()},
                { typeof(IImageRepository), new ImageRepository()},
                { typeof(ILogRepository), new LogRepository()},
                { typeof(IModuleAttributeRepository), new ModuleAttributeRepository()},
                { typeof(IModuleContentRepository), new ModuleContentRepository()},
                { typeof(IModuleRepository), new ModuleRepository()},
                { typeof(IRecentModuleContentRepository), new RecentModuleContentRepository()},
                { typeof(IReportRepository), new ReportRepository()},
                { typeof(ISearchRepository), new SearchRepository()},
                { typeof(ISurveyRepository), new SurveyRepository()},
                { typeof(ISurveyInstanceRepository), new SurveyInstanceRepository()},
                { typeof(ISynchronizeRepository), new SynchronizeRepository()},
                { typeof(IUserGroupRepository), new UserGroupRepository()},
                { typeof(IValueListRepository), new ValueListRepository()},
                { typeof(ICompanyAdminInfoRepository), new CompanyAdminInfoRepository() }
            };

            // An empty dictionary makes MakeRepository throw NotImplementedException, so the table
            // needs at least one entry.
            return repositoryList;
        }
    }
}

/*
 * Builds the lookup table behind this repository factory by mapping each repository interface's
 * Type to a newly constructed repository object. BuildRepositories constructs every repository up
 * front when it runs, so a single call produces all entries at once. Callers find an entry by the
 * interface Type, and get back the object stored for it. Adding a repository means registering its
 * interface here, because an interface not listed has no entry.
 */
using System;
using System.Collections.Generic;
using TelviVo.SQLiteAccess.Interfaces;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Repository;


namespace TelviVo.SQLiteAccess.Factory
{
    /// <summary>
    /// Maps each repository interface to one instance of its SQLite implementation.
    /// </summary>
    public class RepositoryFactory : RepositoryFactoryBase
    {
        /// <summary>
        /// Has no body of its own; the registry is filled by BuildRepositories, not at
        /// construction.
        /// </summary>
        public RepositoryFactory()
        {
        }


        /// <summary>
        /// Called once on first lookup; an interface missing here makes GetRepository throw
        /// KeyNotFoundException.
        /// </summary>
        protected override IDictionary<Type, object> BuildRepositories()
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so listing the same
            // interface twice makes the whole build fail rather than keeping either entry.
            var repos = new Dictionary<Type, object>();

            // Each repository is constructed right here, so a constructor that throws aborts the
            // build and no entries are returned. Values are stored as object, so whoever reads an
            // entry must cast it back to the interface type.
            repos.Add(typeof(Interface.ISqlAdminRepository), new TelviVo.SQLiteAccess.Repository.SqlAdminRepository());
            repos.Add(typeof(Interface.ISqlAssessmentInstanceRepository), new TelviVo.SQLiteAccess.Repository.SqlAssessmentInstanceRepository());
            repos.Add(typeof(Interface.ISqlAssessmentRepository), new TelviVo.SQLiteAccess.Repository.SqlAssessmentRepository());
            repos.Add(typeof(Interface.ISqlAssessmentSurveyRepository), new TelviVo.SQLiteAccess.Repository.SqlAssessmentSurveyRepository());
            repos.Add(typeof(Interface.ISqlBookmarkRepository), new TelviVo.SQLiteAccess.Repository.SqlBookmarkRepository());
            repos.Add(typeof(Interface.ISqlCompanyRepository), new TelviVo.SQLiteAccess.Repository.SqlCompanyRepository());
            repos.Add(typeof(Interface.ISqlConfigurationRepository), new TelviVo.SQLiteAccess.Repository.SqlConfigurationRepository());
            repos.Add(typeof(Interface.ISqlGalralinSiteRepository), new TelviVo.SQLiteAccess.Repository.SqlGalralinSiteRepository());
            // The key and value must agree: pairing an interface with a class that does not
            // implement it still builds, and only fails when the stored object is cast on lookup.
            repos.Add(typeof(Interface.ISqlSI7Repository), new TelviVo.SQLiteAccess.Repository.SqlSI7Repository());
            repos.Add(typeof(Interface.ISqlFeedbackRepository), new TelviVo.SQLiteAccess.Repository.SqlFeedbackRepository());
            repos.Add(typeof(Interface.ISqlGlobalSettingRepository), new TelviVo.SQLiteAccess.Repository.SqlGlobalSettingRepository());
            repos.Add(typeof(Interface.ISqlImageRepository), new TelviVo.SQLiteAccess.Repository.SqlImageRepository());
            repos.Add(typeof(Interface.ISqlLogRepository), new TelviVo.SQLiteAccess.Repository.SqlLogRepository());
            repos.Add(typeof(Interface.ISqlModuleAssessmentRepository), new TelviVo.SQLiteAccess.Repository.SqlModuleAssessmentRepository());
            repos.Add(typeof(Interface.ISqlModuleAttributeSearchRepository), new TelviVo.SQLiteAccess.Repository.SqlModuleAttributeSearchRepository());
            repos.Add(typeof(Interface.ISqlModuleContentRepository), new TelviVo.SQLiteAccess.Repository.SqlModuleContentRepository());
            repos.Add(typeof(Interface.ISqlModuleContentModuleContentRepository), new TelviVo.SQLiteAccess.Repository.SqlModuleContentModuleContentRepository());
            repos.Add(typeof(Interface.ISqlModulePermissionRepository), new TelviVo.SQLiteAccess.Repository.SqlModulePermissionRepository());
            repos.Add(typeof(Interface.ISqlModuleRepository), new TelviVo.SQLiteAccess.Repository.SqlModuleRepository());
            repos.Add(typeof(Interface.ISqlRecentModuleContentRepository), new TelviVo.SQLiteAccess.Repository.SqlRecentModuleContentRepository());
            repos.Add(typeof(Interface.ISqlReportRepository), new TelviVo.SQLiteAccess.Repository.SqlReportRepository());
            repos.Add(typeof(Interface.ISqlSessionRepository), new TelviVo.SQLiteAccess.Repository.SqlSessionRepository());
            repos.Add(typeof(Interface.ISqlSurveyInstanceRepository), new TelviVo.SQLiteAccess.Repository.SqlSurveyInstanceRepository());
            repos.Add(typeof(Interface.ISqlSurveyPermissionRepository), new TelviVo.SQLiteAccess.Repository.SqlSurveyPermissionRepository());
            repos.Add(typeof(Interface.ISqlSurveyRepository), new TelviVo.SQLiteAccess.Repository.SqlSurveyRepository());
            repos.Add(typeof(Interface.ISqlUserRepository), new TelviVo.SQLiteAccess.Repository.SqlUserRepository());
            repos.Add(typeof(Interface.ISqlValueListRepository), new TelviVo.SQLiteAccess.Repository.SqlValueListRepository());
            // Insertion order does not affect keyed lookup, so a new interface and repository pair
            // can be added on any line of this list.
            repos.Add(typeof(Interface.ISqlCompanyAdminInfoRepository), new TelviVo.SQLiteAccess.Repository.SqlCompanyAdminInfoRepository());
            // Holds 28 entries, one per Add above; an interface added to the project but not
            // registered here has no entry.
            return repos;
        }


    }
}

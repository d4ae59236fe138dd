/*
 * Exposes one repository interface per stored entity as a read-only property. Each one is resolved
 * from the RepositoryFactory that the DataUoW base constructor builds. The properties hold no
 * state of their own, and every read calls GetRepo. RepositoryFactory.GetRepository therefore
 * decides whether callers get a shared repository or a fresh one.
 */
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Factory;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataAccess.Model;
using Unity;
using TelviVo.SQLiteAccess.UnityAccess;

namespace TelviVo.SQLiteAccess.UoW
{
    /// <summary>
    /// Fixing F to RepositoryFactory means the base constructor creates it through Activator.
    /// RepositoryFactory therefore needs a public parameterless constructor.
    /// </summary>
    public class UoW : DataUoW<RepositoryFactory>, IUoW
    {
        #region Admin

        /// <summary>
        /// The getter runs on each access, so two reads of Admins make two GetRepository calls.
        /// </summary>
        public ISqlAdminRepository Admins => GetRepo<ISqlAdminRepository>();
        #endregion

        #region AssessmentInstance

        public ISqlAssessmentInstanceRepository AssessmentInstances => GetRepo<ISqlAssessmentInstanceRepository>();

        #endregion

        #region Assessment

        public ISqlAssessmentRepository Assessments => GetRepo<ISqlAssessmentRepository>();

        #endregion

        #region AssessmentSurvey

        public ISqlAssessmentSurveyRepository AssessmentSurveys => GetRepo<ISqlAssessmentSurveyRepository>();

        #endregion

        #region Bookmark

        public ISqlBookmarkRepository Bookmarks => GetRepo<ISqlBookmarkRepository>();

        #endregion

        #region Company

        public ISqlCompanyRepository Companies => GetRepo<ISqlCompanyRepository>();

        #endregion

        #region Configuration

        public ISqlConfigurationRepository Configurations => GetRepo<ISqlConfigurationRepository>();

        #endregion

        #region GalralinSite

        public ISqlGalralinSiteRepository GalralinSites => GetRepo<ISqlGalralinSiteRepository>();
        #endregion

        #region SI7

        public ISqlSI7Repository SI7 => GetRepo<ISqlSI7Repository>();
        #endregion

        #region Feedback

        public ISqlFeedbackRepository Feedbacks => GetRepo<ISqlFeedbackRepository>();

        #endregion

        #region GlobalSetting

        public ISqlGlobalSettingRepository GlobalSettings => GetRepo<ISqlGlobalSettingRepository>();

        #endregion

        #region Image

        public ISqlImageRepository Images => GetRepo<ISqlImageRepository>();

        #endregion

        #region Log
        public ISqlLogRepository Logs => GetRepo<ISqlLogRepository>();
        #endregion

        #region ModuleAssessment

        public ISqlModuleAssessmentRepository ModuleAssessments => GetRepo<ISqlModuleAssessmentRepository>();

        #endregion

        #region ModuleAttribute

        public ISqlModuleAttributeSearchRepository ModuleAttributeSearchs => GetRepo<ISqlModuleAttributeSearchRepository>();

        #endregion

        #region ModuleContent

        public ISqlModuleContentRepository ModuleContents => GetRepo<ISqlModuleContentRepository>();

        #endregion

        #region ModuleContentModuleContent

        public ISqlModuleContentModuleContentRepository ModuleContentModuleContents => GetRepo<ISqlModuleContentModuleContentRepository>();

        #endregion

        #region ModulePermission

        public ISqlModulePermissionRepository ModulePermissions => GetRepo<ISqlModulePermissionRepository>();

        #endregion

        #region Module
        public ISqlModuleRepository Modules => GetRepo<ISqlModuleRepository>();
        #endregion

        #region RecentModuleContent
        public ISqlRecentModuleContentRepository RecentModuleContents => GetRepo<ISqlRecentModuleContentRepository>();
        #endregion

        #region Report

        public ISqlReportRepository Reports => GetRepo<ISqlReportRepository>();

        #endregion

        #region Session

        public ISqlSessionRepository Sessions => GetRepo<ISqlSessionRepository>();

        #endregion

        #region SurveyInstance

        public ISqlSurveyInstanceRepository SurveyInstances => GetRepo<ISqlSurveyInstanceRepository>();

        #endregion

        #region SurveyPermission

        public ISqlSurveyPermissionRepository SurveyPermissions => GetRepo<ISqlSurveyPermissionRepository>();

        #endregion

        #region Survey

        public ISqlSurveyRepository Surveys => GetRepo<ISqlSurveyRepository>();

        #endregion

        #region User
        public ISqlUserRepository Users => GetRepo<ISqlUserRepository>();
        #endregion

        #region ValueList
        public ISqlValueListRepository ValueLists => GetRepo<ISqlValueListRepository>();

        #endregion

        #region CompanyAdminInfo
        /// <summary>
        /// This property shares its name with the Tables class CompanyAdminInfo, which this file
        /// imports. Inside UoW, the bare name CompanyAdminInfo refers to this property, not to that
        /// class.
        /// </summary>
        public ISqlCompanyAdminInfoRepository CompanyAdminInfo => GetRepo<ISqlCompanyAdminInfoRepository>();

        #endregion

    }
}

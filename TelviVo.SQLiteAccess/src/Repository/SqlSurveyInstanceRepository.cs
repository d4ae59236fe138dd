/*
 * Stores and queries survey instances in the local SQLite database for the signed-in session. Most
 * methods take a shared lock, build a SQL statement scoped to the session's UserGroupId and
 * CompanyId, run it, and log and swallow any exception. On failure they return null, an empty list
 * or false. Each row keeps a serialized SurveyInstanceHydrateDTO in its Data column, and the
 * create, complete and import paths copy that DTO's dates into the CreatedDate, ModifiedDate and
 * CompletedDate columns so SQL can filter on them. The DoSync flag set by the write methods is
 * what GetForUpload selects, and HasBeenTouchedByDevice decides which rows GetSurveyManagerData
 * returns.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using Unity;
using TelviVo.SQLiteAccess.Interface;

namespace TelviVo.SQLiteAccess.Repository
{
    /// <summary>
    /// Each SurveyInstance row has a local Id, assigned on insert, and a separate SurveyInstanceId
    /// that is 0 when CreateSurveyInstance got no hydrated instance. Queries treat a CompletedDate
    /// of 0 as not completed, and a value above 0 as completed. Nearly every member assigns the
    /// inherited SqlStatement before running it so the catch block can log the statement that
    /// failed. Because SqlStatement is one shared property, it is only meaningful while the lock is
    /// held.
    /// </summary>
    public class SqlSurveyInstanceRepository : SQLiteDatabaseBase, ISqlSurveyInstanceRepository
    {
        //this locker is static since Database is saved as a static property on the Base and we don't want to have more than one
        //instance of the SqlSurveyInstanceRepository class access the Database at once
        private static object locker = DatabaseLocker;

        /// <summary>
        /// Marks one instance, found by its local Id, as being edited, and clears the flag on all
        /// the session's other instances. With isEditing false the method only clears flags and
        /// never looks up the given id.
        /// </summary>
        public void SetEditingStatus(int id, bool isEditing)
        {
            // A C# lock is re-entrant on the same thread, so the nested lock taken inside
            // ResetEditingFlags does not block here.
            lock (locker)
            {
                #region exceptionHandling
                // Every try block in this class logs through SqlUoW.Logs and does not rethrow, so
                // callers only see failure as the method's fallback return value.
                try
                {
                #endregion
                    // Clearing first means that after a call with true, the chosen row is the only
                    // flagged row for this user group and company. For example, if row 4 was
                    // flagged and this is called with id 9, row 4 is cleared and row 9 is set.
                    this.ResetEditingFlags();
                    if(isEditing)
                    {
                        SqlStatement = $"Select * From SurveyInstance Where Id = {id} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                        var instance = Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                        // When no row matches the id and session, the flags stay cleared and
                        // nothing else happens.
                        if(instance != null)
                        {
                            instance.IsEditing = isEditing;
                            Database.Update(instance);
                        }
                    }
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(SetEditingStatus)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Sets IsEditing back to 0 on every flagged row of the current user group and company in
        /// one UPDATE statement. Other sessions' rows are left as they are.
        /// </summary>
        public void ResetEditingFlags()
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"Update SurveyInstance Set IsEditing = 0 Where IsEditing = 1 And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    Database.Execute(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(ResetEditingFlags)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Looks up a row by its SurveyInstanceId column, not by the local Id. It returns the first
        /// match, or null when nothing matches or the query fails.
        /// </summary>
        public SurveyInstance GetBySurveyInstanceId(int id)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"select * from {nameof(SurveyInstance)} where UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and SurveyInstanceId = {id}";
                    return Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetBySurveyInstanceId)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                return null;
            }
        }

        /// <summary>
        /// PS-1458 This sometimes returns more than one SurveyInstance, so adding a filter on the surveyid 
        /// </summary>
        public SurveyInstance GetSurveyInstanceForAssessment(int surveyId, int moduleContentId, int assessmentInstanceId, int localAssessmentInstanceId)
        {
            lock (locker)
            {
                // When both assessment ids are 0 there is nothing to match on, so the method
                // returns null without querying or logging.
                if(assessmentInstanceId == 0 && localAssessmentInstanceId == 0)
                {
                    return null;
                }

                #region exceptionHandling
                try
                {
                #endregion
                    // A row matches if either the AssessmentInstanceId or the
                    // LocalAssessmentInstanceId matches, and it must also match the survey, module
                    // content and session. Only the first row is returned.
                    SqlStatement = $"Select * From SurveyInstance Where SurveyId = {surveyId} And UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and ModuleContentId = {moduleContentId} and (AssessmentInstanceId = {assessmentInstanceId} or LocalAssessmentInstanceId = {localAssessmentInstanceId})";
                    return Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlSurveyInstance Repository method GetByModuleContentAndAssessmentInstanceId. Executing SQL: { SqlStatement }",ex);
                }
                #endregion

                return null;
            }
        }
        /// <summary>
        /// Get all SurveyInstances for an Assessment
        /// </summary>
        /// <param name="localAssessmentInstanceId">The local Id of the Assessment that is needed</param>
        /// <returns>A list of SurveyInstances that are part of the Assessment</returns>
        public List<SurveyInstance> GetAllSurveyInstancesForAssessment(int localAssessmentInstanceId)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"Select * From SurveyInstance Where LocalAssessmentInstanceId = {localAssessmentInstanceId} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    // Returns every row tied to the local assessment id, deleted rows included,
                    // because this query has no IsDeleted filter.
                    return Database.Query<SurveyInstance>(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlSurveyInstance Repository method {nameof(GetAllSurveyInstancesForAssessment)}. Executing SQL: { SqlStatement }",ex);
                }
                #endregion
                // Unlike most list methods here, this one returns null rather than an empty list
                // on failure, so callers must check for null.
                return null;
            }
        }

        public List<SurveyInstance> GetByModuleContentId(int surveyId, int moduleContentId)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    // The subquery joins Survey to itself on MasterSurveyId, which gathers every
                    // survey sharing the given survey's master id. For example, surveys 11 and 12
                    // both with master 5 match when surveyId is 12. Results are ordered by
                    // SurveyId, highest first.
                    SqlStatement =
                        $@"select * from SurveyInstance where IsDeleted = 0 and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and ModuleContentId = {moduleContentId} and SurveyId in 
                    (select s1.SurveyId from Survey s1 join Survey s2 on s1.MasterSurveyId = s2.MasterSurveyId where s2.SurveyId = {surveyId}) order by SurveyId desc";
                    return Database.Query<SurveyInstance>(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetByModuleContentId)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                // Returned only when the query threw, so an empty list means either no rows or an
                // error.
                return new List<SurveyInstance>();
            }
        }

        /// <summary>
        /// Returns one entry per master survey, holding its name and instance count, for a module
        /// content. With countLocalInstancesOnly it counts only rows whose SurveyInstanceId is 0.
        /// Otherwise it counts all instances of the surveys listed in the owning module's
        /// serialized data.
        /// </summary>
        public List<SurveyNameWithInstanceCountDTO> GetSurveysAndSurveyInstanceCount(int moduleContentId, bool countLocalInstancesOnly = false)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    if (countLocalInstancesOnly)
                    {
                        // Counts non-deleted rows with SurveyInstanceId 0, grouped by master
                        // survey. For example, two such rows on survey 11 and one on survey 12,
                        // both with master 5, give one entry for master 5 with a count of 3.
                        SqlStatement = $@"Select s.MasterSurveyId, s.Name, Count(si.Id) as SurveyInstanceCount From SurveyInstance si Join Survey s On si.SurveyId = s.SurveyId
                                        where si.IsDeleted = 0 and si.SurveyInstanceId = 0 and si.UserGroupId = {SqlUoW.Sessions.UserGroupId} and si.CompanyId = {SqlUoW.Sessions.CompanyId}
                                        and si.ModuleContentId = {moduleContentId} Group By s.MasterSurveyId";
                        return Database.Query<SurveyNameWithInstanceCountDTO>(SqlStatement);
                    }
                    else
                    {
                        // Finds the module that owns this module content. If none is found,
                        // execution falls through to the empty list at the end.
                        SqlStatement = $"Select m.* From Module m Join ModuleContent mc On m.ModuleId = mc.ModuleId Where mc.ModuleContentId = {moduleContentId} And m.UserGroupId = {SqlUoW.Sessions.UserGroupId} And m.CompanyId = {SqlUoW.Sessions.CompanyId}";
                        Module module = Database.Query<Module>(SqlStatement).FirstOrDefault();
                        if (module != null)
                        {
                            // Module.Data holds JSON for ModuleHydratedDTO. The null-conditional
                            // chain yields null when any level is missing, and that skips the
                            // count query.
                            var moduleDTO = JsonConvert.DeserializeObject<ModuleHydratedDTO>(module.Data);
                            // Distinct removes repeated ids, so each id appears once in the IN
                            // list built below.
                            var surveyIdsInModule = moduleDTO?.Module?.ModuleSurveys?.Select(x => x.SurveyId).Distinct().ToList();
                            if (surveyIdsInModule != null)
                            {
                                //confirm ModuleSurveys are really for Assessment Surveys, Module Surveys or Checklist Surveys
                                var assessmentSurveyIds = Database.Query<Survey>($"Select s.* from AssessmentSurvey ass join Survey s on ass.MasterSurveyId = s.MasterSurveyId and ass.UserGroupId = s.UserGroupId and ass.CompanyId = s.CompanyId where ass.UserGroupId = {SqlUoW.Sessions.UserGroupId} and ass.CompanyId = {SqlUoW.Sessions.CompanyId}")?.Select(x => x.MasterSurveyId ?? 0).ToList();
                                //there are not always AssessmentSurveys, if there are not then nothing should be removed from the SurveyIdsInModule
                                surveyIdsInModule = surveyIdsInModule.Where(x => !assessmentSurveyIds.Contains(x)).ToList();

                                // Before this point, ids that appear among the assessment surveys'
                                // MasterSurveyIds are dropped from surveyIdsInModule. The query
                                // then treats the remaining values as MasterSurveyIds and skips
                                // sub surveys. For each survey version it counts matching rows
                                // with a correlated subquery and sums those counts per master. For
                                // example, if versions 11 and 12 of master 5 have 2 and 3
                                // instances, the result is 5. Deleted rows are included, and the
                                // results are ordered by name.
                                SqlStatement = $@"select s.MasterSurveyId, s.Name, Sum((
                                                    select count(1) from surveyInstance
                                                    where ModuleContentId = {moduleContentId} and SurveyId = s.SurveyId And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}
                                                    )) as SurveyInstanceCount
                                                from Survey s
                                                where s.UserGroupId = {SqlUoW.Sessions.UserGroupId} and s.CompanyId = {SqlUoW.Sessions.CompanyId}
                                                and s.IsSubSurvey = 0 and s.MasterSurveyId in ({String.Join(", ", surveyIdsInModule)})
                                                group by s.MasterSurveyId
                                                order by s.Name";

                                return Database.Query<SurveyNameWithInstanceCountDTO>(SqlStatement);
                            }
                        }
                    }
                
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetByModuleContentId)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                // Reached on error, or when the module or its survey list could not be found.
                return new List<SurveyNameWithInstanceCountDTO>();
            }
        }

        /// <summary>
        /// Pages through non-deleted instances of every survey version sharing masterSurveyId,
        /// newest ModifiedDate first, and maps them to mobile DTOs. returnLocalSurveyInstancesOnly
        /// adds a SurveyInstanceId = 0 filter to whichever queries run.
        /// </summary>
        public List<SurveyInstancesByPageMobileDTO> GetSurveyInstancesByPage(int masterSurveyId, int moduleContentId, int pageNumber, int pageSize, bool returnLastCompletedAndActiveInstancesOnly = false, bool returnLocalSurveyInstancesOnly = false)
        {
            lock (locker)
            {
                var surveyInstanceMobileDTOList = new List<SurveyInstancesByPageMobileDTO>();

                #region exceptionHandling
                try
                {
                #endregion
                    //the survey id's where the masterid matches
                    var surveyIdSQL = $@"Select SurveyId from Survey Where MasterSurveyId = {masterSurveyId} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";

                    // In this mode pageNumber is ignored. The result is the single most recently
                    // modified completed instance, followed by active instances.
                    if(returnLastCompletedAndActiveInstancesOnly)
                    {
                        SqlStatement = $@"Select * From SurveyInstance Where IsDeleted = 0 And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId} And ModuleContentId = {moduleContentId} And CompletedDate > 0 And SurveyId in ({surveyIdSQL}) {(returnLocalSurveyInstancesOnly ? "And SurveyInstanceId = 0" : "")} Order By ModifiedDate DESC Limit 1";
                        var surveyInstance = Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                        if (surveyInstance != null)
                        {
                            surveyInstanceMobileDTOList.Add(CreateSurveyInstancesByPageMobileDTO(surveyInstance));
                            // The completed instance uses one slot of the page. For example, with
                            // pageSize 10, one completed instance plus up to 9 active ones are
                            // returned. With pageSize 1 the LIMIT becomes 0, so only the completed
                            // instance comes back.
                            pageSize = pageSize - 1;
                        }

                        // Active means CompletedDate = 0. These rows are ordered newest-modified
                        // first and capped at the reduced pageSize.
                        SqlStatement = $@"Select * From SurveyInstance Where IsDeleted = 0 And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId} And ModuleContentId = {moduleContentId} And CompletedDate = 0 And SurveyId in ({surveyIdSQL}) {(returnLocalSurveyInstancesOnly ? "And SurveyInstanceId = 0" : "")} Order By ModifiedDate DESC Limit {pageSize}";
                        var surveyInstances = Database.Query<SurveyInstance>(SqlStatement);
                        if ((surveyInstances?.Count ?? 0) > 0)
                        {
                            surveyInstanceMobileDTOList.AddRange(surveyInstances.Select(x => CreateSurveyInstancesByPageMobileDTO(x)));
                        }
                    }
                    else
                    {
                        // LIMIT is written into the text, while OFFSET is passed as the "?"
                        // parameter on the next line.
                        SqlStatement = $@"Select * From SurveyInstance Where IsDeleted = 0 And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId} And ModuleContentId = {moduleContentId} And SurveyId in ({surveyIdSQL}) {(returnLocalSurveyInstancesOnly ? "And SurveyInstanceId = 0" : "")} Order By ModifiedDate DESC Limit {pageSize} Offset ?";
                        // pageNumber is 1-based. For example, page 3 with pageSize 10 gives offset
                        // (3 - 1) * 10 = 20, so rows 21 to 30 are returned.
                        var surveyInstances = Database.Query<SurveyInstance>(SqlStatement, (pageNumber - 1) * pageSize);
                        if ((surveyInstances?.Count ?? 0) > 0)
                        {
                            surveyInstanceMobileDTOList.AddRange(surveyInstances.Select(x => CreateSurveyInstancesByPageMobileDTO(x)));
                        }
                    }
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlSurveyInstance Repository method {nameof(GetSurveyInstancesByPage)} executing SQL: { SqlStatement }.", ex);
                    // Clearing means a failure partway through, such as after the completed row
                    // was added, returns an empty list rather than a partial page.
                    surveyInstanceMobileDTOList.Clear();
                }
                #endregion

                return surveyInstanceMobileDTOList;
            }
        }

        /// <summary>
        /// Copies the identity and date columns into the paging DTO. LocalSurveyInstanceId takes
        /// the row's local Id, and IsLocalInstance is set to true for every row mapped here.
        /// </summary>
        private SurveyInstancesByPageMobileDTO CreateSurveyInstancesByPageMobileDTO(SurveyInstance surveyInstance)
        {
            var dto = new SurveyInstancesByPageMobileDTO();
            dto.SurveyInstanceId = surveyInstance.SurveyInstanceId;
            dto.LocalSurveyInstanceId = surveyInstance.Id;
            dto.IsLocalInstance = true;
            dto.SurveyId = surveyInstance.SurveyId;
            dto.Created = surveyInstance.CreatedDate;
            dto.Modified = surveyInstance.ModifiedDate;
            dto.Completed = surveyInstance.CompletedDate;
            dto.LastModifiedByUserId = surveyInstance.LastModifiedByUserId;

            return dto;
        }

        /// <summary>
        /// Matches only the exact surveyId, not other versions of the same master survey. It
        /// returns the non-deleted completed row with the latest CompletedDate, or null.
        /// </summary>
        public SurveyInstance GetLastCompletedBySurveyIdAndModuleContentId(int surveyId, int moduleContentId)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"select * from SurveyInstance where IsDeleted = 0 and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and ModuleContentId = {moduleContentId} and CompletedDate > 0 and SurveyId = {surveyId} order by CompletedDate desc";
                    return Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetLastCompletedBySurveyIdAndModuleContentId)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                return null;
            }
        }

        /// <summary>
        /// Returns the completed, non-deleted instances for all versions of the given survey's
        /// master in this module content. With doSync true, only rows still marked for upload are
        /// returned.
        /// </summary>
        public List<SurveyInstance> GetAllCompletedBySurveyIdAndModuleContentId(int surveyId, int moduleContentId,
            bool doSync = false)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    // The DoSync condition is spliced in as text including its trailing "and", so
                    // the statement stays valid whether or not it is present.
                    SqlStatement =
                        $@"select * from SurveyInstance where IsDeleted = 0 and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and ModuleContentId = {moduleContentId} and {(doSync ? "DoSync = 1 and" : "")} CompletedDate > 0 and SurveyId in 
                    (select s1.SurveyId from Survey s1 join Survey s2 on s1.MasterSurveyId = s2.MasterSurveyId where s2.SurveyId = {surveyId}) order by SurveyId desc";
                    return Database.Query<SurveyInstance>(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetAllCompletedBySurveyIdAndModuleContentId)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                return new List<SurveyInstance>();
            }
        }

        /// <summary>
        /// Returns the SurveyIds of surveys that have active (CompletedDate = 0), non-deleted
        /// instances in the module content, ordered by instance ModifiedDate. Ordering is ascending
        /// unless orderDesc is true.
        /// </summary>
        public List<int> SortSurveyInstancesByModifiedDate(int moduleContentId, bool orderDesc = false)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    // With orderDesc false the direction text is empty, and SQL's default
                    // ascending order applies.
                    SqlStatement = $"Select Distinct s.SurveyId From SurveyInstance si Join Survey s On si.SurveyId = s.SurveyId Where si.IsDeleted = 0 and si.UserGroupId = {SqlUoW.Sessions.UserGroupId} and si.CompanyId = {SqlUoW.Sessions.CompanyId} and si.ModuleContentId = {moduleContentId} and si.CompletedDate = 0 Order By si.ModifiedDate {(orderDesc ? "Desc" : "")}";
                    // Only SurveyId is selected, so each row maps to a SurveyInstance with just
                    // that property filled in.
                    return Database.Query<SurveyInstance>(SqlStatement).Select(x => x.SurveyId).ToList();
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(SortSurveyInstancesByModifiedDate)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                return new List<int>();
            }
        }

        /// <summary>
        /// Like the modified-date sort, but for completed instances. It returns master survey ids
        /// ordered by CompletedDate.
        /// </summary>
        public List<int> SortSurveyInstancesByCompletedDate(int moduleContentId, bool orderDesc = false)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"Select Distinct s.MasterSurveyId From SurveyInstance si Join Survey s On si.SurveyId = s.SurveyId Where si.IsDeleted = 0 and si.UserGroupId = {SqlUoW.Sessions.UserGroupId} and si.CompanyId = {SqlUoW.Sessions.CompanyId} and si.ModuleContentId = {moduleContentId} and si.CompletedDate > 0 Order By si.CompletedDate {(orderDesc ? "Desc" : "")}";
                    // The rows are read as Survey objects because the selected column is
                    // MasterSurveyId. Each is projected to that value, falling back to the
                    // object's SurveyId.
                    return Database.Query<Survey>(SqlStatement).Select(x => x.MasterSurveyId ?? x.SurveyId).ToList();
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(SortSurveyInstancesByCompletedDate)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                return new List<int>();
            }
        }

        /// <summary>
        /// Removes every row of the session whose SurveyInstanceId is non-zero and not in the given
        /// list. Rows with SurveyInstanceId 0 are never removed here. For example, with the list
        /// [7, 9], rows numbered 5 and 8 are deleted, while 7, 9 and any 0 rows stay.
        /// </summary>
        public void DeleteSurveyInstanceNotInList(List<int> surveyInstanceIds)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"delete from SurveyInstance where SurveyInstanceId not in ({string.Join(",", surveyInstanceIds)}) and SurveyInstanceId <> 0 and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    Database.Query<SurveyInstance>(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(DeleteSurveyInstanceNotInList)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Creates and saves the instance to the database and returns the saved instance
        /// </summary>
        public SurveyInstance CreateSurveyInstance(int surveyId, int moduleContentId, bool doSync = false, SurveyInstanceHydrateDTO hydratedSurveyInstance = null)
        {
            // Builds a new row for the session, inserts it and returns it with its new local Id.
            // It returns null if anything throws. SurveyInstanceId comes from the hydrated
            // instance when one is given, and is 0 otherwise.
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    var surveyInstance = new SurveyInstance()
                    { 
                        UserGroupId = SqlUoW.Sessions.UserGroupId.GetValueOrDefault(), 
                        CompanyId = SqlUoW.Sessions.CompanyId,
                        SurveyId = surveyId, 
                        ModuleContentId = moduleContentId, 
                        DoSync = doSync,
                        SurveyInstanceId = hydratedSurveyInstance?.SurveyInstanceId ?? 0,
                        CreatedDate = DateTime.Now.ToLocalTime(),
                        ModifiedDate = DateTime.Now.ToLocalTime(),
                        LastModifiedByUserId = SqlUoW.Sessions.UserGroupId.GetValueOrDefault()
                    };
                    // A supplied hydrated instance is stored as-is. Without one, a minimal DTO is
                    // created whose Created date matches the row's CreatedDate.
                    surveyInstance.Data = JsonConvert.SerializeObject(hydratedSurveyInstance ?? new SurveyInstanceHydrateDTO()
                    {
                        Created = surveyInstance.CreatedDate,
                        ModuleContentId = moduleContentId,
                        SurveyId = surveyId
                    });
                    // This flag is what GetSurveyManagerData filters on, so new instances appear
                    // in the survey manager until RemoveSurveyInstanceForSurveyManager clears it.
                    surveyInstance.HasBeenTouchedByDevice = true;
                    // Add returns the assigned local Id, which is written back so the returned
                    // object can be used with GetById and Update.
                    surveyInstance.Id = Add(surveyInstance);
                    return surveyInstance;
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(CreateSurveyInstance)}", ex);
                }
                #endregion

                return null;
            }
        }

        /// <summary>
        /// Marks an instance deleted by its local Id without removing the row. Queries that filter
        /// on IsDeleted = 0 then stop returning it.
        /// </summary>
        public void SoftDelete(int id, bool doSync = false)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    // If no row has this id, the dereference below throws, and the exception is
                    // logged and swallowed.
                    var surveyInstance = GetById<SurveyInstance>(id);
                    var surveyInstanceHydratedDTO = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance.Data);
                    // The flag is written both into the serialized DTO and into the IsDeleted
                    // column. The column drives local queries, and the Data payload is what
                    // GetForUpload returns when doSync is true.
                    surveyInstanceHydratedDTO.IsDeleted = true;
                    surveyInstance.Data = JsonConvert.SerializeObject(surveyInstanceHydratedDTO);
                    surveyInstance.IsDeleted = true;
                    surveyInstance.DoSync = doSync;
                    Update(surveyInstance);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(SoftDelete)} id {id}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Permanently deletes a row by local Id within the session. It returns true whenever the
        /// statement runs without throwing, even when no row matched.
        /// </summary>
        public bool HardDelete(int id)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"Delete From SurveyInstance Where Id = {id} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    Database.Query<SurveyInstance>(SqlStatement);
                    return true;
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(HardDelete)} executing SQL: { SqlStatement}", ex);
                    return false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Hides an instance from the survey manager by clearing HasBeenTouchedByDevice, which
        /// GetSurveyManagerData requires to be 1. The row and its data are kept. It returns true on
        /// success and false after logging an exception.
        /// </summary>
        public bool RemoveSurveyInstanceForSurveyManager(int id)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"Update SurveyInstance set HasBeenTouchedByDevice = 0 Where Id = {id} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    Database.Query<SurveyInstance>(SqlStatement);
                    return true;
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(RemoveSurveyInstanceForSurveyManager)} executing SQL: { SqlStatement}", ex);
                    return false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Completes the SurveyInstanceHydrate and returns it so it can be sent out
        /// </summary>
        public SurveyInstanceHydrateDTO CompleteSurveyInstance(int id, bool doSync = false)
        {
            // Marks the instance with this local Id as completed and saves it. It returns the
            // updated DTO, or null on any failure, including when no row has that id.
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    var surveyInstance = GetById<SurveyInstance>(id);
                    var surveyInstanceDTO = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance.Data);
                    // Completed and Modified are set to the same local time, and the completing
                    // user is taken from the session's UserGroupId.
                    surveyInstanceDTO.Completed = DateTime.Now.ToLocalTime();
                    surveyInstanceDTO.Modified = DateTime.Now.ToLocalTime();
                    surveyInstanceDTO.CompletedByUserId = SqlUoW.Sessions.UserGroupId;
                    // Data is serialized before the columns are updated, because both hold the
                    // same dates. The next call copies them from the DTO.
                    surveyInstance.Data = JsonConvert.SerializeObject(surveyInstanceDTO);
                    surveyInstance.DoSync = doSync;
                    // This copy makes CompletedDate greater than 0, so the completed-instance
                    // queries in this class will now return the row.
                    UpdateDatesForLocalInstance(surveyInstance, surveyInstanceDTO);
                    Update(surveyInstance);

                    return surveyInstanceDTO;
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(CompleteSurveyInstance)}", ex);
                }
                #endregion

                return null;
            }
        }
        
        /// <summary>
        /// Copies the DTO's Created, Modified and Completed dates onto the row's columns without
        /// saving or locking. Null arguments leave everything unchanged.
        /// </summary>
        public void UpdateDatesForLocalInstance(SurveyInstance localInstance, SurveyInstanceHydrateDTO hydratedInstance)
        {
            if (localInstance == null || hydratedInstance == null)
            {
                return;
            }
            localInstance.CreatedDate = hydratedInstance.Created;
            localInstance.ModifiedDate = hydratedInstance.Modified;
            // A missing Completed value, or one equal to DateTimeOffset.MinValue, becomes the
            // default DateTimeOffset. That default is what the IsActive checks in this class
            // compare against.
            localInstance.CompletedDate = hydratedInstance.Completed.HasValue && hydratedInstance.Completed.Value > DateTimeOffset.MinValue ? hydratedInstance.Completed.Value : new DateTimeOffset();
        }
        
        /// <summary>
        /// Loads the row by local Id, sets its DoSync flag and, when an email DTO is given, stores
        /// it serialized in EmailInstanceDto. A null DTO keeps the stored value but still updates
        /// DoSync.
        /// </summary>
        public void ShareSurveyInstance(EmailInstanceDTO emailInstanceDto, int id, bool doSync = false)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    var surveyInstance = GetById<SurveyInstance>(id);
                    surveyInstance.DoSync = doSync;
                    // The Recipients value is also written into the log message if this method
                    // throws.
                    if (emailInstanceDto != null)
                    {
                        surveyInstance.EmailInstanceDto = JsonConvert.SerializeObject(emailInstanceDto);
                    }
                    Update(surveyInstance);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(ShareSurveyInstance)} email: {emailInstanceDto?.Recipients} - SurveyInstanceId : {id}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Add or Update the SurveyInstances
        /// </summary>
        /// <param name="surveyInstances">A list of SurveyInstancesHydratedDTOs</param>
        public void AddSurveyInstances(List<SurveyInstanceHydrateDTO> surveyInstances)
        {
            // Merges incoming hydrated instances into the session's rows, matching them by
            // SurveyInstanceId. Matched rows are updated and unmatched ones are inserted.
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    // Loads every saved row of the session so the join below can run in memory.
                    var savedSurveyInstances = Database.Query<SurveyInstance>($"select * from SurveyInstance where UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}");

                    #region surveyInstancesToBeUpdated

                    // The join's result selector changes the saved row objects in place, copying
                    // dates, creator ids and the re-serialized DTO onto them. A missing Completed
                    // becomes the default value, so the row counts as active.
                    var surveyInstancesToBeUpdated = 
                        surveyInstances.Join(savedSurveyInstances, si => si.SurveyInstanceId, c => c.SurveyInstanceId,
                        (si, c) =>
                        {
                            c.CreatedDate = si.Created;
                            c.ModifiedDate = si.Modified;
                            c.CompletedDate = si.Completed.HasValue ? si.Completed.Value : new DateTimeOffset();
                            c.LastModifiedByUserId = si.LastModifiedByUserId;
                            // Assigning the flag to itself keeps whatever value the saved row
                            // already had.
                            c.HasBeenTouchedByDevice = c.HasBeenTouchedByDevice;
                            c.CreatedByUserId = si.CreatedByUserId;
                            c.Data = JsonConvert.SerializeObject(si);
                            return c;
                        }).ToList(); 
                    #endregion

                    #region surveyInstancesToBeAdded
                    // Incoming instances whose SurveyInstanceId matched no saved row are turned
                    // into new rows using the session's UserGroupId, which must have a value, and
                    // CompanyId.
                    var surveyInstancesToBeAdded = surveyInstances
                                .Where(si => !surveyInstancesToBeUpdated.Select(u => u.SurveyInstanceId).Contains(si.SurveyInstanceId))
                                .Select(si => new SurveyInstance(si, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();
                    #endregion

                    //adding items that don't exist
                    Database.InsertAll(surveyInstancesToBeAdded, true);
                    // The insert set and the update set never overlap, because an item is only
                    // inserted when its id was not among the updated rows.
                    Database.UpdateAll(surveyInstancesToBeUpdated, true);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(AddSurveyInstances)}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Inserts a completed instance received from elsewhere, with DoSync false so it is not
        /// uploaded again. There is no try block, so errors reach the caller.
        /// </summary>
        public void AddCompletedSurveyInstance(SurveyInstanceHydrateDTO surveyInstance)
        {
            lock (locker)
            {
                // Completed must have a value, because the cast to DateTimeOffset throws on null,
                // and the session's UserGroupId must be set for .Value.
                Database.Insert(new SurveyInstance()
                {
                    CompanyId = SqlUoW.Sessions.CompanyId,
                    CompletedDate = (DateTimeOffset)surveyInstance.Completed,
                    CreatedDate = surveyInstance.Created,
                    Data = JsonConvert.SerializeObject(surveyInstance),
                    DoSync = false,
                    IsDeleted = false,
                    ModifiedDate = surveyInstance.Modified,
                    ModuleContentId = surveyInstance.ModuleContentId,
                    SurveyId = surveyInstance.SurveyId,
                    SurveyInstanceId = surveyInstance.SurveyInstanceId,
                    UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                    HasBeenTouchedByDevice = true
                });
            }
        }

        /// <summary>
        /// Delete completed SurveyInstances (CompletedDate is not 0) that match a certain surveyId and moduleContentId
        /// </summary>
        public void DeleteCompletedSurveyInstances(int surveyId, int moduleContentId)
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    // DoSync = 0 keeps completed rows that are still waiting to upload. Only
                    // completed rows of this exact survey and module content are removed.
                    SqlStatement = $"delete from SurveyInstance where SurveyId = {surveyId} and ModuleContentId = {moduleContentId} and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and CompletedDate > 0 and DoSync = 0";
                    Database.Query<SurveyInstance>(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(DeleteCompletedSurveyInstances)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
            }
        }

        /// <summary>
        /// Deletes the session's rows whose SurveyInstanceId is in the list. Here the try block
        /// surrounds the lock rather than sitting inside it.
        /// </summary>
        public void DeleteSurveyInstanceBySurveyInstanceIds(List<int> surveyInstanceIds)
        {
            #region exceptionHandling
            try
            {
                lock (locker)
                {
                    #endregion
                    SqlStatement = $"delete from SurveyInstance where SurveyInstanceId in ({string.Join(",", surveyInstanceIds)}) and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    Database.Query<SurveyInstance>(SqlStatement);
                }
                #region exceptionHandling
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog($"Exception in { nameof(SqlSurveyInstanceRepository)} method { nameof(DeleteSurveyInstanceBySurveyInstanceIds)} executing SQL: { SqlStatement}", ex);
            }
            #endregion
        }
        /// <summary>
        /// Deletes completed SurveyInstances (CompletedDate is not 0) where the SurveyId matches the given surveyId that are
        /// all except for the most recent (they are deleted by CompletedDate)
        /// </summary>
        /// <param name="surveyId">The ID for the survey we need to delete all of the instances from.</param>
        public void DeleteOldestCompletedSurveyInstances(int surveyId)
        {
            // Prunes completed instances of every version of the survey's master. Only rows
            // completed more than 30 days ago are candidates, and the newest of those candidates
            // is kept.
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    //only completed surveys older than 30 days are deleted

                    SqlStatement = $"select * from SurveyInstance where CompletedDate <> 0 and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and SurveyId in (select s1.SurveyId from Survey s1 join Survey s2 on s1.MasterSurveyId = s2.MasterSurveyId where s2.SurveyId = {surveyId}) order by CompletedDate asc";
                    // The age check runs in memory after the SQL query, comparing each
                    // CompletedDate with the current time. The ascending CompletedDate order is
                    // preserved, so the last id belongs to the most recently completed candidate.
                    var completedSurveyIds = Database.Query<SurveyInstance>(SqlStatement).ToList().Where(x => (DateTime.Now - x.CompletedDate).TotalDays > 30).Select(instance => instance.Id).ToList();
                    //we want to preserve a past survey instance for trends/last score/etc features, delete all instances but the most recent one (that's why it's an ascending order)

                    if (completedSurveyIds.Count > 1)
                    {
                        // Everything but the last id is deleted. For example, candidates [4, 9, 7]
                        // in completion order delete 4 and 9 and keep 7. A single candidate, or
                        // none, deletes nothing.
                        completedSurveyIds = completedSurveyIds.Take(completedSurveyIds.Count - 1).ToList();
                        SqlStatement = "delete from SurveyInstance where id in (" + string.Join(",", completedSurveyIds) + ")";
                        Database.Query<SurveyInstance>(SqlStatement);
                    }
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(DeleteOldestCompletedSurveyInstances)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
            }

        }

        /// <summary>
        /// Overrides the base upload query to return the session's rows with DoSync = 1 as type T.
        /// T must map to the SurveyInstance table's columns.
        /// </summary>
        public override List<T> GetForUpload<T>()
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    SqlStatement = $"Select * From SurveyInstance Where UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId} And DoSync = 1";
                    return Database.Query<T>(SqlStatement);
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SurveyInstanceRepository method {nameof(GetForUpload)} executing SQL: { SqlStatement}", ex);
                }
                #endregion

                return new List<T>();
            }
        }

        /// <summary>
        /// Builds survey manager entries for a module. For each of its module contents that has
        /// qualifying instances, it creates one entry holding the deserialized content and its
        /// instance info. It returns an empty list on error.
        /// </summary>
        public List<SurveyManagerDTO> GetSurveyManagerData(int moduleId)
        {
            lock (locker)
            {
                var list = new List<SurveyManagerDTO>();

                #region exceptionHandling
                try
                {
                #endregion
                    // This and the next query are passed straight to Database.Query without
                    // setting SqlStatement, so the catch block logs whatever statement was stored
                    // before.
                    var moduleContents = Database.Query<ModuleContent>($"Select * From ModuleContent Where ModuleId = {moduleId} and UsergroupId = {SqlUoW.Sessions.UserGroupId.Value} and CompanyId = {SqlUoW.Sessions.CompanyId}").ToList();
                    // Only instances flagged HasBeenTouchedByDevice, last modified or created by
                    // the session's user, and modified within the last 30 days (compared against
                    // UTC now) are kept. The date check is applied in memory.
                    var surveyInstances = Database.Query<SurveyInstance>($"Select * From SurveyInstance Where ModuleContentId In ({String.Join(",", moduleContents.Select(mc => mc.ModuleContentId))}) And HasBeenTouchedByDevice = 1 And (LastModifiedByUserId = {SqlUoW.Sessions.UserGroupId.Value} Or CreatedByUserId  = {SqlUoW.Sessions.UserGroupId.Value}) And UsergroupId = {SqlUoW.Sessions.UserGroupId.Value} And CompanyId = {SqlUoW.Sessions.CompanyId}")
                        .Where(si => si.ModifiedDate >= DateTime.UtcNow.AddDays(-30)).ToList();

                    // Module contents with no matching instance are skipped, so every returned
                    // entry has at least one instance.
                    foreach (var content in moduleContents.Where(mc => surveyInstances.Any(si => si.ModuleContentId == mc.ModuleContentId)))
                    {
                        var surveyManagerDTO = new SurveyManagerDTO()
                        {
                            ModuleContent = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(content.Data),
                            SurveyInstances = GetSurveyInstanceInfoForSurveyManager(surveyInstances.Where(si => si.ModuleContentId == content.ModuleContentId).ToList()),
                        };

                        list.Add(surveyManagerDTO);
                    }
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetSurveyManagerData)} executing SQL: { SqlStatement}", ex);
                    list.Clear();
                }
                #endregion

                return list;
            }
        }

        /// <summary>
        /// Get a list of SurveyInstanceInfoDTO and order by the modified date
        /// </summary>
        /// <param name="surveyInstances">List of SurveyIntances</param>
        private List<SurveyInstanceInfoDTO> GetSurveyInstanceInfoForSurveyManager(List<SurveyInstance> surveyInstances)
        {
            // Converts instances into info DTOs ordered newest-modified first. It runs without its
            // own lock, relying on the lock held by GetSurveyManagerData.
            var list = new List<SurveyInstanceInfoDTO>();

            #region exceptionHandling
            try
            {
            #endregion
                foreach (var instance in surveyInstances.Where(x => (x.ModifiedDate - DateTimeOffset.Now).TotalDays <= 30).OrderByDescending(si => si.ModifiedDate))
                {
                    // Each instance triggers a name lookup in the Surveys repository and a user
                    // lookup in the Users repository. An unknown user is shown as "Unknown".
                    // IsActive means CompletedDate equals MinValue, and IsUploaded means DoSync is
                    // false.
                    list.Add(new SurveyInstanceInfoDTO()
                    {
                        SurveyName = SqlUoW.Surveys.GetSurveyName(instance.SurveyId),
                        SurveyId = instance.SurveyId,
                        SurveyInstanceId = instance.SurveyInstanceId,
                        LocalSurveyInstanceId = instance.Id,
                        IsActive = instance.CompletedDate == DateTimeOffset.MinValue,
                        IsUploaded = !instance.DoSync,
                        IsUploading = instance.IsUploading,
                        Modified = instance.ModifiedDate,
                        LastModifiedByUserName = SqlUoW.Users.GetByUserGroupId(instance.LastModifiedByUserId)?.Name ?? "Unknown",
                        LastUpload = instance.SyncDate
                    });
                }
            #region exceptionHandling
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method GetSurveyInstancesForSurveyManager executing SQL: { SqlStatement}", ex);
                list.Clear();
            }
            #endregion

            return list;                
        }

        /// <summary>
        /// Returns the DTO stored in the Data column of the row with this local Id. It returns null
        /// when the row is missing or anything throws.
        /// </summary>
        public SurveyInstanceHydrateDTO GetHydratedSurveyInstance(int localSurveyInstanceId)
        {
            lock (locker)
            {
                SurveyInstanceHydrateDTO surveyInstance = null;

                #region exceptionHandling
                try
                {
                    #endregion
                    SqlStatement = $"Select * From SurveyInstance Where Id = {localSurveyInstanceId} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    var surveyInstanceFromDB = Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                    if (surveyInstanceFromDB != null)
                    {
                        surveyInstance = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstanceFromDB.Data);
                    }
                    #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetHydratedSurveyInstance)} executing SQL: { SqlStatement}", ex);
                    surveyInstance = null;
                }
                #endregion

                return surveyInstance;
            }
        }

        /// <summary>
        /// Reports whether any of the session's rows still has IsUploading set. It returns false
        /// when none do or the query fails.
        /// </summary>
        public bool GetUploadedStatusSurveyInstance()
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    var surveyInstances = new List<SurveyInstance>();
                    SqlStatement = $"Select * From SurveyInstance Where IsUploading = 1 And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    surveyInstances = Database.Query<SurveyInstance>(SqlStatement).ToList();
                    // The null check cannot fail after ToList, so the result depends only on
                    // whether any row came back.
                    if (surveyInstances != null && surveyInstances.Any())
                    {
                        return true;
                    }
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetUploadedStatusSurveyInstance)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
                return false;
            }
        }

        /// <summary>
        /// Clears IsUploading on each of the session's rows that have it set, saving them one at a
        /// time. It returns true only when at least one row was reset.
        /// </summary>
        public bool ResetUploadedStatusSurveyInstance()
        {
            lock (locker)
            {
                #region exceptionHandling
                try
                {
                #endregion
                    var surveyInstances = new List<SurveyInstance>();
                    SqlStatement = $"Select * From SurveyInstance Where IsUploading = 1 And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    surveyInstances = Database.Query<SurveyInstance>(SqlStatement).ToList();
                    if (surveyInstances != null && surveyInstances.Any())
                    {
                        // The rows were selected with IsUploading = 1, so each one passes the
                        // inner check and gets updated.
                        foreach (var surveyInstance in surveyInstances)
                        {
                            if (surveyInstance.IsUploading)
                            {
                                surveyInstance.IsUploading = false;
                                Database.Update(surveyInstance);
                            }
                        }

                        return true;
                    }
                #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetUploadedStatusSurveyInstance)} executing SQL: { SqlStatement}", ex);
                }
                #endregion
                return false;
            }
        }

        /// <summary>
        /// Builds one info DTO for the row with this local Id, using the same field rules as the
        /// survey manager list except IsUploading. It returns null when the row is missing or an
        /// error occurs.
        /// </summary>
        public SurveyInstanceInfoDTO GetSurveyInstanceInfo(int localSurveyInstanceId)
        {
            lock (locker)
            {
                SurveyInstanceInfoDTO surveyInstanceInfo = null;

                #region exceptionHandling
                try
                {
                    #endregion
                    SqlStatement = $"Select * From SurveyInstance Where Id = {localSurveyInstanceId} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    var surveyInstance = Database.Query<SurveyInstance>(SqlStatement).FirstOrDefault();
                    if (surveyInstance != null)
                    {
                        surveyInstanceInfo = new SurveyInstanceInfoDTO
                        {
                            SurveyName = SqlUoW.Surveys.GetSurveyName(surveyInstance.SurveyId),
                            SurveyId = surveyInstance.SurveyId,
                            SurveyInstanceId = surveyInstance.SurveyInstanceId,
                            LocalSurveyInstanceId = surveyInstance.Id,
                            IsActive = surveyInstance.CompletedDate == DateTimeOffset.MinValue,
                            IsUploaded = !surveyInstance.DoSync,
                            Modified = surveyInstance.ModifiedDate,
                            LastModifiedByUserName = SqlUoW.Users.GetByUserGroupId(surveyInstance.LastModifiedByUserId)?.Name ?? "Unknown",
                            LastUpload = surveyInstance.SyncDate,
                        };
                    }
                    #region exceptionHandling
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in {nameof(SqlSurveyInstanceRepository)} method {nameof(GetSurveyInstanceInfo)} executing SQL: { SqlStatement}", ex);
                    surveyInstanceInfo = null;
                }
                #endregion

                return surveyInstanceInfo;            
            }
        }

        /// <summary>
        /// Get the most recently modified survey instance for the given assessment instance, for the given survey
        /// </summary>
        public SurveyInstance GetLastUpdatedInstanceInstance(int assessmentInstanceId, int surveyId, int moduleContentId)
        {
            lock (locker)
            {
                // Matches on AssessmentInstanceId only, not LocalAssessmentInstanceId, and returns
                // the newest-modified row or null. There is no try block, and .Value throws when
                // the session has no UserGroupId, so errors reach the caller.
                var sql = $@"select * from SurveyInstance where SurveyId = {surveyId} and ModuleContentId = {moduleContentId} and AssessmentInstanceId = {assessmentInstanceId} and UserGroupId = {SqlUoW.Sessions.UserGroupId.Value} and companyId = {SqlUoW.Sessions.CompanyId} order by ModifiedDate desc limit 1";
                return Database.Query<SurveyInstance>(sql).FirstOrDefault();
            }
        }
    }
}

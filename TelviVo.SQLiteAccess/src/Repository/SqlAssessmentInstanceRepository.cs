/*
 * Keeps a local SQLite table of assessment instances, with most reads and writes scoped to the
 * session's UserGroupId and CompanyId. Create and Add turn one DTO into an AssessmentInstance row.
 * AddAssessmentInstances reconciles the session's stored rows against an incoming list: it deletes
 * unmatched rows, updates matched ones in place and inserts the rest. The queries return a page of
 * instances for a master assessment and module content, look up one instance by server id, and
 * list assessment ids ordered by modified or completed date. GetModuleContentIds reads the JSON
 * kept in each row's Data and walks its module-content tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlAssessmentInstanceRepository:SQLiteDatabaseBase,ISqlAssessmentInstanceRepository
    {
        #region Methods

        /// <summary>
        /// Builds the row with the session's UserGroupId.Value. If that is null, or anything else
        /// throws, the exception is logged and the method returns 0. Otherwise it returns what the
        /// inherited Add returns.
        /// </summary>
        public int CreateAssessmentInstance(AssessmentInstanceContentDTO assessmentInstance, bool doSync = false)
        {
            // 0 is the failure result the caller sees when the catch block runs.
            var newAssessmentInstanceId = 0;
            try
            {
                lock (locker)
                {
                    var newAssessmentInstance = new AssessmentInstance(assessmentInstance,SqlUoW.Sessions.UserGroupId.Value,
                        SqlUoW.Sessions.CompanyId) { DoSync = doSync };

                    if (newAssessmentInstance != null)
                    {
                        newAssessmentInstanceId = Add(newAssessmentInstance);
                    }
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlAssessmentRepository method CreateLocalAssessmentInstance", ex);
            }

            return newAssessmentInstanceId;
        }

        /// <summary>
        /// Matches rows on the triple (AssessmentId, ModuleContentId, AssessmentInstanceId). For
        /// example, incoming {A1,M1,I5} with a stored {A1,M1,I5} is an edit, incoming {A2,M1,I7}
        /// with no stored match is an insert, and a stored {A1,M2,I9} missing from the list is
        /// deleted. An empty list deletes every row for the session.
        /// </summary>
        public void AddAssessmentInstances(List<AssessmentInstanceContentDTO> assessmentInstances)
        {
            try
            {
                lock (locker)
                {
                    // This call takes locker again on the same thread; C# lock is reentrant, so it
                    // does not block here.
                    var assessmentsForUser = GetAssessmentInstancesForUser();

                    var localDeletes = assessmentsForUser.Where(
                        x =>
                            !assessmentInstances.Any(
                                y =>
                                    y.AssessmentId == x.AssessmentId && y.ModuleContentId == x.ModuleContentId &&
                                    y.AssessmentInstanceId == x.AssessmentInstanceId)).ToList();

                    // The projection changes the stored row objects themselves, so localEdits
                    // holds those rows with the server's values copied in. Data gets the whole
                    // incoming DTO as JSON, which GetModuleContentIds reads later.
                    var localEdits = assessmentInstances.Join(assessmentsForUser,
                        a => new { a.AssessmentInstanceId, a.ModuleContentId, a.AssessmentId },
                        c => new { c.AssessmentInstanceId, c.ModuleContentId, c.AssessmentId },
                        (b, c) =>
                        {
                            c.IsDeleted = b.IsDeleted;
                            c.Completed = b.Completed;
                            c.CompletedByUserId = b.CompletedByUserId;
                            c.ModifiedDate = b.Modified;
                            c.LastModifiedByUserId = b.LastModifiedByUserId;
                            c.Data = JsonConvert.SerializeObject(b);
                            return c;
                        }).ToList();

                    // Only AssessmentInstanceId is compared here, not the full triple. An incoming
                    // item whose instance id equals any edited row's id is therefore not inserted.
                    var newAssessmentInstances = assessmentInstances.Where(a => !localEdits.Select(u => u.AssessmentInstanceId).Contains(a.AssessmentInstanceId))
                        .Select(a => new AssessmentInstance(a,SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();

                    // Deletes go by the local primary key Id and run before the insert and update.
                    // If a later step throws, the deletes already done remain and the exception is
                    // only logged.
                    foreach (var localDelete in localDeletes)
                    {
                        SqlUoW.Assessments.Delete<AssessmentInstance>(localDelete.Id);
                    }

                    Database.InsertAll(newAssessmentInstances, true);
                    Database.UpdateAll(localEdits, true);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlAssessmentRepository method AddAssessments", ex);
            }
        }

        /// <summary>
        /// Unlike CreateAssessmentInstance, this inserts directly and returns the row's Id as read
        /// after Database.Insert. It returns 0 when an exception is logged.
        /// </summary>
        public int AddAssessmentInstance(AssessmentInstanceContentDTO assessmentInstance)
        {
            try
            {
                lock (locker)
                {
                    var newAssessmentInstance = new AssessmentInstance(assessmentInstance,SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId);
                    Database.Insert(newAssessmentInstance);
                    return newAssessmentInstance.Id;
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlAssessmentRepository method AddAssessments", ex);
            }

            return 0;
        }

        /// <summary>
        /// pageNumber is 1-based, and SQLite's "limit offset, count" form receives pageSize *
        /// (pageNumber - 1). For example, page 3 with size 20 gives "limit 40, 20". There is no
        /// session filter and no order by clause, so rows come in whatever order SQLite yields
        /// them. The aliases map ModifiedDate to Modified and Id to LocalAssessmentInstanceId on
        /// the DTO.
        /// </summary>
        public List<AssessmentInstancesByPageMobileDTO> GetAssessmentInstanceByPage(int masterAssessmentId, int moduleContentId, int pageNumber,
            int pageSize, bool returnLastCompletedAndActiveInstancesOnly = false, bool returnLocalAssessmentInstancesOnly = false)
        {
            lock (locker)
            {
                var sql = string.Format(
                    "select ai.AssessmentInstanceId, ai.AssessmentId, ai.ModuleContentId, ai.IsDeleted, " +
                    "ai.CompletedByUserId, ai.Completed, ai.ModifiedDate as Modified, ai.LastModifiedByUserId, " +
                    "ai.Id as LocalAssessmentInstanceId " +
                    "from Assessment a " +
                    "join AssessmentInstance ai on a.AssessmentId = ai.AssessmentId " +
                    "where a.MasterAssessmentId = {0} and ai.ModuleContentId = {1} " +
                    "limit {2}, {3}", masterAssessmentId, moduleContentId, pageSize * (pageNumber - 1), pageSize);

                var surveyInstances = Database.Query<AssessmentInstancesByPageMobileDTO>(sql).ToList();

                return surveyInstances;
            }
        }

        /// <summary>
        /// Matches the server-side AssessmentInstanceId within the session's group and company, and
        /// returns null when no row matches.
        /// </summary>
        public AssessmentInstance GetByAssessmentInstanceId(int assessmentInstanceId)
        {
            lock (locker)
            {
                var query = string.Format("select * from AssessmentInstance where AssessmentInstanceId = {0} and UserGroupId = {1} and CompanyId = {2}",
                        assessmentInstanceId, SqlUoW.Sessions.UserGroupId.Value,
                        SqlUoW.Sessions.CompanyId);

                var result = Database.Query<AssessmentInstance>(query).FirstOrDefault();

                return result;
            }
        }

        /// <summary>
        /// Returns the distinct AssessmentIds of open instances, meaning those neither deleted nor
        /// completed. An empty direction string leaves SQLite's default ascending order. Results
        /// are read through AssessmentInstance only to pick out AssessmentId.
        /// </summary>
        public List<int> SortAssessmentInstancesByModifiedDate(int moduleContentId, bool orderDesc = false)
        {
            lock (locker)
            {
                try
                {
                    // The statement is stored in the inherited SqlStatement before it runs, so the
                    // catch block can log the exact SQL. On error, an empty list is returned.
                    SqlStatement = string.Format("select Distinct a.AssessmentId from AssessmentInstance ai " +
                                                 "join Assessment a on ai.AssessmentId = a.AssessmentId " +
                                                 "where ai.IsDeleted = 0 and ai.ModuleContentId = {0} and ai.Completed = 0 " +
                                                 "and ai.UserGroupId = {1} and ai.CompanyId = {2} " +
                                                 "order by ai.ModifiedDate {3}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId,
                        orderDesc ? "desc" : "");

                    return (from m in Database.Query<AssessmentInstance>(SqlStatement) select m.AssessmentId).ToList();
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlAssessmentInstanceRepository method SortAssessmentInstancesByModifiedDate executing SQL: " + SqlStatement, ex);
                }

                return new List<int>();
            }
        }

        /// <summary>
        /// Same filter but for completed instances, ordered by Completed. MasterAssessmentId and
        /// AssessmentId are selected, so the fallback yields the assessment id whenever the master
        /// id is null.
        /// </summary>
        public List<int> SortAssessmentInstancesByCompletedDate(int moduleContentId, bool orderDesc = false)
        {
            lock (locker)
            {
                try
                {
                    SqlStatement = string.Format("select distinct a.MasterAssessmentId, a.AssessmentId from AssessmentInstance ai " +
                                                 "join Assessment a on ai.AssessmentId = a.AssessmentId " +
                                                 "where ai.IsDeleted = 0 and ai.UserGroupId = {0} and ai.CompanyId = {1} " +
                                                 "and ai.ModuleContentId = {2} and ai.Completed > 0 Order By ai.Completed {3}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, moduleContentId,
                        orderDesc ? "desc" : "");

                    // Distinct runs after the null fallback, so several assessments that share a
                    // master collapse to one id. For example, rows (10,3), (10,4) and (null,7)
                    // yield 10 and 7.
                    return
                        (Database.Query<Assessment>(SqlStatement).Select(
                            x =>
                                x.MasterAssessmentId ??
                                x.AssessmentId))
                            .Distinct()
                            .ToList();
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlSurveyInstanceRepository method SortSurveyInstancesByCompletedDate executing SQL: " +
                                       SqlStatement, ex);
                }

                return new List<int>();
            }
        }

        /// <summary>
        /// Reads every AssessmentInstance row through GetAll, with no session filter, and
        /// deserializes each Data string. Each root's ModuleContentId is added, followed by all its
        /// descendants. Ids are not de-duplicated across rows.
        /// </summary>
        public List<int> GetModuleContentIds()
        {
            var moduleIds = new List<int>();

            var moduleInstances =
                GetAll<AssessmentInstance>().Select(x => JsonConvert.DeserializeObject<AssessmentInstanceContentDTO>(x.Data));

            foreach (var module in moduleInstances)
            {
                moduleIds.Add(module.ModuleContentId);
                GetChildModuleContentIds(module.ModuleContentChildren, moduleIds);
            }

            return moduleIds;
        }

        /// <summary>
        /// Adds ids in pre-order, each child before its own children. For example, root 1 with
        /// children 2 (which has child 4) and 3 gives 1, 2, 4, 3. Each level's
        /// ModuleContentChildren must be non-null for foreach.
        /// </summary>
        private void GetChildModuleContentIds(IList<ModuleModuleAssessmentHierarchyDTO> children, List<int> moduleContentIds)
        {
            foreach (var child in children)
            {
                moduleContentIds.Add(child.ModuleContentId);

                GetChildModuleContentIds(child.ModuleContentChildren, moduleContentIds);
            }
        }

        /// <summary>
        /// Same pre-order walk for the alternate hierarchy DTO type; which overload a recursive
        /// call picks depends on the declared type of ModuleContentChildren.
        /// </summary>
        private void GetChildModuleContentIds(IList<ModuleModuleAssessmentHierarchyAltDTO> children, List<int> moduleContentIds)
        {
            foreach (var child in children)
            {
                moduleContentIds.Add(child.ModuleContentId);

                GetChildModuleContentIds(child.ModuleContentChildren, moduleContentIds);
            }
        }

        /// <summary>
        /// Returns every row for the session's group and company, including deleted and completed
        /// ones, because AddAssessmentInstances must see all of them to reconcile.
        /// </summary>
        private List<AssessmentInstance> GetAssessmentInstancesForUser()
        {
            lock (locker)
            {
                var result =
                    Database.Query<AssessmentInstance>(
                        string.Format("select * from AssessmentInstance where UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId.Value,
                            SqlUoW.Sessions.CompanyId)).ToList();

                return result;
            }
        } 

        #endregion

        /// <summary>
        /// Refers to the base class's DatabaseLocker object, so these methods exclude any other
        /// code that locks that same object.
        /// </summary>
        private static object locker = DatabaseLocker;
    }
}

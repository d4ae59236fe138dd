/*
 * Stores and reads assessment definitions in a local SQLite database, always filtered to the
 * current session's UserGroupId and CompanyId, and builds in-memory assessment instances from
 * them. AddAssessments updates or inserts Assessment rows keyed by AssessmentId, keeping the whole
 * DTO as JSON in Data, then adds any missing module links and survey links through two private
 * helpers. The read methods query the same tables and turn the stored JSON back into DTOs.
 * CreateAssessmentInstance loads one assessment and one module content, then walks the
 * assessment's module tree through two LoadRelatedModuleContent overloads that call each other and
 * alternate DTO types on each level. Every query reads UserGroupId.Value, so a session whose
 * UserGroupId is null makes these methods throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.TransferObjects;
using Newtonsoft.Json;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlAssessmentRepository : SQLiteDatabaseBase, ISqlAssessmentRepository
    {
        /// <summary>
        /// Refers to the object the base class exposes as DatabaseLocker, so these locks serialize
        /// with any other code locking that same object; C# locks are re-entrant, so the nested
        /// lock in GetAssessmentsForUser and the other helpers does not deadlock when called from
        /// AddAssessments.
        /// </summary>
        private static readonly object locker = DatabaseLocker;

        /// <summary>
        /// Returns one entry per Assessment row, not per master, so several versions of one master
        /// give repeated ids; this method takes no lock.
        /// </summary>
        public List<int> GetMasterAssessmentIdsForUser()
        {
            return
                Database.Query<Assessment>(
                    string.Format("select * from Assessment where UserGroupId = {0} and CompanyId = {1}",
                        SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).Select(
                    x =>
                    {
                        // A row with no master id is reported as 0 rather than skipped, so the
                        // list length always equals the row count.
                        if (!x.MasterAssessmentId.HasValue)
                            return 0;

                        return x.MasterAssessmentId.Value;
                    }).ToList();
        }

        /// <summary>
        /// Upsert: incoming DTOs whose AssessmentId already has a row update that row, the rest are
        /// inserted, and then module and survey links are added. Any exception is logged and
        /// swallowed, so callers see no failure and writes made before the exception stay in place.
        /// </summary>
        public void AddAssessments(List<AssessmentFullDTO> assessments)
        {
            try
            {
                lock (locker)
                {
                    // Loads every row for the current user group and company once, so matching
                    // below happens in memory instead of one query per DTO.
                    var currentAssessments = GetAssessmentsForUser();
                    // Inner join on AssessmentId: only DTOs with an existing row come out, and
                    // each result is the existing row object with its fields overwritten, so
                    // UpdateAll keeps its key and its UserGroupId and CompanyId.
                    var updates = assessments.Join(currentAssessments, b => b.Assessment.AssessmentId, c => c.AssessmentId,
                        (b, c) =>
                        {
                            c.AssessmentId = b.Assessment.AssessmentId;
                            c.Name = b.Assessment.Name;
                            c.Description = b.Assessment.Description;
                            c.MasterAssessmentId = b.Assessment.MasterAssessmentId;
                            // Data stores the full DTO, surveys and module tree included;
                            // GetByAssessmentId deserializes it back into an AssessmentFullDTO.
                            c.Data = JsonConvert.SerializeObject(b);
                            return c;
                        }).ToList();

                    // Anything not chosen for update becomes a new row stamped with the session's
                    // user group and company; e.g. input ids [5, 8] with only 5 stored gives one
                    // update (5) and one insert (8).
                    var newItems =
                        assessments.Where(a => !updates.Select(u => u.AssessmentId).Contains(a.Assessment.AssessmentId))
                            .Select(a =>
                                new Assessment
                                {
                                    AssessmentId = a.Assessment.AssessmentId,
                                    Description = a.Assessment.Description,
                                    MasterAssessmentId = a.Assessment.MasterAssessmentId,
                                    Name = a.Assessment.Name,
                                    UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                                    CompanyId = SqlUoW.Sessions.CompanyId,
                                    Data = JsonConvert.SerializeObject(a)
                                }).ToList();

                    // Inserts run before updates; the two sets share no AssessmentId, so their
                    // order does not change the final rows.
                    Database.InsertAll(newItems, true);
                    Database.UpdateAll(updates, true);

                    // Module links from every incoming assessment are flattened into one list so
                    // the helper reads the existing ModuleAssessment table only once.
                    var moduleModuleAssessments = assessments.SelectMany(x => x.Assessment.ModuleModuleAssessments).ToList();

                    AddModuleAssements(moduleModuleAssessments);

                    foreach (var assessment in assessments)
                    {
                        // Survey links are keyed by master ids, not by AssessmentId, so all
                        // versions of one master share them; a missing master or survey id is
                        // stored as 0.
                        AddModuleModuleAssessmentSurveys(assessment.Assessment.MasterAssessmentId.GetValueOrDefault(), assessment.Surveys.Select(x => x.MasterSurveyId.GetValueOrDefault()).ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlAssessmentRepository method AddAssessments", ex);
            }
        }

        /// <summary>
        /// Returns one row per MasterAssessmentId with the instance count summed over all its
        /// versions. For example, versions 5 and 7 of master 3 having 2 and 1 non-deleted instances
        /// for this module content give master 3 a count of 3.
        /// </summary>
        public List<AssessmentNameWithInstanceCountDTO> GetAssessmentCounts(int moduleContentId, bool countLocalInstancesOnly = false)
        {
            lock (locker)
            {
                // Name is not aggregated, so SQLite takes it from one of the rows in each group;
                // when countLocalInstancesOnly is true, only instances whose AssessmentInstanceId
                // is 0 are counted.
                var sqlStatement = string.Format(
                    "select a.MasterAssessmentId, a.Name, sum((select count(1) from AssessmentInstance where IsDeleted = 0 and AssessmentId = a.AssessmentId and ModuleContentId = {0}{1})) as AssessmentInstanceCount from Assessment a where a.UserGroupId = {2} and a.CompanyId = {3} group by a.MasterAssessmentId",
                    moduleContentId, countLocalInstancesOnly ? " and AssessmentInstanceId = 0" : "",
                    SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId);

                return Database.Query<AssessmentNameWithInstanceCountDTO>(sqlStatement).ToList();
            }
        }

        /// <summary>
        /// Returns the highest AssessmentId under the given master for the current user group and
        /// company, or 0 when there is none or the query throws.
        /// </summary>
        public int GetMostRecentPublishedAssessmentId(int masterAssessmentId)
        {
            var assessmentId = 0;

            try
            {
                lock (locker)
                {
                    // The statement is kept in SqlStatement so the catch block can include the
                    // exact SQL in the log message.
                    SqlStatement = string.Format("Select * From Assessment Where MasterAssessmentId = {0} And UserGroupId = {1} and CompanyId = {2} Order By AssessmentId DESC",
                        masterAssessmentId, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId);

                    // Rows are sorted by AssessmentId descending, so the first row holds the
                    // largest id; with no rows, FirstOrDefault gives null and the id falls back to
                    // 0.
                    var assessment = Database.Query<Assessment>(SqlStatement).FirstOrDefault();
                    assessmentId = assessment?.AssessmentId ?? 0;
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SQL Assessments Repository method GetMostRecentPublishedAssessmentId. Executing SQL Statement: " + SqlStatement, ex);
            }

            return assessmentId;
        }

        /// <summary>
        /// Inserts a ModuleAssessment row for each incoming link whose (AssessmentId, ModuleId)
        /// pair is not already stored for this user group and company; exceptions are logged and
        /// not rethrown.
        /// </summary>
        private void AddModuleAssements(List<ModuleModuleAssessmentDTO> moduleModuleAssessments)
        {
            try
            {
                lock (locker)
                {
                    var currentModuleAssessments = GetModuleAssessmentsForUser();

                    var newItems =
                        moduleModuleAssessments
                            .Where(x =>
                                !currentModuleAssessments.Any(
                                    y => x.AssessmentId == y.AssessmentId && x.ModuleId == y.ModuleId))
                            .Select(
                                x =>
                                    new ModuleAssessment
                                    {
                                        AssessmentId = x.AssessmentId,
                                        ModuleId = x.ModuleId,
                                        CompanyId = SqlUoW.Sessions.CompanyId,
                                        UserGroupId = SqlUoW.Sessions.UserGroupId.Value
                                    }).ToList();

                    Database.InsertAll(newItems, true);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlAssessmentRepository method AddModuleAssements", ex);
            }
        }

        /// <summary>
        /// Adds survey links for one master assessment, skipping pairs already stored and pairs
        /// already queued in this call. For example, master 4 with surveys [9, 9, 12] and a stored
        /// (4, 12) inserts only (4, 9).
        /// </summary>
        private void AddModuleModuleAssessmentSurveys(int masterAssessmentId, List<int> masterSurveyIds)
        {
            try
            {
                lock (locker)
                {
                    // This reads the whole AssessmentSurvey table on each call, so when
                    // AddAssessments loops over many assessments, the table is read once per
                    // assessment.
                    var assessmentSurveys = GetAssessmentSurveyForUser();

                    var newItems = new List<AssessmentSurvey>();

                    foreach (var masterSurveyId in masterSurveyIds)
                    {
                        // Checking newItems as well as the stored rows is what keeps a survey id
                        // that repeats in masterSurveyIds from being inserted twice.
                        if (!assessmentSurveys.Any(x => x.MasterSurveyId == masterSurveyId && x.MasterAssessmentId == masterAssessmentId) 
                            && !newItems.Any(x => x.MasterSurveyId == masterSurveyId && x.MasterAssessmentId == masterAssessmentId))
                        {
                            newItems.Add(new AssessmentSurvey
                            {
                                MasterAssessmentId = masterAssessmentId,
                                MasterSurveyId = masterSurveyId,
                                CompanyId = SqlUoW.Sessions.CompanyId,
                                UserGroupId = SqlUoW.Sessions.UserGroupId.Value
                            });
                        }
                    }

                    Database.InsertAll(newItems, true);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlAssessmentRepository method AddModuleAssements", ex);
            }
        }

        /// <summary>
        /// Builds an instance DTO in memory; nothing here writes it to the database. The module
        /// content must exist for the current user group and company, and its module must have a
        /// primary attribute, because both results are dereferenced without a null check.
        /// </summary>
        public AssessmentInstanceContentDTO CreateAssessmentInstance(int assessmentId, int moduleContentId)
        {
            var assessmentInstance = new AssessmentInstanceContentDTO
            {
                AssessmentId = assessmentId,
                ModuleContentId = moduleContentId,
                IsDeleted = false,
                Completed = null,
                CompletedByUserId = null,
                CreatedByUserId = SqlUoW.Sessions.UserGroupId.Value,
                LastModifiedByUserId = SqlUoW.Sessions.UserGroupId.Value,
                Created = DateTimeOffset.Now,
                Modified = DateTimeOffset.Now
            };

            // Either lookup returns null when no row matches; only a null Assessment is handled
            // further down.
            assessmentInstance.Assessment = GetByAssessmentId(assessmentId);
            assessmentInstance.ModuleContent = GetModuleContent(moduleContentId);

            var module = SqlUoW.Modules.GetHydratedModule(assessmentInstance.ModuleContent.ModuleId);
            // Only the first attribute flagged IsPrimaryAttribute is used; its id filters the
            // attribute contents to the one that supplies the display name.
            var primaryAttributeId = module.Module.ModuleAttributes.FirstOrDefault(x => x.IsPrimaryAttribute).ModuleAttributeId;

            assessmentInstance.ModuleContent.ModuleAttributeContents =
                assessmentInstance.ModuleContent.ModuleAttributeContents.Where(x => x.ModuleAttributeId == primaryAttributeId)
                    .ToList();

            // This node becomes the single root of the hierarchy;
            // LoadAssessmentInstanceModuleContentHierarchy always reaches it through
            // ModuleContentChildren.First().
            assessmentInstance.ModuleContentChildren.Add(new ModuleModuleAssessmentHierarchyDTO
            {
                ModuleContentId = assessmentInstance.ModuleContentId,
                ModuleId = assessmentInstance.ModuleContent.ModuleId,
                DisplayName = SqlUoW.Admins.GetPrimaryModuleAttributeContentValue(module, assessmentInstance.ModuleContent)
            });

            // The tree is only expanded when the assessment was found and defines at least one
            // module link; otherwise the instance holds just the root node.
            if (assessmentInstance.Assessment != null && assessmentInstance.Assessment.Assessment.ModuleModuleAssessments.Any())
                LoadAssessmentInstanceModuleContentHierarchy(ref assessmentInstance);

            return assessmentInstance;
        }

        /// <summary>
        /// Uses the assessment's first ModuleModuleAssessment as the definition root, tags the root
        /// node with it, and for each child definition attaches the content linked to the
        /// instance's module content, recursing into deeper definition levels.
        /// </summary>
        private void LoadAssessmentInstanceModuleContentHierarchy(ref AssessmentInstanceContentDTO assessmentInstance)
        {
            var rootModuleModuleAssessment = assessmentInstance.Assessment.Assessment.ModuleModuleAssessments.First();
            assessmentInstance.ModuleContentChildren.First().ModuleModuleAssessmentId = rootModuleModuleAssessment.ModuleModuleAssessmentId;

            foreach (var moduleModuleAssessmentChild in rootModuleModuleAssessment.ModuleModuleAssessmentChildren)
            {
                // Each returned link joins two module contents, and the instance's content can sit
                // on either side, which is why the other id is picked below.
                var moduleContentModuleContents = SqlUoW.ModuleContentModuleContents.GetRelated(assessmentInstance.ModuleContentId, moduleModuleAssessmentChild.ModuleModuleId.Value);

                if (moduleContentModuleContents.Any())
                {
                    foreach (var moduleContentModuleContent in moduleContentModuleContents)
                    {
                        // For example, a link with Left 10 and Right 22, seen from content 10,
                        // yields 22; seen from content 22, it yields 10.
                        var relatedModuleContentId =
                            moduleContentModuleContent.LeftModuleContentId == assessmentInstance.ModuleContentId
                            ? moduleContentModuleContent.RightModuleContentId
                            : moduleContentModuleContent.LeftModuleContentId;

                        // Skips content already attached under the root, so several links to the
                        // same content add only one node.
                        if (
                            !assessmentInstance.ModuleContentChildren.First().ModuleContentChildren.Any(
                                c => c.ModuleContentId == relatedModuleContentId))
                        {
                            var moduleContent = SqlUoW.ModuleContents.GetByModuleContentId(relatedModuleContentId);

                            // Links whose content row no longer exists for this user group and
                            // company are silently dropped.
                            if (moduleContent != null)
                            {
                                var module = SqlUoW.Modules.GetHydratedModule(moduleContent.ModuleId);

                                var child = new ModuleModuleAssessmentHierarchyAltDTO
                                {
                                    ModuleContentId = moduleContent.ModuleContentId,
                                    ModuleId = moduleContent.ModuleId,
                                    ModuleModuleId = moduleModuleAssessmentChild.ModuleModuleId,
                                    ModuleModuleAssessmentId =
                                        moduleModuleAssessmentChild.ModuleModuleAssessmentId,
                                    DisplayName =
                                        SqlUoW.Admins.GetPrimaryModuleAttributeContentValue(module,
                                            JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(
                                                moduleContent.Data))
                                };

                                // The child is an Alt DTO, so this resolves to the overload that
                                // takes ModuleModuleAssessmentHierarchyAltDTO; that overload
                                // creates plain hierarchy nodes and calls the other overload, so
                                // the two node types alternate by depth.
                                LoadRelatedModuleContent(ref assessmentInstance, child,
                                    assessmentInstance.ModuleContentId, moduleModuleAssessmentChild);

                                assessmentInstance.ModuleContentChildren.First().ModuleContentChildren.Add(child);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expands one Alt node: for each child definition, finds content linked to the node's
        /// content and adds it as a plain hierarchy node, then recurses one definition level
        /// deeper. Recursion ends when a definition has no ModuleModuleAssessmentChildren, since
        /// each call descends one level of that tree.
        /// </summary>
        private void LoadRelatedModuleContent(ref AssessmentInstanceContentDTO assessmentInstance,
            ModuleModuleAssessmentHierarchyAltDTO root, int parentModuleContentId,
            ModuleModuleAssessmentAltDTO moduleModuleAssessment)
        {
            foreach (var childModuleModuleAssessment in moduleModuleAssessment.ModuleModuleAssessmentChildren)
            {
                var moduleContentModuleContents =
                    SqlUoW.ModuleContentModuleContents.GetRelated(root.ModuleContentId,
                        childModuleModuleAssessment.ModuleModuleId.Value);

                if (moduleContentModuleContents.Any())
                {
                    foreach (var moduleContentModuleContent in moduleContentModuleContents)
                    {
                        var relatedModuleContentId =
                            moduleContentModuleContent.LeftModuleContentId == root.ModuleContentId
                            ? moduleContentModuleContent.RightModuleContentId
                            : moduleContentModuleContent.LeftModuleContentId;

                        // Besides duplicate children, this excludes the content the node was
                        // reached from, so a link back to the parent does not re-add it as its own
                        // grandchild.
                        if (
                            !root.ModuleContentChildren.Any(
                                c => c.ModuleContentId == relatedModuleContentId) &&
                            relatedModuleContentId != parentModuleContentId)
                        {
                            var moduleContent = SqlUoW.ModuleContents.GetByModuleContentId(relatedModuleContentId);
                            if (moduleContent == null)
                                continue;
                            var module = SqlUoW.Modules.GetHydratedModule(moduleContent.ModuleId);

                            var child = new ModuleModuleAssessmentHierarchyDTO
                            {
                                ModuleContentId = relatedModuleContentId,
                                ModuleId = moduleContent.ModuleId,
                                ModuleModuleId = moduleContentModuleContent.ModuleModuleId,
                                ModuleModuleAssessmentId =
                                    childModuleModuleAssessment.ModuleModuleAssessmentId,
                                DisplayName =
                                    SqlUoW.Admins.GetPrimaryModuleAttributeContentValue(module,
                                        JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(moduleContent.Data))
                            };

                            // The child is filled before it is attached, so its whole subtree is
                            // loaded before it appears under root.
                            LoadRelatedModuleContent(ref assessmentInstance, child, root.ModuleContentId,
                                childModuleModuleAssessment);

                            // Repeats the duplicate check made before the recursive call; the
                            // recursion fills only the child, so root is unchanged by it.
                            if (!root.ModuleContentChildren.Any(c => c.ModuleContentId == child.ModuleContentId))
                            {
                                root.ModuleContentChildren.Add(child);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the other overload for plain hierarchy nodes: it adds Alt nodes as children
        /// and hands each back to the Alt overload, using the same parent exclusion and duplicate
        /// rules but without a second duplicate check before adding.
        /// </summary>
        private void LoadRelatedModuleContent(ref AssessmentInstanceContentDTO assessmentInstance,
            ModuleModuleAssessmentHierarchyDTO root, int parentModuleContentId,
            ModuleModuleAssessmentDTO moduleModuleAssessment)
        {
            foreach (var childModuleModuleAssessment in moduleModuleAssessment.ModuleModuleAssessmentChildren)
            {
                var moduleContentModuleContents =
                    SqlUoW.ModuleContentModuleContents.GetRelated(root.ModuleContentId,
                        childModuleModuleAssessment.ModuleModuleId.Value);

                if (moduleContentModuleContents.Any())
                {
                    foreach (var moduleContentModuleContent in moduleContentModuleContents)
                    {
                        var relatedModuleContentId =
                            moduleContentModuleContent.LeftModuleContentId == root.ModuleContentId
                            ? moduleContentModuleContent.RightModuleContentId
                            : moduleContentModuleContent.LeftModuleContentId;

                        if (
                            !root.ModuleContentChildren.Any(
                                c => c.ModuleContentId == relatedModuleContentId) &&
                            relatedModuleContentId != parentModuleContentId)
                        {
                            var moduleContent = SqlUoW.ModuleContents.GetByModuleContentId(relatedModuleContentId);
                            if (moduleContent == null)
                                continue;
                            var module = SqlUoW.Modules.GetHydratedModule(moduleContent.ModuleId);

                            var child = new ModuleModuleAssessmentHierarchyAltDTO
                            {
                                ModuleContentId = relatedModuleContentId,
                                ModuleId = moduleContent.ModuleId,
                                ModuleModuleId = moduleContentModuleContent.ModuleModuleId,
                                ModuleModuleAssessmentId =
                                    childModuleModuleAssessment.ModuleModuleAssessmentId,
                                DisplayName =
                                    SqlUoW.Admins.GetPrimaryModuleAttributeContentValue(module,
                                        JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(moduleContent.Data))
                            };

                            LoadRelatedModuleContent(ref assessmentInstance, child,
                                root.ModuleContentId,
                                childModuleModuleAssessment);

                            root.ModuleContentChildren.Add(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the deserialized Data JSON of the matching ModuleContent row, or null when no
        /// row matches for this user group and company.
        /// </summary>
        private ModuleContentHydratedDTO GetModuleContent(int moduleContentId)
        {
            lock (locker)
            {
                var moduleContent = Database.Query<ModuleContent>(string.Format(
                    "select * from ModuleContent where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}",
                    moduleContentId, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).FirstOrDefault();

                if (moduleContent != null)
                    return JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(moduleContent.Data);
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns the AssessmentFullDTO that AddAssessments serialized into Data, or null when the
        /// id has no row for this user group and company.
        /// </summary>
        private AssessmentFullDTO GetByAssessmentId(int assessmentId)
        {
            lock (locker)
            {
                var assessment = Database.Query<Assessment>(string.Format("select * from Assessment where UserGroupId = {0} and CompanyId = {1} and AssessmentId = {2}",
                    SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId, assessmentId)).FirstOrDefault();

                if(assessment != null)
                    return JsonConvert.DeserializeObject<AssessmentFullDTO>(assessment.Data);
                else
                    return null;
            }
        }

        /// <summary>
        /// Full list of stored survey links for the session, used as the in-memory lookup for
        /// duplicate checks.
        /// </summary>
        private List<AssessmentSurvey> GetAssessmentSurveyForUser()
        {
            lock (locker)
            {
                return
                    Database.Query<AssessmentSurvey>(
                        string.Format("select * from AssessmentSurvey where UserGroupId = {0} and CompanyId = {1}",
                            SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();
            }
        }

        /// <summary>
        /// Full list of module links for the session, searched in memory by AddModuleAssements.
        /// </summary>
        private List<ModuleAssessment> GetModuleAssessmentsForUser()
        {
            lock (locker)
            {
                return
                        Database.Query<ModuleAssessment>(
                            string.Format("select * from ModuleAssessment where UserGroupId = {0} and CompanyId = {1}",
                            SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();
            }
        }

        /// <summary>
        /// Full list of assessments for the session, joined in memory against the incoming DTOs by
        /// AddAssessments.
        /// </summary>
        private List<Assessment> GetAssessmentsForUser()
        {
            lock (locker)
            {
                return
                        Database.Query<Assessment>(
                            string.Format("select * from Assessment where UserGroupId = {0} and CompanyId = {1}",
                            SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();
            }
        }
    }
}

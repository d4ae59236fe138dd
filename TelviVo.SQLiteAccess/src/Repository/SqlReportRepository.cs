using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.Enum;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using Report = TelviVo.SQLiteAccess.Tables.Report;

namespace TelviVo.SQLiteAccess.Repository
{
    /// <summary>
    /// SQLite thread safe database methods for Report related tasks.
    /// </summary>
    public class SqlReportRepository : SQLiteDatabaseBase, ISqlReportRepository
    {
        #region Lock Object

        /// <summary>
        /// Lock object to make sqlite database access thread safe
        /// </summary>
        private static object locker = DatabaseLocker;

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the module content request which contains a filter for the report
        /// and the report setting.
        /// </summary>
        /// <param name="requests">Module Content requests with updated filter to be added to the DB.</param>
        public void AddModuleContentRequest(List<ModuleContentSearchRequest> requests)
        {
            // The lock is static, so it serializes every instance of this repository. Monitor
            // locks are reentrant, so the nested lock in GetRequests is taken without deadlock.
            lock (locker)
            {
                // Any failure is logged and swallowed, so callers get no signal that nothing or
                // only part was saved.
                try
                {
                    // get all module contents
                    var moduleContentRequests = GetRequests("ModuleContent");

                    //  Items to update
                    var update = requests.Join(moduleContentRequests,
                        r => r.Filter.ModuleId,
                        c => (int?)c.ModuleId,
                        (r, c) =>
                        {
                            // The existing row is changed in place and returned, so UpdateAll
                            // writes back rows that already carry their keys. If two requests
                            // share a ModuleId, the same row appears twice and the later request's
                            // data wins.
                            c.Data = JsonConvert.SerializeObject(r);
                            return c;
                        }).ToList();

                    // Find items not in db                    
                    var add = (from x in requests
                               where !update.Select(y => y.ModuleId).Contains(x.Filter.ModuleId.Value)
                               select new Report()
                               {
                                   // A request whose Filter.ModuleId is null never joins, and its
                                   // .Value throws here. That happens while the list is built,
                                   // before InsertAll, so nothing is written on this call.
                                   UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                                   CompanyId = SqlUoW.Sessions.CompanyId,
                                   ModuleId = x.Filter.ModuleId.Value,
                                   Type = "ModuleContent",
                                   Data = JsonConvert.SerializeObject(x)
                               }).ToList();

                    // Inserts run before updates, and each call can fail on its own. If UpdateAll
                    // throws, the rows inserted here stay in place.
                    Database.InsertAll(add);
                    Database.UpdateAll(update);
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlReportRepository method AddModuleContentRequest", e);
                }
            }
        }

        /// <summary>
        /// Adds the geo report request which contains all the filters for all geo reports.
        /// </summary>
        /// <param name="reports">Geo type reports to be added to the DB.</param>
        public void AddGeoRequest(List<ReportDTO> reports)
        {
            // This is the same static lock as the other methods, so geo writes never interleave
            // with module content writes.
            lock (locker)
            {
                try
                {
                    // Each report is saved before the next one is read. If a later report throws,
                    // the earlier ones stay saved and the rest are skipped.
                    foreach (var report in reports)
                    {
                        // An existing row is matched on user group, company, report and module
                        // together. The row type is not checked, so a row of another type with the
                        // same keys is overwritten.
                        var item = Database.Query<Report>(
                            "select * from report where UserGroupId = ? and CompanyId = ? and ReportId = ? and ModuleId = ?",
                            SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId,
                            report.ReportId, report.ModuleId).FirstOrDefault();

                        if (item != null)
                        {
                            item.Data = JsonConvert.SerializeObject(report);
                            this.Update(item);
                        }
                        else
                        {
                            // The .Value calls throw when the session user group or the report
                            // module id is null. The catch below then ends the loop.
                            this.Add(new Report()
                            {
                                CompanyId = SqlUoW.Sessions.CompanyId,
                                ModuleId = report.ModuleId.Value,
                                ReportId = report.ReportId,
                                Type = "Geo",
                                UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                                Data = JsonConvert.SerializeObject(report)
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlReportRepository method AddGeoRequest", e);
                }
            }
        }

        /// <summary>
        /// Gets the geo report for the module id.
        /// </summary>
        /// <param name="moduleId">The module id.</param>
        /// <returns>Report for this module id</returns>
        public ReportDTO GetGeoReportForModuleId(int moduleId)
        {
            lock (locker)
            {
                try
                {
                    // get setting which contains the Report Id for All Places Near Me
                    var setting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Places Near Me Report");

                    // A missing "Places Near Me Report" setting means no geo report, and the
                    // method returns null.
                    if (setting != null)
                    {
                        // Get report from database with the report id
                        var report = Database.Query<Report>(
                            "select * from Report where UserGroupId = ? and CompanyId = ? and ModuleId = ? and ReportId = ?",
                            SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, moduleId, setting.Value).FirstOrDefault();

                        // If report is the right type return the filter.
                        if (report != null && report.Type == "Geo")
                        {
                            // The type is checked after the query, so a non-Geo row under the
                            // configured report id also gives null.
                            return JsonConvert.DeserializeObject<ReportDTO>(report.Data);
                        }
                    }
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlReportRepository method GetGeoReportForModuleId", e);
                }

                // if not found return null
                return null;
            }
        }

        /// <summary>
        /// Gets the module content report for the module id.
        /// </summary>
        /// <param name="moduleId">The module id.</param>
        /// <returns>Report for this module id</returns>
        public ModuleContentSearchRequest GetModuleContentReportForModuleId(int moduleId)
        {
            lock (locker)
            {
                try
                {
                    // If several ModuleContent rows exist for one module, only the first one
                    // returned is used.
                    var query = "select * from Report where UserGroupId = ? and CompanyId = ? and ModuleId = ? and Type = 'ModuleContent'";
                    // Get report from database
                    var report = Database.Query<Report>(query,
                            SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, moduleId).FirstOrDefault();
                    // If report is the right type return the filter.
                    if (report != null)
                    {
                        return JsonConvert.DeserializeObject<ModuleContentSearchRequest>(report.Data);
                    }
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlReportRepository method GetModuleContentReportForModuleId", e);
                }

                // if not found return null
                return null;
            }
        }

        /// <summary>
        /// Gets the requests.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>If found the list of request else empty list.</returns>
        private List<Report> GetRequests(string type)
        {
            lock (locker)
            {
                // The nullable session user group is bound as is. When it is null, the comparison
                // matches no rows and the result is an empty list.
                return Database.Query<Report>(
                    "select * from Report where UserGroupId = ? and CompanyId = ? and Type = ?",
                    SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, type).ToList();
            }
        }

        /// <summary>
        /// Gets the places near me request.
        /// </summary>
        public ModuleContentSearchRequest GetPlacesNearMeRequest()
        {
            // Unlike the other public methods, this one has no try/catch, so query or JSON errors
            // reach the caller.
            lock(locker)
            {
                var setting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Places Near Me Report");
                // Get report for this module where report is place near me
                if (setting != null)
                {
                    // The row type is not filtered here. GetFilter below still reads the data as a
                    // ReportDTO.
                    var report = Database.Query<Report>(
                        "select * from Report where UserGroupId = ? and CompanyId = ? and ReportId = ?",
                            SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, setting.Value).FirstOrDefault();

                    if (report != null)
                    {
                        // The location display field and the sort field both come from the first
                        // Location attribute, so results are sorted by the same field that is
                        // displayed. A missing primary attribute leaves a null entry in
                        // DisplayFields.
                        var attributes = SqlUoW.Modules.GetAllModuleAttributes(report.ModuleId);
                        // display primary attribute
                        var primaryAttribute = attributes == null ? null : (from x in attributes where x.IsPrimaryAttribute select new DisplayFieldDTO() {ModuleAttributeId = x.ModuleAttributeId}).FirstOrDefault();
                        // display location attribute with coordinates
                        var locationAttribute = attributes == null ? null : (from x in attributes where x.FieldTypeId == (int)FieldType.Geography select new DisplayFieldDTO() { ModuleAttributeId = x.ModuleAttributeId }).FirstOrDefault();
                        // sort location attribute with coordinates
                        var sortAttribute = attributes == null ? null : (from x in attributes where x.FieldTypeId == (int)FieldType.Geography select new SortAttributeDTO() {ModuleAttributeId = x.ModuleAttributeId}).FirstOrDefault();
                        
                        // filter for pulling all report
                        if (locationAttribute != null && sortAttribute != null)
                        {
                            // A single page of up to 1000 rows is requested, so places beyond the
                            // first 1000 are not returned.
                            return new ModuleContentSearchRequest()
                            {
                                Page = 1,
                                PageSize = 1000,
                                DisplayFields = new List<DisplayFieldDTO>() { primaryAttribute, locationAttribute },
                                SortAttributes = new List<SortAttributeDTO>() { sortAttribute },
                                SortDescending = false,
                                Filter = GetFilter(report),
                                SortFieldType = FieldType.Geography
                            };
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="report">The report.</param>
        public FilterDTO GetFilter(Report report)
        {
            lock (locker)
            {
                // Data holding the JSON literal "null" deserializes to null, and reading Filter
                // then throws NullReferenceException.
                return JsonConvert.DeserializeObject<ReportDTO>(report.Data).Filter;
            }
        }

        #endregion
    }
}

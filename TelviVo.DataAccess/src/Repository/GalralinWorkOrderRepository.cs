/*
 * Keeps a local SQLite hierarchy of floors, problem areas, categories and tasks for each customer
 * number, and posts work orders. GetFloors rebuilds a site's cache when none exists, when its
 * DoSync flag is set, or when it was synced 14 or more days ago. BuildGalralin fetches delimited
 * strings from the server and replaces the old site inside a transaction. It then parses each
 * string into rows, using one format when the customer number contains "store" and another format
 * otherwise. The lower-level getters delegate to SQL repositories that are created on first use.
 */
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Repository;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace TelviVo.DataAccess.Repository
{
    public class GalralinWorkOrderRepository : Repository<GalralinSite>, IGalralinWorkOrderRepository
    {
        /// <summary>
        /// Each field is filled lazily by its matching property below, so each repository object
        /// creates one instance of each on first use.
        /// </summary>
        private SqlGalralinFloorRepository _floorRepository;
        private SqlGalralinProblemAreaRepository _problemAreaRepository;
        private SqlGalralinCategoryRepository _categoryRepository;
        private SqlGalralinTaskRepository _taskRepository;

        private SqlGalralinFloorRepository FloorRepository
        {
            get { return _floorRepository ?? (_floorRepository = new SqlGalralinFloorRepository()); }
        }

        private SqlGalralinProblemAreaRepository ProblemAreaRepository
        {
            get { return _problemAreaRepository ?? (_problemAreaRepository = new SqlGalralinProblemAreaRepository()); }
        }

        private SqlGalralinCategoryRepository CategoryRepository
        {
            get { return _categoryRepository ?? (_categoryRepository = new SqlGalralinCategoryRepository()); }
        }

        private SqlGalralinTaskRepository TaskRepository
        {
            get { return _taskRepository ?? (_taskRepository = new SqlGalralinTaskRepository()); }
        }

        public List<GalralinFloor> GetFloors(string customerNumber)
        {
            var galralinSite = SqlUoW.GalralinSites.GetByCustumerNumber(customerNumber);

            // Rebuild test: for example, a site last synced 14 days ago at 09:00 counts as stale
            // from 09:00 today onward.
            if (galralinSite == null || galralinSite.DoSync || galralinSite.LastSyncDate.AddDays(14) <= DateTime.Now)
            {
                if (galralinSite == null)
                {
                    // A new site has Id 0, which is the id queried below if the build then fails.
                    galralinSite = new GalralinSite();
                }

                // we don't have any data for this site OR the data is older than 2 weeks
                var builtSiteId = BuildGalralin(customerNumber);
                // Zero means the build failed, so the cached id is kept and the old floors are
                // still served.
                if (builtSiteId != 0)
                {
                    galralinSite.Id = builtSiteId;
                }
            }

            // Sent on every call with the value true, whether or not a rebuild happened.
            MessagingCenter.Send(this, "GalralinWorkOrderRepository:GetFloors(Build)", true);

            return SqlUoW.GalralinSites.GetFloors(galralinSite.Id);
        }

        public List<GalralinProblemArea> GetProblemAreas(int floorId)
        {
            return ProblemAreaRepository.GetProblemAreas(floorId);
        }

        public List<GalralinCategory> GetCategories(int problemAreaId)
        {
            return CategoryRepository.GetCategories(problemAreaId);
        }

        public List<GalralinTask> GetTasks(int categoryId, bool isRetail)
        {
            return TaskRepository.GetTasks(categoryId, isRetail);
        }

        /// <summary>
        /// Blocks on the POST through .Result. On a success status with content, it returns the
        /// server's value as the response text. Any other status gives a fixed failure message, and
        /// exceptions are not caught here.
        /// </summary>
        public GalralinResponseDTO SendWorkorder(WorkOrderDTO workorder)
        {
            string url = SqlUoW.Sessions.CompanyURL + Resources.SendWorkOrderURL;
            StringContent content = new StringContent(JsonConvert.SerializeObject(workorder), Encoding.UTF8, Resources.MediaTypeJson);
            HttpResponseMessage response = GetClient().PostAsync(url, content).Result;

            if (response.IsSuccessStatusCode && response.Content != null)
            {
                string body = response.Content.ReadAsStringAsync().Result;
                var workorderResponse = JsonConvert.DeserializeObject<WorkOrderResponseDTO>(body);

                return new GalralinResponseDTO
                {
                    Response = workorderResponse.value,
                    IsSuccessful = true
                };
            }

            return new GalralinResponseDTO
            {
                Response = "Failed to send workorder",
                IsSuccessful = false
            };
        }

        /// <summary>
        /// Builds the galralin tables based on data we have
        /// </summary>
        private int BuildGalralin(string customerNumber)
        {
            try
            {
                // The transaction is opened before the fetch so that deleting the old site and
                // adding the new rows are grouped together.
                SqlUoW.GalralinSites.BeginTransaction();
                var data = GetGalralinInfo(customerNumber);
                var existingSite = SqlUoW.GalralinSites.GetByCustumerNumber(customerNumber);
                if (existingSite != null)
                {
                    // An empty result, such as when offline, keeps the cached rows instead of
                    // deleting them.
                    if (data.Count == 0)
                    {
                        return existingSite.Id;
                    }

                    SqlUoW.GalralinSites.Delete(customerNumber);
                }

                // The new site id becomes the parent of every floor added below.
                var siteId = SqlUoW.GalralinSites.AddSite(customerNumber);
                // Lower-casing lets "Store", "STORE" and "store" all select the retail format.
                if (customerNumber.ToLower().Contains("store"))
                {
                    //store numbers
                    BuildRetailData(data, siteId);
                }
                else
                {
                    //comtech
                    BuildComTechData(data, siteId);
                }

                // When offline or when the lookup fails, the data is empty and, if no site was
                // cached yet, a site with no floors is still saved and returned.
                return siteId;
            }
            catch (Exception e)
            {
                // After an error, the work is rolled back, the error is logged, and 0 is returned
                // so GetFloors keeps its previous id. A malformed string whose split index is
                // missing also ends up here.
                SqlUoW.GalralinSites.RollbackTransaction();
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Error building Corrige Tables ",
                    Ex = e
                });

                return 0;
            }
            finally
            {
                // The commit runs on every exit, including the early return and the catch.
                SqlUoW.GalralinSites.CommitTransaction();
            }
        }

        /// <summary>
        /// Each retail string has the form "floor &gt; area | prefix-category | task". For example,
        /// "Level 1 &gt; Restroom | 12-Plumbing | Leaking tap" gives floor "Level 1", area
        /// "Restroom", category "Plumbing" and task "Leaking tap". A category with no '-' is used
        /// whole, and "A-B-C" yields "B".
        /// </summary>
        private void BuildRetailData(List<string> data, int siteId)
        {
            foreach (var info in data)
            {
                var floorName = info.Split('>')[0];
                var floorId = FloorRepository.AddFloor(siteId, floorName.Trim());

                var areaInfo = info.Split('>')[1].Split('|');
                var areaName = areaInfo[0];
                var areaId = ProblemAreaRepository.AddProblemArea(floorId, areaName.Trim());

                var categoryName = areaInfo[1].Split('-');
                var categoryId = CategoryRepository.AddCategory(areaId, categoryName.Length == 1 ? categoryName[0].Trim() : categoryName[1].Trim());

                var taskName = areaInfo[2];
                TaskRepository.AddTask(categoryId, taskName.Trim(), true);
            }
        }

        /// <summary>
        /// Each non-retail string has the form "floor | prefix-area | task", with no category
        /// level. For example, "Basement | 3-Electrical | Replace bulb" gives floor "Basement",
        /// area "Electrical" and task "Replace bulb". The area id is passed to AddTask where the
        /// retail path passes a category id, and the task is flagged as not retail.
        /// </summary>
        private void BuildComTechData(List<string> data, int siteId)
        {
            foreach (var info in data)
            {
                var verticalBarParts = info.Split('|');
                var floorName = verticalBarParts[0];
                var floorId = FloorRepository.AddFloor(siteId, floorName.Trim());

                var categoryInformation = verticalBarParts[1].Split('-');
                string areaName = categoryInformation.Length == 1 ? categoryInformation[0].Trim() : categoryInformation[1].Trim();
                var areaId = ProblemAreaRepository.AddProblemArea(floorId, areaName);

                var taskName = verticalBarParts[2];
                TaskRepository.AddTask(areaId, taskName.Trim(), false);
            }
        }

        /// <summary>
        /// Returns the server's list of strings, or an empty list when offline or when the response
        /// is not a success.
        /// </summary>
        private List<string> GetGalralinInfo(string customerNumber)
        {
            if (this.UoW.Admins.ConnectedToNetwork())
            {
                string url = SqlUoW.Sessions.CompanyURL + Properties.Resources.LookupTasksByCustomerNumberURL;
                // The request body is serialized as {"CustomerNumber": "..."}.
                StringContent content = new StringContent(JsonConvert.SerializeObject(new { CustomerNumber = customerNumber }), Encoding.UTF8, Resources.MediaTypeJson);
                HttpResponseMessage response = GetClient().PostAsync(url, content).Result;

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    string body = response.Content.ReadAsStringAsync().Result;
                    var res = JsonConvert.DeserializeObject<LookupTasksByCustomerNumberResults>(body);
                    return res.value;
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// GetFloors treats a site with DoSync set as due for a rebuild on its next call.
        /// </summary>
        public void SetDoSync()
        {
            SqlUoW.GalralinSites.SetDoSync();
        }
    }

    /// <summary>
    /// Matches the server reply, whose value field holds the delimited strings that the Build
    /// methods parse.
    /// </summary>
    public class LookupTasksByCustomerNumberResults { public List<string> value { get; set; } }
}

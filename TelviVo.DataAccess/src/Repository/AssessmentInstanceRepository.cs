/*
 * Reads and writes assessment instances against the company server when the device reports a
 * network connection, and keeps a local SQLite copy whose Data column holds the serialized content
 * DTO. GetHydratedAssessmentInstance is the shared step that links a server instance to its local
 * row: creation, completion and the upload pass all route through it. The upload pass creates each
 * local-only instance on the server, stamps the new server id into the local row, uploads that
 * instance's survey instances, completes it if needed and then clears its sync flag. Offline,
 * reads fall back to the local tables. Failures are logged; the creation, lookup and paging
 * methods return null, while loading and completion rethrow.
 */
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Repository
{
	/// <summary>
	/// UoW reaches the network-facing repositories, logging and the connectivity check; SqlUoW
	/// reaches the local tables and session values such as CompanyURL, CompanyId and UserGroupId.
	/// </summary>
	public class AssessmentInstanceRepository : Repository<AssessmentInstanceDTO>, IAssessmentInstanceRepository
	{
		/// <summary>
		/// Returns null when assessmentId is not positive, when offline, when the POST fails or
		/// yields no entity, or on any exception; otherwise returns the hydrated content for the
		/// new server instance.
		/// </summary>
		public async Task<AssessmentInstanceContentDTO> CreateNewAssessmentInstance(int assessmentId, int moduleContentId, int localAssessmentInstanceId = 0,
            DateTimeOffset? completed = null)
		{
			AssessmentInstanceContentDTO assessmentInstance = null;
			try
			{
				if (assessmentId > 0 && UoW.Admins.ConnectedToNetwork())
				{
					AssessmentInstanceDTO assessmentInstanceDTA;
					// With a completion time, the instance is posted already completed, with the
					// session's UserGroupId as the completing user; without one, only the two ids
					// are sent.
					if (completed != null)
					{
						assessmentInstanceDTA = new AssessmentInstanceDTO
						{
							AssessmentId = assessmentId,
							ModuleContentId = moduleContentId,
							Completed = completed.Value,
							CompletedByUserId = SqlUoW.Sessions.UserGroupId
						};
					}
					else
					{
						assessmentInstanceDTA = new AssessmentInstanceDTO
						{
							AssessmentId = assessmentId,
							ModuleContentId = moduleContentId
						};
					}
					var url = SqlUoW.Sessions.CompanyURL + @"/api/odata/AssessmentInstances";
					var content = new StringContent(JsonConvert.SerializeObject(assessmentInstanceDTA), Encoding.UTF8, Resources.MediaTypeJson);
					var reqResult = await GetClient().PostAsync(url, content);

					if (reqResult.IsSuccessStatusCode && reqResult.Content != null)
					{
						// Only AssessmentInstanceId is read from the echoed entity; it keys the
						// hydration below.
						assessmentInstanceDTA = JsonConvert.DeserializeObject<AssessmentInstanceDTO>(await reqResult.Content.ReadAsStringAsync());
						if (assessmentInstanceDTA != null)
						{
							// Passing the local id matters to the upload pass. For example, local
							// row 7 with DoSync set and new server id 42 gives
							// GetHydratedAssessmentInstance(42, 7), which skips the server fetch
							// and writes 42 into row 7 and its Data rather than inserting a second
							// row.
							assessmentInstance = await GetHydratedAssessmentInstance(assessmentInstanceDTA.AssessmentInstanceId, localAssessmentInstanceId);
						}
					}
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstance Repository method CreateNewAssessmentInstance.", Ex = ex });
				assessmentInstance = null;
			}
			return assessmentInstance;
		}

        /// <summary>
        /// Prefers server content, fetched and cached locally. Falls back to the local row's Data
        /// when the fetch is skipped, fails, throws or yields nothing. Returns null when neither
        /// source gives content.
        /// </summary>
        public async Task<AssessmentInstanceContentDTO> GetHydratedAssessmentInstance(int assessmentInstanceId, int localAssessmentInstanceId = 0)
        {
            AssessmentInstanceContentDTO assessmentInstanceDTO = null;
            // Without a local id, a server instance this device already keeps is found by its server id.
            var dbAssessmentInstance = SqlUoW.AssessmentInstances.GetById<AssessmentInstance>(localAssessmentInstanceId)
                ?? (assessmentInstanceId > 0 ? SqlUoW.AssessmentInstances.GetByAssessmentInstanceId(assessmentInstanceId) : null);
            // if we have a local assessment instance still waiting to sync, use the local copy
            if (!(localAssessmentInstanceId > 0 && dbAssessmentInstance?.DoSync == true) && UoW.Admins.ConnectedToNetwork())
            {
                try
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetAssessmentInstanceSummaryURL, assessmentInstanceId);
                    var reqResult = await GetClient().GetAsync(url);
                    if (reqResult.IsSuccessStatusCode && reqResult.Content != null)
                    {
                        var result = await reqResult.Content.ReadAsStringAsync();
                        assessmentInstanceDTO = JsonConvert.DeserializeObject<AssessmentInstanceContentDTO>(result);
                        if (assessmentInstanceDTO != null)
                        {
                            // Only a first server fetch inserts a row; it holds nothing to send,
                            // and later fetches only refresh Data on the existing row.
                            if (dbAssessmentInstance == null)
                            {
                                dbAssessmentInstance = new AssessmentInstance()
                                {
                                    AssessmentId = assessmentInstanceDTO.AssessmentId,
                                    AssessmentInstanceId = assessmentInstanceDTO.AssessmentInstanceId,
                                    CompanyId = SqlUoW.Sessions.CompanyId,
                                    Completed = assessmentInstanceDTO.Completed,
                                    CompletedByUserId = assessmentInstanceDTO.CompletedByUserId,
                                    DoSync = false,
                                    IsDeleted = false,
                                    LastModifiedByUserId = assessmentInstanceDTO.LastModifiedByUserId,
                                    ModifiedDate = assessmentInstanceDTO.Modified,
                                    ModuleContentId = assessmentInstanceDTO.ModuleContentId,
                                    UserGroupId = (int)SqlUoW.Sessions.UserGroupId
                                };
                                // Add returns the new row id, which is stored so the Update below
                                // writes to this row instead of adding another.
                                dbAssessmentInstance.Id = SqlUoW.AssessmentInstances.Add(dbAssessmentInstance);
                            }
                            // Only Data is refreshed on an existing row; its Completed,
                            // ModifiedDate and other columns are left as they were.
                            dbAssessmentInstance.Data = JsonConvert.SerializeObject(assessmentInstanceDTO);
                            SqlUoW.AssessmentInstances.Update(dbAssessmentInstance);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstance Repository method GetHydratedAssessmentInstance.", Ex = ex });
                    assessmentInstanceDTO = null;
                }
            }

            // The fallback stamps the requested server id into both the row column and the id
            // inside Data, so a row created offline with id 0 carries the server id from then on.
            if (assessmentInstanceDTO == null && dbAssessmentInstance != null)
            {
                dbAssessmentInstance.AssessmentInstanceId = assessmentInstanceId;
                SqlUoW.AssessmentInstances.Update(dbAssessmentInstance);
                assessmentInstanceDTO = dbAssessmentInstance != null ? JsonConvert.DeserializeObject<AssessmentInstanceContentDTO>(dbAssessmentInstance.Data) : null;
                assessmentInstanceDTO.AssessmentInstanceId = dbAssessmentInstance.AssessmentInstanceId= assessmentInstanceId;
                dbAssessmentInstance.Data = JsonConvert.SerializeObject(assessmentInstanceDTO);
                SqlUoW.AssessmentInstances.Update(dbAssessmentInstance);
            }
            return assessmentInstanceDTO;
        }

		/// <summary>
		/// Asks the server for a blank instance of the latest published version of the master
		/// assessment. If that yields nothing, it builds one from the local assessment tables. No
		/// local row is written here. Any exception gives null.
		/// </summary>
		public async Task<AssessmentInstanceContentDTO> GetNewAssessmentInstanceContentDto(int masterAssessmentId, int moduleContentId)
		{
			AssessmentInstanceContentDTO assessmentInstance = null;
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					// Get the MostRecentPublishedAssessmentId
					var assessmentId = await UoW.Assessments.GetMostRecentPublishedAssessmentId(masterAssessmentId);

					// A non-positive published id skips the request, so the local build below
					// supplies the result.
					if (assessmentId > 0)
					{
						// Create the request url
						string url = $"{SqlUoW.Sessions.CompanyURL}{string.Format(Resources.CreateAssessmentInstanceURL, assessmentId, moduleContentId)}";

						// Make the request
						var reqResult = await GetClient().GetAsync(url);
						if (reqResult.IsSuccessStatusCode && reqResult.Content != null)
						{
							var result = await reqResult.Content.ReadAsStringAsync();
							assessmentInstance = JsonConvert.DeserializeObject<AssessmentInstanceContentDTO>(result);
						}
					}
				}
				// Covers both offline use and every online path that produced no content.
				if (assessmentInstance == null)
				{
					var assessmentId = SqlUoW.Assessments.GetMostRecentPublishedAssessmentId(masterAssessmentId);
					assessmentInstance = SqlUoW.Assessments.CreateAssessmentInstance(assessmentId, moduleContentId);
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Assessment Repository method GetMostRecentPublishedHydratedAssessment.", Ex = ex });
				assessmentInstance = null;
			}
			return assessmentInstance;
		}

        /// <summary>
        /// Online results come from the server's page endpoint with the literal text "null" as its
        /// last format argument; offline results come from the local page query with the same
        /// paging values.
        /// </summary>
        public async Task<List<AssessmentInstancesByPageMobileDTO>> GetAssessmentInstancesByPage(int masterAssessmentId, int moduleContentId, int pageNumber, int pageSize, bool returnLastCompletedAndActiveInstancesOnly = false)
		{
			List<AssessmentInstancesByPageMobileDTO> assessmentInstances = null;
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					string url = $"{SqlUoW.Sessions.CompanyURL}{string.Format(Resources.GetAssessmentInstanceByPageURL, masterAssessmentId, moduleContentId, pageNumber, pageSize,"null")}";
					var reqResult = await GetClient().GetAsync(url);
					if (reqResult.IsSuccessStatusCode && reqResult.Content != null)
					{
						var result = await reqResult.Content.ReadAsStringAsync();
						// A response without a value array gives a null list, not an empty one.
						assessmentInstances = JsonConvert.DeserializeObject<AssessmentInstancesByPageReturnValue>(result)?.value?.Select(x => new AssessmentInstancesByPageMobileDTO(x)).ToList();
					}
				}
				else // Local Data
				{
                    assessmentInstances = SqlUoW.AssessmentInstances.GetAssessmentInstanceByPage(masterAssessmentId, moduleContentId, pageNumber, pageSize);
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Assessment Instance Repository method GetAssessmentInstancesByPage.", Ex = ex });
				assessmentInstances = null;
			}
			return assessmentInstances;
		}

        /// <summary>
        /// Online returns the server's list, or null when the response fails or has no value.
        /// Offline returns the local counts directly. Exceptions give null.
        /// </summary>
        public async Task<List<AssessmentNameWithInstanceCountDTO>> GetAssessmentsWithAssessmentInstanceCount(int moduleContentId)
        {
            List<AssessmentNameWithInstanceCountDTO> results = null;
            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    string url = $"{SqlUoW.Sessions.CompanyURL}{string.Format(Resources.GetAssessmentsWithAssessmentInstanceCountURL, moduleContentId)}";
                    var reqResult = await GetClient().GetAsync(url);
                    if (reqResult.IsSuccessStatusCode && reqResult.Content != null)
                    {
                        var result = await reqResult.Content.ReadAsStringAsync();
                        results = JsonConvert.DeserializeObject<AssessmentNameWithInstanceCountReturnValue>(result)?.value;
                    }
                }
                else
                {
                    return SqlUoW.Assessments.GetAssessmentCounts(moduleContentId, false);
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Assessment Instance Repository method GetAssessmentsWithAssessmentInstanceCount.", Ex = ex });
                results = null;
            }
            return results;
        }

        /// <summary>
        /// The sync waits for it, so its survey instances are saved (and no longer marked for sync)
        /// before the completed survey instances are read for their own upload.
        /// </summary>
        public async Task UploadAssessmentInstancesAndAssessmentSurveyInstances()
		{
			// Creation, survey upload and completion all happen before DoSync is cleared. So a row
			// whose creation fails keeps its flag and is retried on the next call.
			var assessmentInstances = SqlUoW.AssessmentInstances.GetForUpload<AssessmentInstance>();
			// Get the assessment Instances and make sure are updated in the SQL Cache
			foreach (var assessmentInstance in assessmentInstances)
			{
				// Only rows never created on the server and tied to a real assessment go through
				// creation; rows that already have a server id go straight to completion.
				if (assessmentInstance.AssessmentInstanceId == 0 && assessmentInstance.AssessmentId > 0)
				{
					// The local Id lets hydration link this row instead of inserting a second one.
					// The nullable Completed is passed through so a completed offline instance is
					// posted already completed.
					var assessmentInstanceDto = await CreateNewAssessmentInstance(assessmentInstance.AssessmentId, assessmentInstance.ModuleContentId, assessmentInstance.Id,
						assessmentInstance.Completed == null ? (DateTimeOffset?)null : (DateTimeOffset)assessmentInstance.Completed);

					if (assessmentInstanceDto != null)
					{
						// Update the SqlCache Assessment instance
						AssessmentInstance dbInstance = SqlUoW.AssessmentInstances.GetById<AssessmentInstance>(assessmentInstance.Id);
						AssessmentInstanceContentDTO hydratedAssessmentInstance =
							JsonConvert.DeserializeObject<AssessmentInstanceContentDTO>(dbInstance.Data);
						hydratedAssessmentInstance.AssessmentInstanceId = assessmentInstanceDto.AssessmentInstanceId;
						dbInstance.DoSync = false;
						dbInstance.Data = JsonConvert.SerializeObject(hydratedAssessmentInstance);
						SqlUoW.AssessmentInstances.Update(dbInstance);

						// Update the assessment instance to the new assessment instance Id so that the SurveyInstances may be updated
						assessmentInstance.AssessmentInstanceId = assessmentInstanceDto.AssessmentInstanceId;
						var surveyInstances =
							SqlUoW.SurveyInstances.GetAllSurveyInstancesForAssessment(assessmentInstance.Id);

						// Upload the SUrveyInstances.
						foreach (var surveyInstance in surveyInstances)
						{
							// Images are sent before each survey instance is saved, one survey
							// instance at a time, and each save is awaited before the next starts.
							UoW.Images.UploadImagesForSurveyInstance(surveyInstance.Id, surveyInstance);
							await UoW.SurveyInstances.SaveSurveyInstanceToServer(surveyInstance.Id, surveyInstance);
						}
					}
					else
					{
						// Not created on the server yet; the row stays flagged for a later pass.
						continue;
					}
				}

				// Complete the Assessment Instance if required
				if (assessmentInstance.Completed != null)
				{
					// Complete blocks on its own request and returns false when offline. An
					// exception from it propagates out of this loop, since nothing here catches
					// it, and leaves the remaining rows unprocessed.
					UoW.AssessmentInstances.Complete(assessmentInstance.AssessmentInstanceId);
				}

				// Turn off Sync
				var syncedInstance = SqlUoW.AssessmentInstances.GetById<AssessmentInstance>(assessmentInstance.Id) ?? assessmentInstance;
				syncedInstance.DoSync = false;
				SqlUoW.AssessmentInstances.Update(syncedInstance);
			}
		}

		/// <summary>
		/// Blocks on the HTTP call. Offline it throws, and every exception is logged and rethrown,
		/// so callers must handle failure. A non-success response returns quietly with nothing
		/// stored.
		/// </summary>
		public void LoadLastCompletedAndActiveAssessmentInstances()
		{
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					// Get all unique master assessment Ids
					List<int> masterAssessmentIds = SqlUoW.Assessments.GetMasterAssessmentIdsForUser();
					List<int> moduleContentIds = SqlUoW.ModuleContents.GetModuleContentForUser().Select(x => x.ModuleContentId).ToList();

					string url = $"{ SqlUoW.Sessions.CompanyURL}{ Resources.GetLastCompletedAndActiveAssessmentInstancesURL}";
					// The body is built by hand from the two integer lists; master ids 3 and 5
					// with module content 8 give {"masterAssessmentIds": [3,5],
					// "moduleContentIds": [8]}.
					var content = new StringContent("{\"masterAssessmentIds\": [" + string.Join(",", masterAssessmentIds) +"], \"moduleContentIds\": [" + string.Join(",", moduleContentIds) + "]}",
                        Encoding.UTF8, Resources.MediaTypeJson);
					var reqResult = GetClient().PostAsync(url, content).Result;

					if (reqResult.IsSuccessStatusCode && reqResult.Content != null)
					{
						var results = reqResult.Content.ReadAsStringAsync().Result;
						// The deserialized value list is handed to the local table in one
						// AddAssessmentInstances call.
						var ret = JsonConvert.DeserializeObject<returnValue>(results).value;
                        SqlUoW.AssessmentInstances.AddAssessmentInstances(ret);
					}
				}
				else
					throw new Exception("No Network Connection");
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstanceRepository:LoadLastCompletedAndActiveAssessmentInstances Method.", Ex = ex });
				throw;
			}
		}

		/// <summary>
		/// Returns true only when online and the server accepts the completion. The request asks
		/// for no emailed PDF or XLS, no images and no scores.
		/// </summary>
		public bool Complete(int assessmentInstanceId)
		{
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					// create the url
					var url = $"{SqlUoW.Sessions.CompanyURL}{string.Format(Resources.CompleteAssessmentInstanceURL, assessmentInstanceId)}";

					// create the payload
					var content = new StringContent(JsonConvert.SerializeObject(new CompleteAssessmentInstanceDTO
					{
						EmailPDF = false,
						EmailXLS = false,
						Images = false,
						Recipients = null,
						Scores = false,
						Subject = null
					}), Encoding.UTF8, Resources.MediaTypeJson);

					// Execute it
					var reqResult = GetClient().PostAsync(url, content).Result;

					// If successfully completed 
					if (reqResult.IsSuccessStatusCode) 
					{
						// Update the local cache
						var ret = SqlUoW.AssessmentInstances.GetByAssessmentInstanceId(assessmentInstanceId);
						// Hydrating with the local row id means that a row still marked DoSync
						// yields its local Data rather than the server's completed copy. Completed
						// and CompletedByUserId are then copied from whichever copy was returned.
						AssessmentInstanceContentDTO assessmentInstanceContent = GetHydratedAssessmentInstance(assessmentInstanceId, ret.Id).Result;
						ret.Data = JsonConvert.SerializeObject(assessmentInstanceContent);
						ret.Completed = assessmentInstanceContent.Completed;
						ret.CompletedByUserId = assessmentInstanceContent.CompletedByUserId;
						SqlUoW.AssessmentInstances.Update(ret);
						return true;
					}
				}
				// Offline or a rejected request both give false, and the local row is left
				// unchanged.
				return false;
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstanceRepository:LoadLastCompletedAndActiveAssessmentInstances Method.", Ex = ex });
				throw;
			}
		}

        /// <summary>
        /// As an async void method, callers cannot await it or see its failures; every exception is
        /// only logged. The new date goes into both Data and ModifiedDate, and the row is saved
        /// once at the end in both branches.
        /// </summary>
        public async void UpdateAssessmentInstanceModifiedDate(int assessmentInstanceId, DateTimeOffset modifiedDate)
		{
			try
			{
                var ai = SqlUoW.AssessmentInstances.GetByAssessmentInstanceId(assessmentInstanceId);
                AssessmentInstanceContentDTO assessmentInstanceContent = JsonConvert.DeserializeObject<AssessmentInstanceContentDTO>(ai.Data);
                assessmentInstanceContent.Modified = modifiedDate;
                ai.Data = JsonConvert.SerializeObject(assessmentInstanceContent);
                ai.ModifiedDate = modifiedDate;
				if (UoW.Admins.ConnectedToNetwork())
				{
					string url = $"{SqlUoW.Sessions.CompanyURL}{ string.Format(Resources.UpdateAssessmentInstanceModifiedDateURL, assessmentInstanceId)}";
					// JsonConvert.ToString gives a quoted ISO 8601 date, so the body is a
					// one-property JSON object such as {"modifiedDate":"..."}.
					var content = new StringContent("{\"modifiedDate\":" + JsonConvert.ToString(modifiedDate, DateFormatHandling.IsoDateFormat) + "}", Encoding.UTF8, Resources.MediaTypeJson);
					var reqResult = GetClient().PostAsync(url, content).Result;

					// Only failed responses with a body are logged; success leaves DoSync
					// unchanged.
					if (!reqResult.IsSuccessStatusCode && reqResult.Content != null) 
						UoW.Logs.LogMessage(new LogDTO {Message = await reqResult.Content.ReadAsStringAsync()});
				}
				else
				{
					// Offline, the row is marked for the next upload pass instead of being sent.
					ai.DoSync = true;
				}
				SqlUoW.AssessmentInstances.Update(ai);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstanceRepository:UpdateAssessmentInstanceModifiedDate Method.", Ex = ex });
			}
		}
    }
}

/*
 * Keeps survey instances in step between a remote API and a local SQLite store, and picks the
 * server or the local copy depending on the network and on pending local changes. Each local
 * record keeps the hydrated DTO as JSON in Data. DoSync marks changes still to send, and
 * IsUploading marks an upload in progress. Server calls build their URLs from the session's
 * company URL plus resource templates and use the client from GetClient.
 * SaveSurveyInstanceToServer is the main write path: the upload methods and
 * GetLastCompletedSurveyInstance feed records into it, and it refreshes Data through
 * GetHydratedSurveyInstance. Most public methods log exceptions through UoW.Logs and return null,
 * false or an empty list, while the synchronize, local add/update and server-deletion methods have
 * no handler of their own.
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
using Xamarin.Forms;

namespace TelviVo.DataAccess.Repository
{
	/// <summary>
	/// Repository for survey instances; SqlUoW, UoW and GetClient are not declared here and come
	/// through the Repository base.
	/// </summary>
	public class SurveyInstanceRepository : Repository<SurveyInstanceDTO>, ISurveyInstanceRepository
	{
		/// <summary>
		/// Recomputed on every read, so a change of session company URL takes effect on the next
		/// save. PUT requests append "(id)" to this value.
		/// </summary>
		private string saveSurveyInstanceUrl => SqlUoW.Sessions.CompanyURL + string.Format(Resources.API, "SurveyInstances");

		/// <summary>
		/// Posts both id lists to the server and blocks on the result. It stores the returned
		/// instances only when saveOfflineCopy is true; otherwise the reply is read and dropped.
		/// Throws when offline or when the server answers with a failure, so callers must handle
		/// exceptions.
		/// </summary>
		public void SynchronizeLastCompletedAndActiveSurveyInstances(List<int> masterSurveyIds, List<int> moduleContentIds, bool saveOfflineCopy = false, bool deleteOldInstances = true)
		{
			if (UoW.Admins.ConnectedToNetwork())
			{
				var url = SqlUoW.Sessions.CompanyURL + Resources.GetLastCompletedAndActiveSurveyInstancesURL;
				// The JSON body is built by hand from ints, so no escaping is needed. For example,
				// ids [3,5] and [7] give {"masterSurveyIds": [3,5], "moduleContentIds": [7]}, and
				// empty lists give [].
				var content = new StringContent("{\"masterSurveyIds\": [" + string.Join(",", masterSurveyIds) + "], \"moduleContentIds\": [" + string.Join(",", moduleContentIds) + "]}", UTF8Encoding.UTF8, Resources.MediaTypeJson);
				var response = GetClient().PostAsync(url, content).Result;
				if (response.IsSuccessStatusCode && response.Content != null)
				{
					var result = response.Content.ReadAsStringAsync().Result;
					var surveyInstanceReturn = JsonConvert.DeserializeObject<SurveyInstanceReturn>(result);
					var hydratedSurveyInstances = surveyInstanceReturn.value;
					// SaveSurveyInstances is called with deletion off, so local instances missing
					// from this reply stay in the store.
					if (saveOfflineCopy)
						SaveSurveyInstances(hydratedSurveyInstances, false);
				}
				else
				{
					// The error body becomes the logged message, and the exception is both logged
					// and rethrown to the caller.
					var errorText = response.Content.ReadAsStringAsync().Result;
					var ex = new Exception(response.ReasonPhrase + " - " + errorText);
					UoW.Logs.LogMessage(new LogDTO { Message = errorText, Ex = ex });
					throw ex;
				}
			}
			else
			{
				// Offline is an error here, unlike the read methods, which fall back to local
				// data.
				throw new Exception("No Network Connection unable to load data");
			}
		}

		/// <summary>
		/// Returns the local SQLite row Id, not the server SurveyInstanceId, which stays 0 until
		/// the record is uploaded.
		/// </summary>
		public int AddLocalSurveyInstance(SurveyInstanceHydrateDTO surveyInstanceHydratedDto, bool doSync = false)
		{
			return SqlUoW.SurveyInstances.CreateSurveyInstance(surveyInstanceHydratedDto.SurveyId, surveyInstanceHydratedDto.ModuleContentId, doSync, surveyInstanceHydratedDto).Id;
		}

		/// <summary>
		/// Overwrites the stored JSON of an existing local record with the given DTO. It stamps the
		/// modified time and, when a session with a user group exists, the last-modified user. The
		/// record must exist, because its fields are set without a null check.
		/// </summary>
		public void UpdateLocalSurveyInstance(int localSurveyInstanceId, SurveyInstanceHydrateDTO surveyInstanceHydratedDto, bool doSync = false, int localAssessmentInstanceId = 0)
		{
			surveyInstanceHydratedDto.Modified = DateTime.Now.ToLocalTime();

			if (SqlUoW.Sessions.SessionExists())
			{
				if (SqlUoW.Sessions.UserGroupId.HasValue)
				{
					surveyInstanceHydratedDto.LastModifiedByUserId = SqlUoW.Sessions.UserGroupId.Value;
				}
			}
			var localSurveyInstance = SqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId);
			// The local record already has a server id but the incoming DTO does not. The ids are
			// copied over from the stored JSON because SaveSurveyInstanceToServer POSTs any DTO
			// whose SurveyInstanceId is 0; without this, the next save would create a second
			// server instance.
			if (localSurveyInstance.SurveyInstanceId > 0 && surveyInstanceHydratedDto.SurveyInstanceId == 0)
			{
				var localHydratedDTO = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(localSurveyInstance.Data);
				UpdateSurveyStoreSurveyInstanceHydratedDTO(localHydratedDTO, surveyInstanceHydratedDto);
			}
			// localAssessmentInstanceId defaults to 0, so a call that omits it replaces any
			// existing local assessment link with 0.
			localSurveyInstance.LocalAssessmentInstanceId = localAssessmentInstanceId;
			localSurveyInstance.Data = JsonConvert.SerializeObject(surveyInstanceHydratedDto);
			localSurveyInstance.DoSync = doSync;
			localSurveyInstance.HasBeenTouchedByDevice = true;
			// Dates are taken from the DTO before the single Update call persists all the changes
			// above.
			SqlUoW.SurveyInstances.UpdateDatesForLocalInstance(localSurveyInstance, surveyInstanceHydratedDto);
			SqlUoW.SurveyInstances.Update(localSurveyInstance);
		}

		/// <summary>
		/// A per-object lock, so saves are serialized only among callers that share this repository
		/// instance.
		/// </summary>
		private object locker = new object();
		/// <summary>
		/// Uploads one local record and returns the server's hydrated copy. It returns null when
		/// offline, when the record is already uploading, when the server rejects the save, or on
		/// exception. All work runs synchronously inside the lock because the method contains no
		/// await.
		/// </summary>
		public async Task<SurveyInstanceHydrateDTO> SaveSurveyInstanceToServer(int localSurveyInstanceId, SurveyInstance localSurveyInstance = null)
		{
			try
			{
				lock (locker)
				{
					if (UoW.Admins.ConnectedToNetwork())
					{
						if (localSurveyInstance == null)
						{
							localSurveyInstance = SqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId);
						}
						// A second caller that reaches the record while an upload holds the flag
						// gets null and sends nothing.
						if (localSurveyInstance.IsUploading)
						{
							return null;
						}
						// The flag is persisted before the network call so other readers of the
						// table also see the record as in flight. On an exception, the catch clears
						// it again, and so does a save that the server rejects.
						localSurveyInstance.IsUploading = true;
						SqlUoW.SurveyInstances.Update(localSurveyInstance);
						var localSurveyInstanceDto = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(localSurveyInstance.Data);
						// Only the deserialized copy loses ModuleContent, so the request body
						// omits it while the stored Data keeps it.
						localSurveyInstanceDto.ModuleContent = null;
						// The server assessment id is filled in when the DTO lacks one. For
						// example, with AssessmentInstanceId 0 and LocalAssessmentInstanceId 4, it
						// reads local assessment row 4 and uses that row's server
						// AssessmentInstanceId, or 0 if the row is missing.
						if (localSurveyInstance.AssessmentInstanceId > 0 || localSurveyInstance.LocalAssessmentInstanceId > 0)
						{
							if (!localSurveyInstanceDto.AssessmentInstanceId.HasValue || localSurveyInstanceDto.AssessmentInstanceId.Value == 0)
							{
								int assessmentInstanceId = localSurveyInstance.AssessmentInstanceId > 0 ? localSurveyInstance.AssessmentInstanceId : SqlUoW.AssessmentInstances.GetById<AssessmentInstance>(localSurveyInstance.LocalAssessmentInstanceId)?.AssessmentInstanceId ?? 0;
								localSurveyInstanceDto.AssessmentInstanceId = assessmentInstanceId;
							}
						}
						var content = new StringContent(JsonConvert.SerializeObject(localSurveyInstanceDto), UTF8Encoding.UTF8, Resources.MediaTypeJson);
						HttpResponseMessage response;
						// A DTO without a server id is created with POST. Otherwise it is updated
						// with PUT on the keyed URL; for example, id 42 targets
						// ".../SurveyInstances(42)" under the formatted API path.
						if (localSurveyInstanceDto.SurveyInstanceId == 0)
						{
							response = GetClient().PostAsync(saveSurveyInstanceUrl, content).Result;
						}
						else
						{
							response = GetClient().PutAsync(saveSurveyInstanceUrl + string.Format("({0})", localSurveyInstanceDto.SurveyInstanceId), content).Result;
						}

						if (response.IsSuccessStatusCode)
						{
							// Only a 201 reply is read for the new id. Other success codes, such
							// as an update, keep the existing SurveyInstanceId.
							if ((int)response.StatusCode == 201 && response.Content != null)
							{
								var result = response.Content.ReadAsStringAsync().Result;
								var newSavedSurveyInstance = JsonConvert.DeserializeObject<TelviVo.DataModel.Entities.SurveyInstance>(result);
								localSurveyInstance.SurveyInstanceId = newSavedSurveyInstance.SurveyInstanceId;
							}
							// This is called with no local id, so the local DoSync check in
							// GetHydratedSurveyInstance is skipped and the fresh server copy is
							// fetched. If that fetch returns null, Data keeps the JSON that was
							// sent.
							var surveyInstanceHydratedDTO = GetHydratedSurveyInstance(localSurveyInstance.SurveyInstanceId).Result;
							if (surveyInstanceHydratedDTO != null)
							{
								localSurveyInstance.Data = JsonConvert.SerializeObject(surveyInstanceHydratedDTO);
								SqlUoW.SurveyInstances.UpdateDatesForLocalInstance(localSurveyInstance, surveyInstanceHydratedDTO);
							}
							// A share queued while offline is sent now that a server id exists. It
							// is then cleared so it is not sent again on the next upload; one that
							// fails stays queued, and the record stays to sync.
							if (!string.IsNullOrWhiteSpace(localSurveyInstance.EmailInstanceDto))
							{
								var emailInstanceDTO = JsonConvert.DeserializeObject<EmailInstanceDTO>(localSurveyInstance.EmailInstanceDto);
								if (this.ShareSurveyInstance(emailInstanceDTO, localSurveyInstance.SurveyInstanceId, localSurveyInstance.Id))
									localSurveyInstance.EmailInstanceDto = null;
							}
							// After a successful save, DoSync stays true only while a queued share
							// is still waiting to be sent.
							localSurveyInstance.DoSync = localSurveyInstance.EmailInstanceDto != null;
							localSurveyInstance.IsUploading = false;
							localSurveyInstance.SyncDate = DateTime.Now.ToLocalTime();
							SqlUoW.SurveyInstances.Update(localSurveyInstance);
							return surveyInstanceHydratedDTO;
						}
						// The server rejected the save: the flag is cleared and DoSync is left
						// unchanged, so the record is tried again on a later upload.
						localSurveyInstance.IsUploading = false;
						SqlUoW.SurveyInstances.Update(localSurveyInstance);
					}

				}
			}
			catch (Exception ex)
			{
				// localSurveyInstance is null here only if the lookup failed before the flag was
				// set, so there is nothing to reset.
				if (localSurveyInstance != null)
				{
					localSurveyInstance.IsUploading = false;
					SqlUoW.SurveyInstances.Update(localSurveyInstance);
				}
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : SaveSurveyInstanceToAPI", Ex = ex });
			}
			return null;
		}


		/// <summary>
		/// Returns per-survey instance counts for a module content. When the server answers, it
		/// keeps only the server's surveys and adds matching local counts by MasterSurveyId. For
		/// example, server {id 1, count 3} plus local {id 1, count 2} gives 5, and a survey found
		/// only locally is left out. Offline or on a failed reply, the local counts alone are
		/// returned.
		/// </summary>
		public async Task<List<SurveyNameWithInstanceCountDTO>> GetSurveysAndSurveyInstanceCount(int moduleContentId)
		{
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetSurveyInstanceCountURL, moduleContentId);
					var response = await GetClient().GetAsync(url);
					if (response.IsSuccessStatusCode && response.Content != null)
					{
						var result = await response.Content.ReadAsStringAsync();
						var serverSurveys = JsonConvert.DeserializeObject<SurveyNameWithInstanceCountDTOReturn>(result).value;
						var localSurveys = SqlUoW.SurveyInstances.GetSurveysAndSurveyInstanceCount(moduleContentId, true);
						return
							serverSurveys
							.GroupJoin(localSurveys,
							si => si.MasterSurveyId,
							lsi => lsi.MasterSurveyId,
							(si, csi) => new { si, csi })
							.SelectMany(b => b.csi.DefaultIfEmpty(), (b, subList) =>
							{
								return new SurveyNameWithInstanceCountDTO
								{
									MasterSurveyId = b.si.MasterSurveyId,
									Name = b.si.Name,
									SurveyInstanceCount = b.si.SurveyInstanceCount + (subList == null ? 0 : subList.SurveyInstanceCount)
								};
							})
							.ToList();
					}
				}
				// Reached when offline or when the server reply fails. The local query is asked
				// with false here, unlike the true used when merging above.
				return SqlUoW.SurveyInstances.GetSurveysAndSurveyInstanceCount(moduleContentId, false);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository method GetSurveysAndSurveyInstanceCount.", Ex = ex });
			}

			return new List<SurveyNameWithInstanceCountDTO>();
		}

		/// <summary>
		/// Reads from the server unless a local record is given and has unsynced changes (DoSync),
		/// or the device is offline; in those cases the stored JSON is used. When online, a failed
		/// server reply returns null and does not fall back to the local copy.
		/// </summary>
		public async Task<SurveyInstanceHydrateDTO> GetHydratedSurveyInstance(int surveyInstanceId, int localSurveyInstanceId = 0)
		{
			try
			{
				if (!(localSurveyInstanceId > 0 && SqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId)?.DoSync == true) && UoW.Admins.ConnectedToNetwork())
				{
					var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetHydratedSurveyInstanceURL, surveyInstanceId);
					var response = await GetClient().GetAsync(url);
					if (response.IsSuccessStatusCode && response.Content != null)
					{
						var result = await response.Content.ReadAsStringAsync();

						// The server returns a list wrapper; the entry whose id matches is taken,
						// or null if there is none.
						var surveyInstanceFromServer = JsonConvert.DeserializeObject<SurveyInstanceReturn>(result).value.FirstOrDefault(x => x.SurveyInstanceId == surveyInstanceId);
						return surveyInstanceFromServer;
					}
				}
				else
				{
					// Looks up by local row Id when one is given, otherwise by server
					// SurveyInstanceId.
					var surveyInstance = localSurveyInstanceId > 0 ? SqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId) : SqlUoW.SurveyInstances.GetBySurveyInstanceId(surveyInstanceId);
					return surveyInstance == null ? null : JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance.Data);
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : GetHydratedSurveyInstance", Ex = ex });
			}

			return null;
		}

		/// <summary>
		/// The server copy is used only when online and no local instance linked to the given
		/// assessment has DoSync set. For example, a local instance with DoSync true for local
		/// assessment 4 is returned from SQLite even when online. With both assessment ids at 0,
		/// the local check is skipped.
		/// </summary>
		public async Task<SurveyInstanceHydrateDTO> GetHydratedSurveyInstanceForAssessment(int surveyId, int surveyInstanceId, int moduleContentId, int assessmentInstanceId, int localAssessmentInstanceId = 0)
		{
			try
			{
				var hasLocalChanges = false;
				if (assessmentInstanceId > 0 || localAssessmentInstanceId > 0)
				{
					var sisWithCurrentAi = SqlUoW.SurveyInstances.GetSurveyInstanceForAssessment(surveyId, moduleContentId, assessmentInstanceId, localAssessmentInstanceId);
					hasLocalChanges = sisWithCurrentAi?.DoSync == true;
				}

				if (!hasLocalChanges && UoW.Admins.ConnectedToNetwork())
				{
					var siFromServer = await GetHydratedSurveyInstance(surveyInstanceId);
					return siFromServer;
				}


				// Runs the same lookup again, because the earlier result is only kept inside the
				// assessment branch.
				var surveyInstanceForAssessment = SqlUoW.SurveyInstances.GetSurveyInstanceForAssessment(surveyId, moduleContentId, assessmentInstanceId, localAssessmentInstanceId);
				return surveyInstanceForAssessment == null ? null : JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstanceForAssessment.Data);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository method GetHydratedSurveyInstanceForAssessment.", Ex = ex });
			}
			return null;
		}

		/// <summary>
		/// Online with a server id, completion goes through the API and, once the server reports a
		/// completion date, the oldest completed local copies for that survey are pruned. Otherwise
		/// a local id marks the record complete locally with the sync flag set. The API path
		/// returns null when no local id is passed, because CallCompleteShareAPI returns a value
		/// only in that case.
		/// </summary>
		public SurveyInstanceHydrateDTO CompleteSurveyInstance(int surveyInstanceId, int? localSurveyInstanceId = null)
		{
			try
			{
				if (UoW.Admins.ConnectedToNetwork() && surveyInstanceId > 0)
				{
					var surveyInstance = CallCompleteShareAPI(Resources.CompleteSurveyInstance, new EmailInstanceDTO(), surveyInstanceId, localSurveyInstanceId);
					if (surveyInstance != null && surveyInstance.Completed.HasValue)
					{
						SqlUoW.SurveyInstances.DeleteOldestCompletedSurveyInstances(surveyInstance.SurveyId);
					}
					return surveyInstance;
				}
				else if (localSurveyInstanceId.HasValue)
				{
					return SqlUoW.SurveyInstances.CompleteSurveyInstance(localSurveyInstanceId.Value, true);
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : CompleteSurveyInstance", Ex = ex });

			}
			return null;
		}

		/// <summary>
		/// Online with a server id, the share request is sent to the server. Otherwise a local id
		/// queues the share in SQLite. The method returns false only when an exception is thrown,
		/// and true when neither branch applies.
		/// </summary>
		public bool ShareSurveyInstance(EmailInstanceDTO emailInstanceDto, int surveyInstanceId, int? localSurveyInstanceId = null)
		{
			try
			{
				if (UoW.Admins.ConnectedToNetwork() && surveyInstanceId > 0)
				{
					CallCompleteShareAPI(Resources.ShareSurveyInstance, emailInstanceDto, surveyInstanceId, localSurveyInstanceId);
				}
				else if (localSurveyInstanceId.HasValue)
				{
					SqlUoW.SurveyInstances.ShareSurveyInstance(emailInstanceDto, localSurveyInstanceId.Value, true);
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : CompleteSurveyInstance", Ex = ex });
				return false;
			}
			return true;
		}

		/// <summary>
		/// The server delete result decides between a hard and a soft local delete. For example,
		/// online with a successful reply gives a hard delete; offline with server id 42 gives a
		/// soft delete flagged as local-only; a record with no server id (0 or less) is always hard
		/// deleted. Nothing local changes without a positive local id.
		/// </summary>
		public void DeleteSurveyInstance(int surveyInstanceId, int? localSurveyInstanceId = null)
		{
			try
			{
				var deleteLocallyOnly = true;
				if (UoW.Admins.ConnectedToNetwork())
				{
					var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.DeleteSurveyInstance, surveyInstanceId);
					// The delete call is wrapped in Task.Run and then blocked on, so the await
					// runs on a pool thread rather than the caller's context.
					var response = Task.Run(async () => await GetClient().DeleteAsync(url)).Result;
					deleteLocallyOnly = !response.IsSuccessStatusCode;
				}
				if (localSurveyInstanceId.HasValue && localSurveyInstanceId.Value > 0)
				{
					if (surveyInstanceId <= 0 || !deleteLocallyOnly)
					{
						SqlUoW.SurveyInstances.HardDelete(localSurveyInstanceId.Value);
					}
					else
					{
						SqlUoW.SurveyInstances.SoftDelete(localSurveyInstanceId.Value, deleteLocallyOnly);
					}
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : DeleteSurveyInstance", Ex = ex });
			}
		}

		/// <summary>
		/// Uploads every record returned by GetForUpload. Images go first, then the record itself.
		/// Each save runs to completion before the loop moves on, because
		/// SaveSurveyInstanceToServer runs synchronously.
		/// </summary>
		public void UploadCompletedSurveyInstance()
		{
			try
			{
				var completedSUrveys = SqlUoW.SurveyInstances.GetForUpload<SurveyInstance>();
				foreach (var completedS in completedSUrveys)
				{
					UoW.Images.UploadImagesForSurveyInstance(completedS.Id, completedS);
					SaveSurveyInstanceToServer(completedS.Id, completedS);
					// The message is sent once per record, whether or not its upload succeeded, so
					// subscribers refresh after each one.
					MessagingCenter.Send<SurveyInstanceRepository>(this, "SurveyInstanceRepository:UpdateSurveyInstanceInfo");
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : UploadCompletedSurveyInstance", Ex = ex });
			}
		}

		/// <summary>
		/// Same upload sequence limited to completed instances of one survey and module content,
		/// without sending the refresh message.
		/// </summary>
		public void UploadCompletedSurveyInstance(int surveyId, int moduleContentId)
		{
			try
			{
				var completedSurveyInstances = SqlUoW.SurveyInstances.GetAllCompletedBySurveyIdAndModuleContentId(surveyId, moduleContentId, true);
				foreach (var completedSurveyInstance in completedSurveyInstances)
				{
					UoW.Images.UploadImagesForSurveyInstance(completedSurveyInstance.Id, completedSurveyInstance);
					SaveSurveyInstanceToServer(completedSurveyInstance.Id, completedSurveyInstance);
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository : UploadCompletedSurveyInstance", Ex = ex });
			}
		}

		/// <summary>
		/// Returns the last completed instance from the local store. When online, it first
		/// refreshes that store from the server. The local read sits outside the try, so a failed
		/// server step still yields the stored copy, or null if none exists.
		/// </summary>
		public async Task<SurveyInstanceHydrateDTO> GetLastCompletedSurveyInstance(int surveyId, int moduleContentId)
		{
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetLastCompletedSurveyInstanceURL, surveyId, moduleContentId);
					var response = await GetClient().GetAsync(url);
					if (response.IsSuccessStatusCode && response.Content != null)
					{
						var result = await response.Content.ReadAsStringAsync();

						// This endpoint returns a single DTO, not the list wrapper used by the
						// other reads.
						var serverSurveyInstance = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(result);
						// When the server has a last completed instance, local completed copies
						// are uploaded first, then replaced by the server copy. The delete keeps
						// completions still to sync, such as one whose upload failed.
						if (serverSurveyInstance != null && serverSurveyInstance.SurveyInstanceId > 0)
						{
							UploadCompletedSurveyInstance(surveyId, moduleContentId);
							SqlUoW.SurveyInstances.DeleteCompletedSurveyInstances(surveyId, moduleContentId);
							SqlUoW.SurveyInstances.AddCompletedSurveyInstance(serverSurveyInstance);
						}
					}
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstance Repository method GetLastCompletedSurveyInstance.", Ex = ex });
			}

			var localSurveyInstance = SqlUoW.SurveyInstances.GetLastCompletedBySurveyIdAndModuleContentId(surveyId, moduleContentId);
			return localSurveyInstance == null ? null : JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(localSurveyInstance.Data);
		}
		/// <summary>
		/// Removes local copies of instances the server reports as deleted for this survey and
		/// module content. It blocks on the HTTP call and has no handler, so exceptions reach the
		/// caller. When offline, or when the server lists nothing, it does nothing.
		/// </summary>
		public void DeleteSurveyInstanceDeletedOnServer(int surveyId, int moduleContentId)
		{
			if (UoW.Admins.ConnectedToNetwork())
			{
				var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetDeletedSurveyInstancesURL, surveyId, moduleContentId);
				var response = GetClient().GetAsync(url).Result;
				if (response.IsSuccessStatusCode && response.Content != null)
				{
					var result = response.Content.ReadAsStringAsync().Result;
					var surveyInstanceIds = JsonConvert.DeserializeObject<DeletedSurveyInstanceReturn>(result).value;
					if (surveyInstanceIds != null && surveyInstanceIds.Count > 0)
					{

						SqlUoW.SurveyInstances.DeleteSurveyInstanceBySurveyInstanceIds(surveyInstanceIds);
					}
				}
			}
		}

		/// <summary>
		/// Adds the batch to SQLite. When deleteOldInstances is true, it then passes the batch's
		/// server ids to DeleteSurveyInstanceNotInList.
		/// </summary>
		private void SaveSurveyInstances(List<SurveyInstanceHydrateDTO> surveyInstances, bool deleteOldInstances = true)
		{
			SqlUoW.SurveyInstances.AddSurveyInstances(surveyInstances);
			if (deleteOldInstances)
				SqlUoW.SurveyInstances.DeleteSurveyInstanceNotInList(surveyInstances.Select(x => x.SurveyInstanceId).ToList());
		}

		/// <summary>
		/// Returns one page of instances. Online, it merges server pages with local rows; offline,
		/// it reads only the local store. On any exception the result is emptied and no partial
		/// page is returned.
		/// </summary>
		public async Task<List<SurveyInstancesByPageMobileDTO>> GetSurveyInstancesByPage(int masterSurveyId, int moduleContentId, int pageNumber, int pageSize, bool returnLastCompletedAndActiveInstancesOnly = false)
		{
			var sisWithPage = new List<SurveyInstancesByPageMobileDTO>();
			try
			{
				if (UoW.Admins.ConnectedToNetwork())
				{
					// Not awaited: the background sync stores offline copies in parallel with the
					// reads below. Any exception it throws stays in that task and never reaches
					// this catch.
					Task.Run(() =>
					{
						var surveyInstances = new List<int> { masterSurveyId };
						var moduleContentIds = new List<int> { moduleContentId };
						SynchronizeLastCompletedAndActiveSurveyInstances(surveyInstances, moduleContentIds, saveOfflineCopy: true, deleteOldInstances: false);
					});
					var list = new List<SurveyInstancesByPageMobileDTO>();
					if (returnLastCompletedAndActiveInstancesOnly)
					{
						// The first request asks for a page of size 1 with the "true" flag; its
						// first entry, if any, is added to the candidates.
						var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetSurveyInstanceByPageURL, masterSurveyId, moduleContentId, pageNumber, 1, "true");
						var response = await GetClient().GetAsync(url);
						if (response.IsSuccessStatusCode && response.Content != null)
						{
							var result = await response.Content.ReadAsStringAsync();
							SurveyInstancesByPageMobileDTO activedSurveyInstance =
								JsonConvert.DeserializeObject<SurveyInstanceCountByPageReturn>(result)?.value.Select(x => new SurveyInstancesByPageMobileDTO(x)).FirstOrDefault();
							if (activedSurveyInstance != null)
								list.Add(activedSurveyInstance);
						}
						url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetSurveyInstanceByPageURL, masterSurveyId, moduleContentId, pageNumber, pageSize, "false");
						response = await GetClient().GetAsync(url);
						if (response.IsSuccessStatusCode && response.Content != null)
						{
							var result = await response.Content.ReadAsStringAsync();
							var completedSurveyInstances =
								JsonConvert.DeserializeObject<SurveyInstanceCountByPageReturn>(result)?.value.Select(x => new SurveyInstancesByPageMobileDTO(x)).ToList();
							if (completedSurveyInstances?.Count > 0)
								list.AddRange(completedSurveyInstances);


						}
						var localCompletedSurveyInstances = SqlUoW.SurveyInstances.GetSurveyInstancesByPage(masterSurveyId, moduleContentId, pageNumber, pageSize, returnLastCompletedAndActiveInstancesOnly, true);
						if (localCompletedSurveyInstances?.Count > 0)
							list.AddRange(localCompletedSurveyInstances);

						// A Completed value of null or MinValue means not completed. Only the most
						// recently completed candidate is kept.
						var serverActiveSurveyInstance = list.Where(x => x.Completed != null && x.Completed != DateTimeOffset.MinValue).OrderByDescending(x => x.Completed).FirstOrDefault();
						if (serverActiveSurveyInstance != null)
						{
							sisWithPage.Add(serverActiveSurveyInstance);
							pageSize = pageSize - 1;
						}
						// The completed slot uses up one page place. For example, with pageSize 10
						// the page holds 1 completed instance and the 9 most recently modified
						// uncompleted ones.
						sisWithPage.AddRange(list.Where(x => x.Completed == null || x.Completed == DateTimeOffset.MinValue).OrderByDescending(x => x.Modified).Take(pageSize));
					}
					else
					{
						var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetSurveyInstanceByPageURL, masterSurveyId, moduleContentId, pageNumber, pageSize, "null");
						var response = await GetClient().GetAsync(url);
						if (response.IsSuccessStatusCode && response.Content != null)
						{
							var result = await response.Content.ReadAsStringAsync();
							var surveyInstances =
								JsonConvert.DeserializeObject<SurveyInstanceCountByPageReturn>(result)?.value.Select(x => new SurveyInstancesByPageMobileDTO(x)).ToList();
							if (surveyInstances?.Count > 0)
								list.AddRange(surveyInstances);
						}

						var localCompletedSurveyInstances = SqlUoW.SurveyInstances.GetSurveyInstancesByPage(masterSurveyId, moduleContentId, pageNumber, pageSize, returnLastCompletedAndActiveInstancesOnly, true);
						if (localCompletedSurveyInstances?.Count > 0)
							list.AddRange(localCompletedSurveyInstances);

						// In the general case, server and local rows are merged by Modified,
						// newest first, and cut to pageSize.
						sisWithPage = list.OrderByDescending(x => x.Modified).Take(pageSize).ToList();
					}
					list = null;
				}
				else
				{
					sisWithPage = SqlUoW.SurveyInstances.GetSurveyInstancesByPage(masterSurveyId, moduleContentId, pageNumber, pageSize, returnLastCompletedAndActiveInstancesOnly, false);
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SuveyInstanceRepository method GetSurveyInstancesByPage.", Ex = ex });
				sisWithPage.Clear();
			}

			return sisWithPage;
		}

		/// <summary>
		/// Builds the complete/share body by hand. JsonConvert.ToString quotes and escapes the
		/// strings, and null recipients or subject become "". On success with a positive local id,
		/// it refreshes the stored copy from the server and returns it; otherwise it returns null.
		/// </summary>
		private SurveyInstanceHydrateDTO CallCompleteShareAPI(string CompleteShareUri, EmailInstanceDTO emailInstanceDto, int surveyInstanceId, int? localSurveyInstanceId = null)
		{
			var url = SqlUoW.Sessions.CompanyURL + string.Format(CompleteShareUri, surveyInstanceId);
			var content = new StringContent(@"{""Recipients"": " + JsonConvert.ToString(emailInstanceDto.Recipients ?? string.Empty) + @", ""Subject"": " + JsonConvert.ToString(emailInstanceDto.Subject ?? string.Empty) + @", ""EmailPDF"": " + (emailInstanceDto.EmailPDF ? "true" : "false") + @", ""EmailXLS"": " + (emailInstanceDto.EmailXLS ? "true" : "false") + @", ""Images"": " + (emailInstanceDto.Images ? "true" : "false") + @", ""Scores"": " + (emailInstanceDto.Scores ? "true" : "false") + @", ""ConditionCalculation"": " + (emailInstanceDto.ConditionCalculation ? "true" : "false") + @"}", UTF8Encoding.UTF8, Resources.MediaTypeJson);
			var response = GetClient().PostAsync(url, content).Result;
			if (response.IsSuccessStatusCode)
			{
				if (localSurveyInstanceId.HasValue && localSurveyInstanceId.Value > 0)
				{
					var serverSurveyInstance = GetHydratedSurveyInstance(surveyInstanceId).Result;
					// The record to refresh is found by server id, not by the local id passed in.
					var localSurveyInstance = SqlUoW.SurveyInstances.GetBySurveyInstanceId(surveyInstanceId);
					if (localSurveyInstance != null && serverSurveyInstance != null)
					{
						localSurveyInstance.Data = JsonConvert.SerializeObject(serverSurveyInstance);
						SqlUoW.SurveyInstances.UpdateDatesForLocalInstance(localSurveyInstance, serverSurveyInstance);
						SqlUoW.SurveyInstances.Update(localSurveyInstance);
					}
					return serverSurveyInstance;
				}
			}
			return null;
		}

		/// <summary>
		/// Carries server ids from the stored DTO into the incoming one. Apart from the instance
		/// id, only the first answer content is filled, and only in the first item of the first
		/// typed collection that is non-empty on both sides. Collections are checked in this order:
		/// bits, datetimeoffsets, decimals, documents, ints, texts, values, varchars. An id is
		/// filled only where the incoming value is 0.
		/// </summary>
		private void UpdateSurveyStoreSurveyInstanceHydratedDTO(SurveyInstanceHydrateDTO localDto, SurveyInstanceHydrateDTO surveyStoreDto)
		{
			// The instance id is always copied, since the caller enters here only when the
			// incoming id is 0.
			surveyStoreDto.SurveyInstanceId = localDto.SurveyInstanceId;
			var localSurveyStoreAnswerContains = surveyStoreDto.AnswerContents.FirstOrDefault();
			var localDTOAnswerContains = localDto.AnswerContents.FirstOrDefault();
			if (localSurveyStoreAnswerContains != null && localDTOAnswerContains != null)
			{
				// For example, an incoming AnswerContentId of 0 with a stored 17 becomes 17 and is
				// tied to the copied instance id.
				if (localSurveyStoreAnswerContains.AnswerContentId == 0)
				{
					localSurveyStoreAnswerContains.AnswerContentId = localDTOAnswerContains.AnswerContentId;
					localSurveyStoreAnswerContains.SurveyInstanceId = surveyStoreDto.SurveyInstanceId;
				}
				// Only the first matching branch runs. Bits present on both sides stop the chain,
				// even if other collections also hold items.
				if (localSurveyStoreAnswerContains.AnswerContentBits.Count > 0 && localDTOAnswerContains.AnswerContentBits.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentBits.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentBits.First();
					if (localStoreAC.AnswerContentBitId == 0)
					{
						localStoreAC.AnswerContentBitId = localDTOAC.AnswerContentBitId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentDatetimeoffsets.Count > 0 && localDTOAnswerContains.AnswerContentDatetimeoffsets.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentDatetimeoffsets.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentDatetimeoffsets.First();
					if (localStoreAC.AnswerContentDatetimeoffsetId == 0)
					{
						localStoreAC.AnswerContentDatetimeoffsetId = localDTOAC.AnswerContentDatetimeoffsetId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentDecimals.Count > 0 && localDTOAnswerContains.AnswerContentDecimals.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentDecimals.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentDecimals.First();
					if (localStoreAC.AnswerContentDecimalId == 0)
					{
						localStoreAC.AnswerContentDecimalId = localDTOAC.AnswerContentDecimalId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentDocuments.Count > 0 && localDTOAnswerContains.AnswerContentDocuments.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentDocuments.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentDocuments.First();
					if (localStoreAC.AnswerContentDocumentId == 0)
					{
						localStoreAC.AnswerContentDocumentId = localDTOAC.AnswerContentDocumentId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentInts.Count > 0 && localDTOAnswerContains.AnswerContentInts.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentInts.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentInts.First();
					if (localStoreAC.AnswerContentIntId == 0)
					{
						localStoreAC.AnswerContentIntId = localDTOAC.AnswerContentIntId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentTexts.Count > 0 && localDTOAnswerContains.AnswerContentTexts.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentTexts.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentTexts.First();
					if (localStoreAC.AnswerContentTextId == 0)
					{
						localStoreAC.AnswerContentTextId = localDTOAC.AnswerContentTextId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentValues.Count > 0 && localDTOAnswerContains.AnswerContentValues.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentValues.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentValues.First();
					if (localStoreAC.AnswerContentValueId == 0)
					{
						localStoreAC.AnswerContentValueId = localDTOAC.AnswerContentValueId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
						return;
					}
				}
				else if (localSurveyStoreAnswerContains.AnswerContentVarchars.Count > 0 && localDTOAnswerContains.AnswerContentVarchars.Count > 0)
				{
					var localStoreAC = localSurveyStoreAnswerContains.AnswerContentVarchars.First();
					var localDTOAC = localDTOAnswerContains.AnswerContentVarchars.First();
					if (localStoreAC.AnswerContentVarcharId == 0)
					{
						localStoreAC.AnswerContentVarcharId = localDTOAC.AnswerContentVarcharId;
					}
					if (localStoreAC.AnswerContentId == 0)
					{
						localStoreAC.AnswerContentId = localDTOAC.AnswerContentId;
					}
				}
			}
		}

		/// <summary>
		/// Has no body; setup, if any, comes from the base Repository.
		/// </summary>
		public SurveyInstanceRepository()
		{
		}
	}
}

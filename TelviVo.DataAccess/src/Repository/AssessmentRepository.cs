/*
 * Fetches assessment data from the company server and stores it in, or falls back to, the local
 * SQL store. LoadUserAssessments blocks on an HTTP GET, deserializes the reply into
 * AssessmentResults and hands its value list to SqlUoW.Assessments.AddAssessments; when offline it
 * throws instead. GetMostRecentPublishedAssessmentId asks the server for the published id of a
 * master assessment, treats any failure or a zero reply as a miss, and then asks the local store.
 * Both build their URLs by prefixing the session's CompanyURL to a resource path.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Repository
{
    public class AssessmentRepository : Repository<Assessment>, IAssessmentRepository
    {
        public void LoadUserAssessments()
        {
            // When offline the caller gets an exception from the else branch rather than a silent
            // return.
            if (UoW.Admins.ConnectedToNetwork())
            {
                string urlString = SqlUoW.Sessions.CompanyURL +
                    Properties.Resources.GetUserAssessmentsURL;
                // Result blocks the calling thread until the response arrives.
                var response = GetClient().GetAsync(urlString).Result;
                // A non-success status or null content ends the method without storing anything or
                // throwing.
                if (response.IsSuccessStatusCode)
                {
                    if (response.Content != null)
                    {
                        try
                        {
                            string json = response.Content.ReadAsStringAsync().Result;
                            var results = JsonConvert.DeserializeObject<AssessmentResults>(json);
                            var assessments = results.value;
                            SqlUoW.Assessments.AddAssessments(assessments);
                        }
                        catch (Exception ex)
                        {
                            // Deserialization or storage failures are logged and then rethrown, so
                            // the caller still sees them.
                            UoW.Logs.LogMessage(new LogDTO
                            {
                                Message = "Exception in AssessmentRepository:LoadUserAssessments Method.",
                                Ex = ex,
                            });
                            throw;
                        }
                    }
                }
            }
            else
            {
                throw new Exception("No Network Connection");
            }
        }

        public async Task<int> GetMostRecentPublishedAssessmentId(int masterAssessmentId)
        {
            // Zero serves as the "not found" value that triggers the local lookup below.
            int assessmentId = 0;

            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var urlString = SqlUoW.Sessions.CompanyURL +
                        String.Format(Properties.Resources.GetPublishedAssessmentIdURL, masterAssessmentId);
                    var response = await GetClient().GetAsync(urlString);

                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content != null)
                        {
                            string json = await response.Content.ReadAsStringAsync();
                            var results = JsonConvert.DeserializeObject<GetPublishedAssessmentIdReturn>(json);
                            // A null deserialized object or value yields 0.
                            assessmentId = results?.value ?? 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in Assessments Repository method GetMostRecentPublishedAssessmentId.",
                    Ex = ex
                });
                // Any exception is logged and swallowed, and the zero sends the method to the
                // local store.
                assessmentId = 0;
            }

            // For example, offline or a server reply of 0 both lead here, and whatever the local
            // store returns is final.
            if (assessmentId == 0)
            {
                assessmentId = SqlUoW.Assessments.GetMostRecentPublishedAssessmentId(masterAssessmentId);
            }

            return assessmentId;

        }
    }
}

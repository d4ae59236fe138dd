/*
 * Holds a survey as a table row: identifying columns for queries, plus the whole SurveyDTO
 * serialized to JSON in Data.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Survey
    {
        public Survey()
        {
        }

        public Survey(SurveyDTO survey, int userGroupId, int companyId, bool isSubSurvey)
        {
            SurveyId = survey.SurveyId;
            Name = survey.Name;
            MasterSurveyId = survey.MasterSurveyId;
            IsSubSurvey = isSubSurvey;
            UserGroupId = userGroupId;
            CompanyId = companyId;
            // The flag starts false for any row built from a DTO, and nothing here sets it true.
            DoSync = false;
            Data = JsonConvert.SerializeObject(survey);
        }

        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public int SurveyId { get; set; }

        public string Name { get; set; }

        public int? MasterSurveyId { get; set; }
        public bool IsSubSurvey { get; set; }

        public bool DoSync { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// Refreshes only Name and the JSON. SurveyId, MasterSurveyId, IsSubSurvey and the group
        /// and company ids keep their values even if the DTO's differ.
        /// </summary>
        public void UpdateSurvey(SurveyDTO survey)
        {
            Name = survey.Name;

            Data = JsonConvert.SerializeObject(survey);

        }
    }
}

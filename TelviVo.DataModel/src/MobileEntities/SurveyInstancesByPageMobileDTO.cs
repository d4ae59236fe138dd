/*
 * Extends SurveyInstanceByPageDTO with a local id and a local flag, and can be built by copying an
 * existing by-page DTO.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.MobileEntities {
    public class SurveyInstancesByPageMobileDTO : SurveyInstanceByPageDTO {

        public int LocalSurveyInstanceId { get; set; }
        public bool IsLocalInstance { get; set; }

        /// <summary>
        /// Kept because declaring the copying constructor would otherwise remove the parameterless
        /// one.
        /// </summary>
        public SurveyInstancesByPageMobileDTO() {}

        /// <summary>
        /// Copies nine base fields. LocalSurveyInstanceId stays 0 and IsLocalInstance false until
        /// set, and a null argument throws NullReferenceException.
        /// </summary>
        public SurveyInstancesByPageMobileDTO(SurveyInstanceByPageDTO surveyInstanceByPageDto) {
            SurveyInstanceId = surveyInstanceByPageDto.SurveyInstanceId;
            SurveyId = surveyInstanceByPageDto.SurveyId;
            Created = surveyInstanceByPageDto.Created;
            CreatedByUserId = surveyInstanceByPageDto.CreatedByUserId;
            Modified = surveyInstanceByPageDto.Modified;
            LastModifiedByUserId = surveyInstanceByPageDto.LastModifiedByUserId;
            Completed = surveyInstanceByPageDto.Completed;
            Name = surveyInstanceByPageDto.Name;
            MasterSurveyId = surveyInstanceByPageDto.MasterSurveyId;
        }
    }
}

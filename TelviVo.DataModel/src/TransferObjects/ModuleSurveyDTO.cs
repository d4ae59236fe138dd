/*
 * Describes the link between a module and a survey, with an optional attached SurveyDTO.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleSurveyDTO
    {

        public ModuleSurveyDTO()
        { }
        /// <summary>
        /// Copies the seven scalar fields from the entity. Survey is not copied and stays null.
        /// </summary>
        public ModuleSurveyDTO(TelviVo.DataModel.Entities.ModuleSurvey moduleSurvey)
        {
            this.ModuleSurveyId = moduleSurvey.ModuleSurveyId;
            this.ModuleId = moduleSurvey.ModuleId;
            this.SurveyId = moduleSurvey.SurveyId;
            this.Created = moduleSurvey.Created;
            this.Modified = moduleSurvey.Modified;
            this.CreatedByUserId = moduleSurvey.CreatedByUserId;
            this.LastModifiedByUserId = moduleSurvey.LastModifiedByUserId;
        }
        public int ModuleSurveyId { get; set; }
        public int ModuleId { get; set; }
        public int SurveyId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// Only holds a survey after a caller assigns one; no constructor here sets it.
        /// </summary>
        public virtual SurveyDTO Survey { get; set; }
    }
}

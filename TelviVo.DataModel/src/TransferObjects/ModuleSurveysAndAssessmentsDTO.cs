/*
 * Extends ModuleDTO with two collections of id, name and status entries for surveys and
 * assessments.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleSurveysAndAssessmentsDTO : ModuleDTO
    {
        /// <summary>
        /// The base ModuleDTO constructor runs first and creates its eight lists. Then both sets
        /// here start empty.
        /// </summary>
        public ModuleSurveysAndAssessmentsDTO()
        {
            Surveys = new HashSet<IdNameStatusDTO>();
            Assessments = new HashSet<IdNameStatusDTO>();
        }

        public ICollection<IdNameStatusDTO> Surveys { get; set; }
        public ICollection<IdNameStatusDTO> Assessments { get; set; }
    }
}

/*
 * Bundles an assessment with its modules, module-to-module links and surveys. The constructor
 * starts the three lists empty, but Assessment stays null until set.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentFullDTO
    {
        public AssessmentFullDTO()
        {
            this.Modules = new List<ModuleDTO>();
            this.ModuleModules = new List<ModuleModuleDTO>();
            this.Surveys = new List<SurveyDTO>();
        }
        public AssessmentDTO Assessment { get; set; }
        public IList<ModuleDTO> Modules { get; set; }
        public IList<ModuleModuleDTO> ModuleModules { get; set; }
        public IList<SurveyDTO> Surveys { get; set; }
    }
}

/*
 * Bundles surveys with permissions, modules, module content display rows and child module links
 * under one Id. The constructor creates all four lists empty, so consumers can add or enumerate
 * without null checks.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class GeneralModuleSurveyModuleContentDTO
    {
        public int Id { get; set; }
        public List<SurveyNameWithPermsDTO> Surveys { get; set; }
        public List<ModuleDTO> Modules { get; set; }
        public List<ModuleContentDisplayDTO> ModuleContents { get; set; }
        public List<ModuleModuleDTO> ModuleModulesChildren { get; set; }
        public GeneralModuleSurveyModuleContentDTO()
        {
            Surveys = new List<SurveyNameWithPermsDTO>();
            Modules = new List<ModuleDTO>();
            ModuleContents = new List<ModuleContentDisplayDTO>();
            ModuleModulesChildren = new List<ModuleModuleDTO>();
        }
    }
}

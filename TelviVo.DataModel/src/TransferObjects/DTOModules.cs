/*
 * Describes a module with its scalar fields and eight related collections. ModuleHydratedDTO wraps
 * one such module together with its sub-modules, value lists, child module links and business
 * rules. Each constructor creates empty lists for most collections, so callers can add items
 * directly. The one exception is BusinessRules, which starts null.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleDTO
    {
        /// <summary>
        /// Creates all eight related lists empty, so a new module serializes or iterates with zero
        /// items instead of null.
        /// </summary>
        public ModuleDTO()
        {
            ModuleSurveys = new List<ModuleSurveyDTO>();
            ModuleModuleAssessments = new List<ModuleModuleAssessmentDTO>();
            ModuleAttributes = new List<ModuleAttributeDTO>();
            ModuleCategories = new List<ModuleCategoryDTO>();
            ModuleLayouts = new List<ModuleLayoutDTO>();
            ModulePermissions = new List<ModulePermissionDTO>();
            ModuleModulesLeft = new List<ModuleModuleDTO>();
            ModuleModulesRight = new List<ModuleModuleDTO>();
        }

        public int ModuleId { get; set; }
        public int ModuleTypeId { get; set; }
        /// <summary>
        /// OriginId and ModuleCategoryId are nullable, so a module can lack either one.
        /// </summary>
        public int? OriginId { get; set; }
        public int? ModuleCategoryId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int ModuleStatusTypeId { get; set; }

        public bool IsActive { get; set; }

        public bool IsPrimary { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        //Implicit Related Sets
        public List<ModuleSurveyDTO> ModuleSurveys { get; set; }
        /// <summary>
        /// These nodes are the top level of the alternating assessment tree. Their children are
        /// ModuleModuleAssessmentAltDTO nodes.
        /// </summary>
        public List<ModuleModuleAssessmentDTO> ModuleModuleAssessments { get; set; }
        public List<ModuleAttributeDTO> ModuleAttributes { get; set; }
        public List<ModuleCategoryDTO> ModuleCategories { get; set; }
        public List<ModuleLayoutDTO> ModuleLayouts { get; set; }
        public List<ModulePermissionDTO> ModulePermissions { get; set; }
        /// <summary>
        /// Both sides hold ModuleModuleDTO links. The code here does not fill either list; callers
        /// must populate them.
        /// </summary>
        public List<ModuleModuleDTO> ModuleModulesLeft { get; set; }
        public List<ModuleModuleDTO> ModuleModulesRight { get; set; }
    }

    public class ModuleHydratedDTO
    {
        /// <summary>
        /// Module gets a fresh ModuleDTO, so its eight lists already exist. BusinessRules is not
        /// created, so readers must handle null.
        /// </summary>
        public ModuleHydratedDTO()
        {
            Module = new ModuleDTO();
            SubModules = new List<SubModuleDTO>();
            ModuleValues = new List<ModuleValueListDTO>();
            ModuleModulesChildren = new List<ModuleModuleDTO>();
        }

        public ModuleDTO Module { get; set; }
        
        public List<BusinessRuleDTO> BusinessRules { get; set; }
        
        public List<SubModuleDTO> SubModules { get; set; }
        
        public List<ModuleValueListDTO> ModuleValues { get; set; }

        public List<ModuleModuleDTO> ModuleModulesChildren { get; set; }

    }
}

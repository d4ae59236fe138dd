/*
 * Holds a link record between two modules, built field by field from a ModuleModule entity, plus a
 * grouping of module contents reached through one such link.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleModuleDTO
    {
        public ModuleModuleDTO()
        {
        }

        /// <summary>
        /// Copies every entity field except DisplayOrder. That field is left at 0 because this
        /// constructor never sets it.
        /// </summary>
        public ModuleModuleDTO(ModuleModule moduleModule)
        {
            this.ModuleModuleId = moduleModule.ModuleModuleId;
            this.LeftModuleId = moduleModule.LeftModuleId;
            this.LeftModuleAlias = moduleModule.LeftModuleAlias;
            this.RightModuleId = moduleModule.RightModuleId;
            this.RightModuleAlias = moduleModule.RightModuleAlias;
            this.Name = moduleModule.Name;
            this.ModuleModuleTypeId = moduleModule.ModuleModuleTypeId;
            this.Created = moduleModule.Created;
            this.Modified = moduleModule.Modified;
            this.CreatedByUserId = moduleModule.CreatedByUserId;
            this.LastModifiedByUserId = moduleModule.LastModifiedByUserId;
        }

        public int ModuleModuleId { get; set; }

        public int LeftModuleId { get; set; }

        public string LeftModuleAlias { get; set; }

        public int RightModuleId { get; set; }
        
        public string RightModuleAlias { get; set; }

        public int ModuleModuleTypeId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Only a direct assignment sets this. Both constructors leave it at 0.
        /// </summary>
        public int DisplayOrder { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }
    }

    /// <summary>
    /// Ties one ModuleContentId and ModuleModuleId to the module contents reached through that
    /// link.
    /// </summary>
    public class ModuleModuleRelatedModuleContentDTO
    {
        public ModuleModuleRelatedModuleContentDTO()
        {
            // Starts with an empty list, so callers can add RelatedModuleContents without a null
            // check.
            RelatedModuleContents = new List<ModuleContentHydratedDTO>();
        }
        public int ModuleContentId { get; set; }
        public int ModuleModuleId { get; set; }
        public List<ModuleContentHydratedDTO> RelatedModuleContents { get; set; }
    }
}

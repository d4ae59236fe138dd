/*
 * Extends the base module content transfer object with its documents, attribute contents and
 * precomputed permissions. The entity constructor converts entity collections element by element
 * on top of what the base constructor copies.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleContentHydratedDTO : ModuleContentDTO
    {
        public ModuleContentHydratedDTO()
        {
            ModuleContentDocuments = new List<ModuleContentDocumentDTO>();
            // The parameterless constructor uses a HashSet here, while the entity constructor
            // assigns a List, so code should rely only on the ICollection interface.
            ModuleAttributeContents = new HashSet<ModuleAttributeContentDTO>();
            PreComputedModuleContentPermissions = new List<PreComputedModuleContentPermissionDTO>();
        }

        /// <summary>
        /// Unlike ModuleAttributeDTO, this constructor has no null check: a null
        /// ModuleAttributeContents or ModuleContentDocuments makes Select throw
        /// ArgumentNullException. ToList runs each projection at once, so the DTOs are built inside
        /// this constructor.
        /// </summary>
        public ModuleContentHydratedDTO(ModuleContent entity) : base(entity)
        {
            ModuleAttributeContents = entity.ModuleAttributeContents.Select(e => new ModuleAttributeContentDTO(e)).ToList();
            ModuleContentDocuments = entity.ModuleContentDocuments.Select(e => new ModuleContentDocumentDTO(e)).ToList();
        }

        public virtual ICollection<ModuleContentDocumentDTO> ModuleContentDocuments { get; set; }

        public virtual ICollection<ModuleAttributeContentDTO> ModuleAttributeContents { get; set; }

        public virtual ICollection<PreComputedModuleContentPermissionDTO> PreComputedModuleContentPermissions { get; set; }

    }

    public class ModuleContentHydratedResult
    {
        public List<ModuleContentHydratedDTO> value { get; set; }
    }
}

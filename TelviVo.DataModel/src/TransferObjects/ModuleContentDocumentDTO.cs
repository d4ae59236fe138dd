/*
 * Copies a module content document entity into a transfer object that holds its ids, document Guid
 * and audit fields. The copy goes field by field and involves no collections.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleContentDocumentDTO
    {
        public int ModuleContentDocumentId { get; set; }
        public int ModuleContentId { get; set; }

        public Guid DocumentGuid { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// Leaves every property at its default, for callers that set the values themselves.
        /// </summary>
        public ModuleContentDocumentDTO()
        {
        }

        /// <summary>
        /// Throws NullReferenceException on a null entity, since the first line reads from it.
        /// </summary>
        public ModuleContentDocumentDTO(ModuleContentDocument entity)
        {
            ModuleContentDocumentId = entity.ModuleContentDocumentId;
            ModuleContentId = entity.ModuleContentId;
            DocumentGuid = entity.DocumentGuid;
            Created = entity.Created;
            Modified = entity.Modified;
            CreatedByUserId = entity.CreatedByUserId;
            LastModifiedByUserId = entity.LastModifiedByUserId;
        }
    }
}

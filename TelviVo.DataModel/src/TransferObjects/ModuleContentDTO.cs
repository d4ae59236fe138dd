/*
 * Two transfer shapes of module content: a flat one copied field by field from the entity, and a
 * fuller one that extends the hydrated form with generic attribute contents and related contents.
 * The fuller one can be built empty or from a hydrated DTO, and both paths leave its two added
 * collections non-null.
 */
namespace TelviVo.DataModel.TransferObjects
{
	using System;
	using System.Collections.Generic;
	using Entities;

	public class ModuleContentDTO
	{
		public int ModuleContentId { get; set; }
		public int ModuleId { get; set; }
		/// <summary>
		/// Nullable, unlike OriginId; the entity constructor copies a null as is.
		/// </summary>
		public int? OriginContentId { get; set; }
		public int OriginId { get; set; }
		public bool IsDeleted { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }

		public ModuleContentDTO()
		{
		}

		/// <summary>
		/// Copies the scalar fields only; nothing else is read from the entity.
		/// </summary>
		public ModuleContentDTO(ModuleContent entity)
		{
			ModuleContentId = entity.ModuleContentId;
			ModuleId = entity.ModuleId;
			OriginContentId = entity.OriginContentId;
			OriginId = entity.OriginId;
			IsDeleted = entity.IsDeleted;
			CreatedByUserId = entity.CreatedByUserId;
			LastModifiedByUserId = entity.LastModifiedByUserId;
			Created = entity.Created;
			Modified = entity.Modified;
		}
	}

	public class ModuleContentFullDTO : ModuleContentHydratedDTO
	{
		/// <summary>
		/// ModuleAttributeContents, ModuleContentDocuments and PreComputedModuleContentPermissions are
		/// shared by reference with the source DTO, so changes through either object show in both;
		/// the two added collections always start empty.
		/// </summary>
		public ModuleContentFullDTO(ModuleContentHydratedDTO dto)
		{
			ModuleContentId = dto.ModuleContentId;
			ModuleId = dto.ModuleId;
			OriginContentId = dto.OriginContentId;
			OriginId = dto.OriginId;
			IsDeleted = dto.IsDeleted;
			CreatedByUserId = dto.CreatedByUserId;
			LastModifiedByUserId = dto.LastModifiedByUserId;
			Created = dto.Created;
			Modified = dto.Modified;
			ModuleAttributeContents = dto.ModuleAttributeContents;
			ModuleContentDocuments = dto.ModuleContentDocuments;
			PreComputedModuleContentPermissions = dto.PreComputedModuleContentPermissions;
			GenericAttributeContents = new List<GenericAttributeContentDTO>();
			PrimaryRelatedModuleContents = new HashSet<RelatedModuleContentFullDTO>();
		}

		public virtual ICollection<RelatedModuleContentFullDTO> PrimaryRelatedModuleContents { get; set; }
		public virtual ICollection<GenericAttributeContentDTO> GenericAttributeContents { get; set; }

		/// <summary>
		/// PrimaryRelatedModuleContents is a HashSet, so adding an item equal to one already
		/// present leaves it unchanged.
		/// </summary>
		public ModuleContentFullDTO()
		{
			PrimaryRelatedModuleContents = new HashSet<RelatedModuleContentFullDTO>();
			GenericAttributeContents = new List<GenericAttributeContentDTO>();
		}
	}
}

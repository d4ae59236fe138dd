/*
 * Copies a document entity's metadata (name, file, summary, version, owner, location and size)
 * into a transfer object. The two constructors leave the permission properties differently: the
 * default one starts DocumentPermissions as an empty list, while the entity constructor does not
 * chain to it and copies no permissions, so DocumentPermissions stays null there.
 * UserDocumentPermissions is set by neither, so whoever loads a caller's permissions must fill it.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
	public class DocumentDTO
	{
		public DocumentDTO()
		{
			// Starts with an empty list so permissions can be added without a null check.
			DocumentPermissions = new List<DocumentPermissionDTO>();
		}

		/// <summary>
		/// Does not call this(), so DocumentPermissions and UserDocumentPermissions stay null after
		/// this constructor.
		/// </summary>
		public DocumentDTO(Entities.Document entity)
		{
			this.DocumentId = entity.DocumentId;
			this.DocumentGuid = entity.DocumentGuid;
			this.ValueListValueId = entity.ValueListValueId;
			this.Name = entity.Name;
			this.File = entity.File;
			this.Summary = entity.Summary;
			this.Version = entity.Version;
			this.DocumentDate = entity.DocumentDate;
			this.OwnerUserId = entity.OwnerUserId;
			this.OwnerGroupId = entity.OwnerGroupId;
			this.Lat = entity.Lat;
			this.Lon = entity.Lon;
			this.Length = entity.Length;
			this.Width = entity.Width;
			this.Created = entity.Created;
			this.Modified = entity.Modified;
			this.CreatedByUserId = entity.CreatedByUserId;
			this.LastModifiedByUserId = entity.LastModifiedByUserId;
		}

		public int DocumentId { get; set; }
		public Guid DocumentGuid { get; set; }
		/// <summary>
		/// Null when the document is not tied to a value list value.
		/// </summary>
		public int? ValueListValueId { get; set; }
		public string Name { get; set; }
		public string File { get; set; }
		public string Summary { get; set; }
		public int Version { get; set; }
		public DateTimeOffset DocumentDate { get; set; }
		/// <summary>
		/// Owner user and owner group are both nullable, so a document may have either, both or
		/// neither.
		/// </summary>
		public int? OwnerUserId { get; set; }
		public int? OwnerGroupId { get; set; }
		/// <summary>
		/// Lat and Lon are nullable, so a missing location stays null rather than becoming zero.
		/// </summary>
		public decimal? Lat { get; set; }
		public decimal? Lon { get; set; }
		public decimal? Length { get; set; }
		public decimal? Width { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }

		/// <summary>
		/// Based on base setting (default) for document.
		/// For module content documents this should always be null since the security is in the Module Content Permissions
		/// </summary>
		public virtual List<DocumentPermissionDTO> DocumentPermissions { get; set; }

		/// <summary>
		/// Permissions for the given user (if they have access)
		/// </summary>
		public virtual DocumentPermissionDTO UserDocumentPermissions { get; set; }

	}
}

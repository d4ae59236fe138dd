/*
 * Defines a flat transfer object for a module attribute and a smaller ModuleAttributeItem that
 * carries only an id, a field type and three flags. The entity constructor first chains to the
 * parameterless one, so both calculation lists exist before anything is added. It then copies
 * scalar fields one by one from a ModuleAttribute. Finally it converts the entity's calculation
 * collections into CalculationDTO and CalculationModuleAttributeDTO lists. Not every property has
 * a counterpart in that copy, so some values keep their defaults unless a caller sets them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{   public class ModuleAttributeDTO
    {
        public int ModuleAttributeId { get; set; }

        public int ModuleId { get; set; }

        public int? ValueListId { get; set; }

        public int FieldTypeId { get; set; }

        public int DisplayTypeId { get; set; }

        public int ModuleAttributeTypeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string OriginName { get; set; }

        public int OriginId { get; set; }

        public string DefaultValue { get; set; }

        public string DataMask { get; set; }

        public string UrlLabel { get; set; }

        public string UrlLink { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsActive { get; set; }

        public bool Read { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public bool IsRecordPermission { get; set; }

        public bool IsSearchDefaultDisplay { get; set; }

        public int DisplayOrder { get; set; }

        public bool IsRequired { get; set; }

        public bool IsPrimaryAttribute { get; set; }

        public bool IsEditable { get; set; }

        public string HoverOverText { get; set; }

        public DateTimeOffset? MinDate { get; set; }

        public DateTimeOffset? MaxDate { get; set; }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public int? MinSelection { get; set; }

        public int? MaxSelection { get; set; }

        public int? MinIntValue { get; set; }

        public int? MaxIntValue { get; set; }

        public decimal? MinDecValue { get; set; }

        public decimal? MaxDecValue { get; set; }

        public string RegEx { get; set; }

        public int? Precision { get; set; }

        public bool DisplayOnDevice { get; set; }

        public bool IsSimpleSearchAttribute { get; set; }

        public bool IsMobileSearch { get; set; }

        public int? IsMobileSearchDisplayOrder { get; set; }

        public string Prefix { get; set; }

        public string Suffix { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        public ICollection<CalculationDTO> Calculations { get; set; }

        public ICollection<CalculationModuleAttributeDTO> CalculationModuleAttributes { get; set; }

        public int? CascadeParentModuleAttributeId { get; set; }

        public bool IsVisible { get; set; }

        public bool IsCommaFormatted { get; set; }
        public bool IsScannableSearch { get; set; }

        /// <summary>
        /// Starts both collections as empty lists rather than null, so callers and the entity
        /// constructor can add to them without null checks.
        /// </summary>
        public ModuleAttributeDTO()
        {
            Calculations = new List<CalculationDTO>();
            CalculationModuleAttributes = new List<CalculationModuleAttributeDTO>();
        }

        /// <summary>
        /// Requires a non-null entity, because the first member access would throw
        /// NullReferenceException. The this() call runs first, so Calculations and
        /// CalculationModuleAttributes are already empty lists. Some properties are never assigned
        /// here: DataMask, Read, Update, Delete, IsRecordPermission, IsMobileSearch,
        /// IsMobileSearchDisplayOrder, Prefix, Suffix and IsVisible. They keep their type defaults
        /// of false, zero or null.
        /// </summary>
        public ModuleAttributeDTO(ModuleAttribute entity) : this()
        {
            ModuleAttributeId = entity.ModuleAttributeId;
            ModuleId = entity.ModuleId;
            ValueListId = entity.ValueListId;
            FieldTypeId = entity.FieldTypeId;
            DisplayTypeId = entity.DisplayTypeId;
            ModuleAttributeTypeId = entity.ModuleAttributeTypeId;
            Name = entity.Name;
            Description = entity.Description;
            OriginName = entity.OriginName;
            OriginId = entity.OriginId;
            DefaultValue = entity.DefaultValue;
            UrlLabel = entity.UrlLabel;
            UrlLink = entity.UrlLink;
            IsDeleted = entity.IsDeleted;
            IsActive = entity.IsActive;
            IsSearchDefaultDisplay = entity.IsSearchDefaultDisplay;
            DisplayOrder = entity.DisplayOrder;
            IsRequired = entity.IsRequired;
            IsPrimaryAttribute = entity.IsPrimaryAttribute;
            IsEditable = entity.IsEditable;
            HoverOverText = entity.HoverOverText;
            MinDate = entity.MinDate;
            MaxDate = entity.MaxDate;
            MinLength = entity.MinLength;
            MaxLength = entity.MaxLength;
            MinSelection = entity.MinSelection;
            MaxSelection = entity.MaxSelection;
            MinIntValue = entity.MinIntValue;
            MaxIntValue = entity.MaxIntValue;
            MinDecValue = entity.MinDecValue;
            MaxDecValue = entity.MaxDecValue;
            RegEx = entity.RegEx;
            Precision = entity.Precision;
            DisplayOnDevice = entity.DisplayOnDevice;
            IsSimpleSearchAttribute = entity.IsSimpleSearchAttribute;
            Created = entity.Created;
            Modified = entity.Modified;
            CreatedByUserId = entity.CreatedByUserId;
            LastModifiedByUserId = entity.LastModifiedByUserId;
            IsCommaFormatted = entity.IsCommaFormatted;
            CascadeParentModuleAttributeId = entity.CascadeParentModuleAttributeId;
            IsScannableSearch = entity.IsScannableSearch;
            // A null navigation collection is skipped, which leaves the empty list from the
            // parameterless constructor in place instead of a null.
            if (entity.Calculations != null)
            {
                // ToList takes a single snapshot of the entity collection, and each element
                // becomes a new CalculationDTO, added in enumeration order.
                foreach (var e in entity.Calculations.ToList())
                    Calculations.Add(new CalculationDTO(e));
            }
            // Uses the same null handling and snapshot as for Calculations, producing one
            // CalculationModuleAttributeDTO per element.
            if (entity.CalculationModuleAttributes != null)
            {
                foreach (var e in entity.CalculationModuleAttributes.ToList())
                    CalculationModuleAttributes.Add(new CalculationModuleAttributeDTO(e));
            }
        }
    }

    /// <summary>
    /// Holds only an attribute's id, field type and three flags, without the validation limits,
    /// audit fields or calculations of ModuleAttributeDTO.
    /// </summary>
    public class ModuleAttributeItem
    {
        public int ModuleAttributeId { get; set; }
        public int FieldTypeId { get; set; }
        public bool IsPrimaryAttribute { get; set; }
        public bool IsMobileSearch { get; set; }
        public bool IsRecordPermission { get; set; }
    }
}

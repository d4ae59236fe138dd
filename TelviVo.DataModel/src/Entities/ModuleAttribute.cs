/*
 * Defines the ModuleAttribute entity. It holds a flat set of settings for one attribute of a
 * module: type ids, validation bounds, display and search flags, and created and modified stamps.
 * It also has foreign keys to its module, origin and value list, and child collections that link
 * it to actions, calculations, conditions, content, permissions, panels and tabs. The constructor
 * gives every child collection an empty HashSet, so a new instance can take children at once.
 * Identity comes from ModuleAttributeId through Id, and from a Guid that is created on first read
 * when none is stored. Equality is handed to Compare.IsEqual, while GetHashCode folds a chosen
 * subset of the scalar properties and SyntheticKey into one int.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class ModuleAttribute : IEntity, IMetaGuid
    {
        /// <summary>
        /// Starts each of the eleven child collections as an empty HashSet, so callers can Add to
        /// or enumerate them on a new instance without a null check. The single-valued navigations
        /// Module, Origin and ValueList are not set here and start out null.
        /// </summary>
        public ModuleAttribute()
        {
            ActionModuleAttributes = new HashSet<ActionModuleAttribute>();
            Calculations = new HashSet<Calculation>();
            CalculationModuleAttributes = new HashSet<CalculationModuleAttribute>();
            CategoryFilters = new HashSet<CategoryFilter>();
            DisplayFields = new HashSet<DisplayField>();
            // ModuleAttributeCondition hashes on ModuleAttributeId, ConditionId and SyntheticKey.
            // This set therefore finds a condition by Contains or Remove only while those three
            // keep the values they had when it was added.
            ModuleAttributeConditions = new HashSet<ModuleAttributeCondition>();
            ModuleAttributeContents = new HashSet<ModuleAttributeContent>();
            ModuleAttributeMappings = new HashSet<ModuleAttributeMapping>();
            ModuleAttributePermissions = new HashSet<ModuleAttributePermission>();
            PanelModuleAttributes = new HashSet<PanelModuleAttribute>();
            Tabs = new HashSet<Tab>();
        }

        public int ModuleAttributeId { get; set; }
        public Guid ModuleAttributeGuid { get; set; }
        public int ModuleId { get; set; }
        /// <summary>
        /// Nullable, so an attribute may have no value list. In GetHashCode a missing value
        /// contributes 0, the same as a stored 0.
        /// </summary>
        public int? ValueListId { get; set; }
        public int FieldTypeId { get; set; }
        public int DisplayTypeId { get; set; }
        public int ModuleAttributeTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string OriginName { get; set; }
        public int OriginId { get; set; }
        public string DefaultValue { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool IsRecordPermission { get; set; }
        public string DataMask { get; set; }
        public string UrlLabel { get; set; }
        public string UrlLink { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsActive { get; set; }
        public bool IsSearchDefaultDisplay { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsRequired { get; set; }
        public bool IsPrimaryAttribute { get; set; }
        public bool IsEditable { get; set; }
        public bool IsPrimaryBadge { get; set; }
        public bool IsVisible { get; set; }
        public string HoverOverText { get; set; }
        /// <summary>
        /// Each Min/Max bound from here to MaxDecValue is nullable, so it can be left unset. An
        /// unset bound hashes to 0 in GetHashCode.
        /// </summary>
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
        public bool IsScannableSearch { get; set; }
        public int? IsMobileSearchDisplayOrder { get; set; }
        public string CategoryFilterNumericRanges { get; set; }
        public string Prefix { get; set; }
        public bool IsCommaFormatted { get; set; }
        public string Suffix { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public int? CascadeParentModuleAttributeId { get; set; }
        public bool DisplayImage { get; set; }

        public virtual ICollection<ActionModuleAttribute> ActionModuleAttributes { get; set; }
        public virtual ICollection<Calculation> Calculations { get; set; }
        public virtual ICollection<CalculationModuleAttribute> CalculationModuleAttributes { get; set; }
        public virtual ICollection<CategoryFilter> CategoryFilters { get; set; }
        public virtual ICollection<DisplayField> DisplayFields { get; set; }
        public virtual Module Module { get; set; }
        public virtual Origin Origin { get; set; }
        public virtual ValueList ValueList { get; set; }
        public virtual ICollection<ModuleAttributeCondition> ModuleAttributeConditions { get; set; }
        public virtual ICollection<ModuleAttributeContent> ModuleAttributeContents { get; set; }
        public virtual ICollection<ModuleAttributeMapping> ModuleAttributeMappings { get; set; }
        public virtual ICollection<ModuleAttributePermission> ModuleAttributePermissions { get; set; }
        public virtual ICollection<PanelModuleAttribute> PanelModuleAttributes { get; set; }
        public virtual ICollection<Tab> Tabs { get; set; }

        /// <summary>
        /// Returns ModuleAttributeGuid when it is set. When it is Guid.Empty, it generates a new
        /// Guid, stores it in ModuleAttributeGuid and returns it, so the first read fixes the value
        /// and later reads return the same one. Reading this property can therefore change the
        /// entity's state.
        /// </summary>
        public Guid Guid
        {
            get { return (ModuleAttributeGuid != Guid.Empty) ? ModuleAttributeGuid : (ModuleAttributeGuid = Guid.NewGuid()); }
        }
        /// <summary>
        /// Overwrites ModuleAttributeGuid directly with any value, including Guid.Empty. After
        /// Guid.Empty, the next read of Guid generates a fresh value.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            ModuleAttributeGuid = guid;
        }
        /// <summary>
        /// Never filled in automatically, unlike ModuleAttributeGuid. It is the only Guid that
        /// enters GetHashCode.
        /// </summary>
        public Guid SyntheticKey { get; set;}
        /// <summary>
        /// Exposes the integer key required by IEntity. It is 0 on a new instance and is not part
        /// of GetHashCode.
        /// </summary>
        public int Id => ModuleAttributeId;
        public bool HasChildChanged { get; set; }

        /// <summary>
        /// Hash-based collections need objects that Equals reports as equal to also return the same
        /// GetHashCode. Compare.IsEqual and the field list below must therefore agree on which
        /// properties matter.
        /// </summary>
        public override bool Equals(object obj)  => Compare.IsEqual(this, obj);

        /// <summary>
        /// Folds 31 values in order with hash = hash * 9967 ^ next, starting from 0. This runs
        /// inside unchecked, so the multiply wraps on overflow instead of throwing. Example:
        /// ModuleId 5 gives 0*9967 ^ 5 = 5, and a null ValueListId then gives 5*9967 ^ 0 = 49835.
        /// Null strings and empty nullables contribute 0, and bools contribute 1 for true and 0 for
        /// false. ModuleAttributeId, ModuleAttributeGuid, the audit fields and several display and
        /// search flags are left out, so entities that differ only in those hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 0;
            const int prime = 9967;

            unchecked
            {
                hash = (hash * prime) ^ ModuleId.GetHashCode();
                hash = (hash * prime) ^ ValueListId.GetHashCode();
                hash = (hash * prime) ^ FieldTypeId.GetHashCode();
                hash = (hash * prime) ^ DisplayTypeId.GetHashCode();
                hash = (hash * prime) ^ (Name == null ? 0 : Name.GetHashCode());
                hash = (hash * prime) ^ (Description == null ? 0 : Description.GetHashCode());
                hash = (hash * prime) ^ (OriginName == null ? 0 : OriginName.GetHashCode());
                hash = (hash * prime) ^ OriginId.GetHashCode();
                hash = (hash * prime) ^ (UrlLabel == null ? 0 : UrlLabel.GetHashCode());
                hash = (hash * prime) ^ (UrlLink == null ? 0 : UrlLink.GetHashCode());
                hash = (hash * prime) ^ IsDeleted.GetHashCode();
                hash = (hash * prime) ^ IsActive.GetHashCode();
                hash = (hash * prime) ^ IsSearchDefaultDisplay.GetHashCode();
                hash = (hash * prime) ^ DisplayOrder.GetHashCode();
                hash = (hash * prime) ^ IsRequired.GetHashCode();
                hash = (hash * prime) ^ IsPrimaryAttribute.GetHashCode();
                hash = (hash * prime) ^ IsEditable.GetHashCode();
                hash = (hash * prime) ^ (HoverOverText == null ? 0 :HoverOverText.GetHashCode());
                hash = (hash * prime) ^ MinDate.GetHashCode();
                hash = (hash * prime) ^ MaxDate.GetHashCode();
                hash = (hash * prime) ^ MinLength.GetHashCode();
                hash = (hash * prime) ^ MaxLength.GetHashCode();
                hash = (hash * prime) ^ MinSelection.GetHashCode();
                hash = (hash * prime) ^ MaxSelection.GetHashCode();
                hash = (hash * prime) ^ MinIntValue.GetHashCode();
                hash = (hash * prime) ^ MaxIntValue.GetHashCode();
                hash = (hash * prime) ^ MinDecValue.GetHashCode();
                hash = (hash * prime) ^ MaxDecValue.GetHashCode();
                hash = (hash * prime) ^ (RegEx == null ? 0 : RegEx.GetHashCode());
                hash = (hash * prime) ^ Precision.GetHashCode();
                // SyntheticKey is folded last. Two attributes with identical values in the other
                // 30 inputs differ in hash only through it.
                hash = (hash * prime) ^ SyntheticKey.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Repeats thirteen of the outer class's property names and types and holds no reference to
        /// a ModuleAttribute instance. It is reached as ModuleAttribute.ModuleAttributeAnnotations.
        /// </summary>
        public class ModuleAttributeAnnotations
        {
            public int DisplayOrder { get; set; }

            public int DisplayTypeId { get; set; }

            public int FieldTypeId { get; set; }

            public bool IsActive { get; set; }

            public bool IsDeleted { get; set; }

            public bool IsSearchDefaultDisplay { get; set; }

            public bool IsEditable { get; set; }

            public bool IsPrimaryAttribute { get; set; }

            public bool IsRequired { get; set; }

            public int ModuleAttributeId { get; set; }

            public int ModuleId { get; set; }

            public string Name { get; set; }

            public int OriginId { get; set; }
        }
    }
}

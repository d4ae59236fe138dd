/*
 * Defines the record that ties one ModuleContent to one ModuleAttribute and carries a DataTypeId,
 * a delete flag and a nullable calculation status. Typed values sit in nine child collections, one
 * per storage kind, and the constructor starts all of them empty. Unlike ModuleAttribute it has no
 * Guid or SyntheticKey. Its hash therefore depends only on the two foreign keys, the data type and
 * IsDeleted.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class ModuleAttributeContent : IEntity
    {
        #region Constructor
        /// <summary>
        /// Starts all nine child collections empty so values can be added to a new instance at
        /// once. ModuleContent and ModuleAttribute stay null until assigned.
        /// </summary>
        public ModuleAttributeContent()
        {
            ModuleAttributeContentBits = new HashSet<ModuleAttributeContentBit>();
            ModuleAttributeContentDecimals = new HashSet<ModuleAttributeContentDecimal>();
            ModuleAttributeContentInts = new HashSet<ModuleAttributeContentInt>();
            ModuleAttributeContentTexts = new HashSet<ModuleAttributeContentText>();
            ModuleAttributeContentValues = new HashSet<ModuleAttributeContentValue>();
            ModuleAttributeContentVarchars = new HashSet<ModuleAttributeContentVarchar>();
            ModuleAttributeContentUserGroups = new HashSet<ModuleAttributeContentUserGroup>();
            ModuleAttributeContentDateTimeOffsets = new HashSet<ModuleAttributeContentDateTimeOffset>();
            ModuleAttributeContentGeographies = new HashSet<ModuleAttributeContentGeography>();
        }
        #endregion

        public int ModuleAttributeContentId { get; set; }
        public int ModuleContentId { get; set; }
        public int ModuleAttributeId { get; set; }
        public int DataTypeId { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        /// <summary>
        /// Nullable and not part of GetHashCode.
        /// </summary>
        public int? CalculationStatusTypeId { get; set; }

        public virtual ModuleContent ModuleContent { get; set; }
        public virtual ICollection<ModuleAttributeContentBit> ModuleAttributeContentBits { get; set; }
        public virtual ICollection<ModuleAttributeContentDecimal> ModuleAttributeContentDecimals { get; set; }
        public virtual ICollection<ModuleAttributeContentInt> ModuleAttributeContentInts { get; set; }
        public virtual ICollection<ModuleAttributeContentText> ModuleAttributeContentTexts { get; set; }
        public virtual ICollection<ModuleAttributeContentValue> ModuleAttributeContentValues { get; set; }
        public virtual ICollection<ModuleAttributeContentVarchar> ModuleAttributeContentVarchars { get; set; }
        public virtual ICollection<ModuleAttributeContentDateTimeOffset> ModuleAttributeContentDateTimeOffsets { get; set; }
        public virtual ICollection<ModuleAttributeContentUserGroup> ModuleAttributeContentUserGroups { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
        public virtual ICollection<ModuleAttributeContentGeography> ModuleAttributeContentGeographies { get; set; }
        public int Id => ModuleAttributeContentId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        /// <summary>
        /// Uses prime 397 instead of 9967 and folds four inputs. Example: ModuleContentId 10 and
        /// ModuleAttributeId 4 give 10*397 ^ 4 = 3970 ^ 4 = 3974, before DataTypeId and IsDeleted
        /// (1 or 0) are folded in. ModuleAttributeContentId is excluded, so an unsaved copy with
        /// the same fields hashes like the saved row.
        /// </summary>
        public override int GetHashCode()
        {
            const int hash = 0, prime = 397;

            unchecked
            {
                return ((((hash*prime) ^ ModuleContentId.GetHashCode())*prime ^ ModuleAttributeId.GetHashCode())*prime ^ DataTypeId.GetHashCode())*prime ^ IsDeleted.GetHashCode();
            }
        }

        /// <summary>
        /// Lists five of the outer entity's property names and types and holds no reference to an
        /// instance.
        /// </summary>
        public class ModuleAttributeContentAnnotations
        {
            public int DataTypeId { get; set; }

            public bool IsDeleted { get; set; }

            public int ModuleAttributeContentId { get; set; }

            public int ModuleAttributeId { get; set; }

            public int ModuleContentId { get; set; }
        }
    }
}

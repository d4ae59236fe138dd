/*
 * Describes one column of a report: the module attribute shown, its display order, and optional
 * aggregate, display group and sort settings. It follows the IEntity/IMetaGuid pattern with a
 * lazily generated Guid, and unlike most neighbours its hash includes that Guid.
 */
namespace TelviVo.DataModel.Entities
{
    using System;

    public partial class DisplayField : IEntity, IMetaGuid
    {
        public int DisplayFieldId { get; set; }
        public System.Guid DisplayFieldGuid { get; set; }
        public int ReportId { get; set; }
        public int ModuleAttributeId { get; set; }
        public Nullable<int> AggregateFunctionId { get; set; }
        public Nullable<int> GenericFilterConditionPropertyTypeId { get; set; }
        public int DisplayOrder { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Nullable<int> ReportDisplayGroupId { get; set; }
        /// <summary>
        /// SortOrder and SortDescending are each nullable on their own, so a field may have
        /// neither, either or both set.
        /// </summary>
        public Nullable<int> SortOrder { get; set; }
        public Nullable<bool> SortDescending { get; set; }
    
        public virtual Report Report { get; set; }
        public virtual AggregateFunction AggregateFunction { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
        public virtual ReportDisplayGroup ReportDisplayGroup { get; set; }

        public Guid Guid
        {
            get
            {
                return DisplayFieldGuid == Guid.Empty
                    ? DisplayFieldGuid = Guid.NewGuid()
                    : DisplayFieldGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            this.DisplayFieldGuid = guid;
        }
        public Guid SyntheticKey { get; set; }
        public int Id
        {
            get { return DisplayFieldId; }
        }
        public bool HasChildChanged { get; set; }
        public partial class DisplayFieldAnnotations
        {
            public int DisplayFieldId { get; set; }
            public int ReportId { get; set; }
            public int ModuleAttributeId { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Hashes ReportId, ModuleAttributeId, Guid and SyntheticKey. Reading Guid rather than
            // DisplayFieldGuid means hashing a field with no Guid assigns one first; that keeps
            // the hash stable, but calling SetGuid later changes it, so set the Guid before the
            // field enters a hashed collection. Example: ReportId 1 and ModuleAttributeId 2 give
            // 9967, then (9967 ^ 2) * 9967 = 99321155 before the Guid.
            return
                ((((unchecked(0 * 9967)
                                ^ ReportId.GetHashCode()) * 9967
                                ^ ModuleAttributeId.GetHashCode()) * 9967
                                ^ Guid.GetHashCode()) * 9967
                                ^ SyntheticKey.GetHashCode());
        }
    }
}

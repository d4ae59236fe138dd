/*
 * Holds one value for a condition in several nullable slots (Value, Int, String, DateTimeOffset,
 * Decimal held as text, Bit, UserGroup), with optional geo and value-list navigations and a
 * sub-module flag. Id, the lazily generated Guid and SyntheticKey follow the same pattern as
 * Condition, and equality goes through Compare.IsEqual.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class ConditionValue : IEntity, IMetaGuid
    {
        public int ConditionValueId { get; set; }
        public System.Guid ConditionValueGuid { get; set; }
        public int ConditionId { get; set; }
        public Nullable<int> Value { get; set; }
        public Nullable<int> Int { get; set; }
        public string String { get; set; }
        public Nullable<System.DateTimeOffset> DateTimeOffset { get; set; }
        /// <summary>
        /// Decimal is a string, so hashing works on text: "1.0" and "1.00" count as different
        /// values here.
        /// </summary>
        public string Decimal { get; set; }
        public Nullable<bool> Bit { get; set; }
        public Nullable<int> UserGroup { get; set; }
        public Nullable<int> ConditionValueGeoId { get; set; }
        public Nullable<bool> IsPrimarySubModule { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual Condition Condition { get; set; }
        public virtual ConditionValueGeo ConditionValueGeo { get; set; }
        public virtual ValueListValue ValueListValue { get; set; }
        public int Id
        {
            get { return ConditionValueId; }
        }
        public Guid Guid
        {
            get
            {
                return ConditionValueGuid == Guid.Empty
                    ? ConditionValueGuid = Guid.NewGuid()
                    : ConditionValueGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            this.ConditionValueGuid = guid;
        }
        public Guid SyntheticKey { get; set; }

        public bool HasChildChanged { get; set; }

        public partial class ConditionValueAnnotations
        {
            public int ConditionValueId { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Only Value, Int, String, DateTimeOffset and Decimal are hashed; Bit, UserGroup,
            // ConditionValueGeoId, IsPrimarySubModule, ConditionId and SyntheticKey are not. Null
            // slots contribute 0. Example with only Int = 4: h is 0 after Value, (0 ^ 4) * 9967 =
            // 39868 after Int, and 39868 * 9967 = 397364356 after String.
            return
                (((((unchecked(0 * 9967)
                                ^ Value.GetHashCode()) * 9967
                                ^ Int.GetHashCode()) * 9967
                                ^ (String == null ? 0 : String.GetHashCode())) * 9967
                                ^ DateTimeOffset.GetHashCode()) * 9967
                                ^ (Decimal == null ? 0 : Decimal.GetHashCode()));
        }
    }
}

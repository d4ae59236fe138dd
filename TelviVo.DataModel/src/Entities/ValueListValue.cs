/*
 * Represents one value in a value list as an entity with audit stamps, a deleted flag, ordering
 * and display attributes, and navigation to the records related to it. Identity comes from the
 * integer key, exposed as Id, and from a GUID created lazily on first read of Guid. Equality is
 * delegated to Compare.IsEqual, while hashing uses a fixed subset of content fields.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class ValueListValue : IEntity, IMetaGuid
    {
        /// <summary>
        /// Lowercase alias over the same backing property as Guid and SetGuid, but its getter
        /// returns Guid.Empty as it is instead of creating a new GUID.
        /// </summary>
        public Guid guid
        {
            get { return ValueListValueGuid; }
            set { ValueListValueGuid = value; }
        }

        /// <summary>
        /// Reading this getter has a side effect: an empty ValueListValueGuid is replaced by a new
        /// random GUID and returned, so the first read fixes the identity and later reads return
        /// that same value.
        /// </summary>
        public Guid Guid {
            get
            {
                if (ValueListValueGuid != Guid.Empty) return ValueListValueGuid;

                return ValueListValueGuid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Overwrites the GUID without checks; setting Guid.Empty makes the next Guid read generate
        /// a fresh one.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            ValueListValueGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int Id
        {
            get { return ValueListValueId; }
        }

        public bool HasChildChanged { get; set; }
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Hashes only ValueListId, Value, Description, IsDeleted and SyntheticKey, so rows that
        /// differ only in key, GUID or audit stamps hash alike, and changing any of the five while
        /// the instance sits in a HashSet loses it there. Unchecked lets the multiply wrap around.
        /// Example: ValueListId 5 gives 0*9967 ^ 5 = 5, and the next step starts from 5*9967 =
        /// 49835; null strings contribute 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 0;
                hash = (hash * 9967) ^ ValueListId.GetHashCode();
                hash = (hash * 9967) ^ (Value == null ? 0 : Value.GetHashCode());
                hash = (hash * 9967) ^ (Description == null ? 0 : Description.GetHashCode());
                hash = (hash * 9967) ^ IsDeleted.GetHashCode();
                hash = (hash * 9967) ^ SyntheticKey.GetHashCode();
                return hash;
            }
        }


        public ValueListValue()
        {
            this.Documents = new HashSet<Document>();
            this.ModuleAttributeContentValues = new HashSet<ModuleAttributeContentValue>();
            this.Questions = new HashSet<Question>();
            this.QuestionRatingAnswerValues = new HashSet<QuestionRatingAnswerValue>();
            this.Scores = new HashSet<Score>();
            this.ValueListValue1 = new HashSet<ValueListValue>();
            this.ValueListValue11 = new HashSet<ValueListValue>();
            this.ConditionValues = new HashSet<ConditionValue>();
        }

        public int ValueListValueId { get; set; }
        public Guid ValueListValueGuid { get; set; }
        public Nullable<int> MasterValueListValueId { get; set; }
        public Nullable<int> ParentValueListValueId { get; set; }
        public int ValueListId { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public int OrderBy { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
        public Nullable<int> Weight { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual ICollection<Document> Documents { get; set; }
        public virtual ICollection<ModuleAttributeContentValue> ModuleAttributeContentValues { get; set; }
        public virtual ICollection<Question> Questions { get; set; }
        public virtual ICollection<QuestionRatingAnswerValue> QuestionRatingAnswerValues { get; set; }
        public virtual ICollection<Score> Scores { get; set; }
        public virtual ICollection<ValueListValue> ValueListValue1 { get; set; }
        public virtual ValueListValue ValueListValue2 { get; set; }
        public virtual ICollection<ValueListValue> ValueListValue11 { get; set; }
        public virtual ValueListValue ValueListValue3 { get; set; }
        public virtual ValueList ValueList { get; set; }
        public virtual ICollection<ConditionValue> ConditionValues { get; set; }
    
    /// <summary>
    /// Nested class carrying four of the outer class's properties with matching names and types.
    /// </summary>
    public class ValueListValueAnnotations
    {
            public bool IsDeleted { get; set; }
            public string Value { get; set; }
            public int ValueListId { get; set; }
            public int ValueListValueId { get; set; }
        }
    }
}

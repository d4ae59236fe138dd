/*
 * Describes a question group that refers to a parent group and to a master group, each relation
 * held both as a nullable id and as navigation properties, with child collections in both
 * directions. The constructor starts the three collections empty and Guid creates the group's
 * identifier on first read. GetHashCode mixes the parent, master and survey ids, the name, order,
 * version, deleted flag and SyntheticKey.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class QuestionGroup : IEntity, IMetaGuid
    {
        public class QuestionGroupAnnotations
        {
            public int QuestionGroupId { get; set; }
            public string Name { get; set; }
            public int OrderBy { get; set; }
            public bool IsDeleted { get; set; }
        }

        /// <summary>
        /// Child collections start empty so a hierarchy can be built up without null checks; both
        /// parent references and Survey stay null until set.
        /// </summary>
        public QuestionGroup()
        {
            Questions = new HashSet<Question>();
            QuestionGroupChildren = new HashSet<QuestionGroup>();
            MasterQuestionGroupChildren = new HashSet<QuestionGroup>();
        }

        public Guid Guid
        {
            // An empty QuestionGroupGuid is replaced by a new Guid on first read; a later SetGuid
            // call overwrites it.
            get { return (this.QuestionGroupGuid == Guid.Empty) ? (this.QuestionGroupGuid = Guid.NewGuid()) : this.QuestionGroupGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.QuestionGroupGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int QuestionGroupId { get; set; }
        public int? MasterQuestionGroupId { get; set; }
        public int? ParentQuestionGroupId { get; set; }
        public int? SurveyId { get; set; }
        public string Name { get; set; }
        public int OrderBy { get; set; }
        public int? Version { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public Guid QuestionGroupGuid { get; set; }

        // Navigation properties
        public virtual ICollection<Question> Questions { get; set; }
        public virtual ICollection<QuestionGroup> QuestionGroupChildren { get; set; }
        public virtual QuestionGroup QuestionGroupParent { get; set; }
        public virtual ICollection<QuestionGroup> MasterQuestionGroupChildren { get; set; }
        public virtual QuestionGroup MasterQuestionGroupParent { get; set; }
        public virtual Survey Survey { get; set; }

        public Int32 Id
        {
            get { return this.QuestionGroupId; }
        }
        
        public bool HasChildChanged{ get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Uses the same multiply-by-9967-and-XOR scheme; QuestionGroupId, the audit fields,
        /// QuestionGroupGuid and HasChildChanged are left out, so groups differing only in those
        /// share a hash. Giving a group a new parent or a new OrderBy changes its hash, which
        /// matters if it is held in a HashSet such as another group's child collection.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.MasterQuestionGroupId.GetHashCode();
                hash = (hash * 9967) ^ this.ParentQuestionGroupId.GetHashCode();
                // A null SurveyId contributes 0, the same as SurveyId = 0, so those two cases are
                // not told apart by the hash.
                hash = (hash * 9967) ^ this.SurveyId.GetHashCode();
                hash = (hash * 9967) ^ ((this.Name == null) ? 0 : this.Name.GetHashCode());
                hash = (hash * 9967) ^ this.OrderBy.GetHashCode();
                hash = (hash * 9967) ^ this.Version.GetHashCode();
                hash = (hash * 9967) ^ this.IsDeleted.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}

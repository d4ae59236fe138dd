/*
 * Defines one content record of a module. It links to a Module and an Origin, and can keep an
 * origin-side id as a nullable int or as text. It holds collections of attribute values,
 * assessment and survey instances, bookmarks and documents. It has no Guid: identity is
 * ModuleContentId through Id, and the hash uses ModuleId, OriginContentId, OriginId and IsDeleted
 * with prime 397.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class ModuleContent : IEntity
    {
        /// <summary>
        /// Starts all five collections empty so children can be added at once. Origin and Module
        /// stay null until assigned.
        /// </summary>
        public ModuleContent()
        {
            AssessmentInstances = new HashSet<AssessmentInstance>();
            ModuleAttributeContents = new HashSet<ModuleAttributeContent>();
            SurveyInstances = new HashSet<SurveyInstance>();
            Bookmarks = new HashSet<Bookmark>();
            ModuleContentDocuments = new HashSet<ModuleContentDocument>();
        }

        public int ModuleContentId { get; set; }
        public int ModuleId { get; set; }
        /// <summary>
        /// Nullable, and a missing value hashes to 0, the same as a stored 0. OriginContentIdText
        /// is not hashed.
        /// </summary>
        public int? OriginContentId { get; set; }
        public int OriginId { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public string OriginContentIdText { get; set; }

        public virtual ICollection<AssessmentInstance> AssessmentInstances { get; set; }
        public virtual ICollection<ModuleAttributeContent> ModuleAttributeContents { get; set; }
        public virtual Origin Origin { get; set; }
        public virtual ICollection<SurveyInstance> SurveyInstances { get; set; }
        public virtual Module Module { get; set; }
        public virtual ICollection<Bookmark> Bookmarks { get; set; }
        public virtual ICollection<ModuleContentDocument> ModuleContentDocuments { get; set; }
        public int Id => ModuleContentId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        public override int GetHashCode()
        {
            const int hash = 0, prime = 397;

            unchecked
            {
                // Example: ModuleId 7 and a null OriginContentId give 7*397 ^ 0 = 2779. That is
                // multiplied by 397 and XORed with OriginId, then once more with IsDeleted (1 or
                // 0).
                return
                    ((((hash*prime) ^ ModuleId.GetHashCode())*prime ^ OriginContentId.GetHashCode())*prime ^
                    OriginId.GetHashCode())*prime ^ IsDeleted.GetHashCode();
            }
        }

        /// <summary>
        /// Lists four of the outer class's property names and types.
        /// </summary>
        public class ModuleContentAnnotations
        {

            public bool IsDeleted { get; set; }

            public int ModuleContentId { get; set; }

            public int ModuleId { get; set; }

            public int OriginId { get; set; }
        }
    }
}

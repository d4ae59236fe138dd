/*
 * Records one use of an assessment against a module content row, with an optional completing user
 * and time, and a set of survey instances created empty. Id maps to AssessmentInstanceId, equality
 * is delegated to Compare.IsEqual, and the hash mixes the foreign keys, the deleted flag and
 * completion data.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class AssessmentInstance : IEntity
    {
        public AssessmentInstance()
        {
            this.SurveyInstances = new HashSet<SurveyInstance>();
        }
    
        public int AssessmentInstanceId { get; set; }
        public int AssessmentId { get; set; }
        public int ModuleContentId { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<int> CompletedByUserId { get; set; }
        public Nullable<System.DateTimeOffset> Completed { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual Assessment Assessment { get; set; }
        public virtual ModuleContent ModuleContent { get; set; }
        public virtual System.Collections.Generic.ICollection<SurveyInstance> SurveyInstances { get; set; }
        public int Id
        {
            get { return AssessmentInstanceId; }
        }
        public bool HasChildChanged { get; set; }

        public partial class AssessmentInstanceAnnotations
        {
            public int AssessmentInstanceId { get; set; }

            public int AssessmentId { get; set; }
            public int ModuleContentId { get; set; }
            public bool IsDeleted { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Mixes AssessmentId, ModuleContentId, IsDeleted, CompletedByUserId and Completed, but
            // not the key or audit columns; null completion values hash as 0, so completing an
            // instance changes its hash. Example: AssessmentId 2 and ModuleContentId 3 give (0 ^
            // 2) * 9967 = 19934, then (19934 ^ 3) = 19933, times 9967 = 198672211.
            return 
                ((((unchecked(0 * 9967)
                    ^ AssessmentId.GetHashCode()) * 9967
                    ^ ModuleContentId.GetHashCode()) * 9967 
                    ^ IsDeleted.GetHashCode()) * 9967 
                    ^ CompletedByUserId.GetHashCode()) * 9967
                    ^ Completed.GetHashCode();
        }
    }
}

/*
 * Holds one assessment row with its audit columns, a self-referencing collection and single
 * Assessment reference, and links to modules. The stored AssessmentGuid is filled in lazily by the
 * Guid getter. Equality is delegated to Compare.IsEqual, and GetHashCode mixes a chosen subset of
 * fields.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class Assessment : IEntity, IMetaGuid
    {
        /// <summary>
        /// Both collections start empty, so a new assessment can take children or module links
        /// without a null check.
        /// </summary>
        public Assessment()
        {
            this.Assessment1 = new HashSet<Assessment>();
            this.ModuleModuleAssessments = new HashSet<ModuleModuleAssessment>();
        }
    
        public int AssessmentId { get; set; }
        public Nullable<int> MasterAssessmentId { get; set; }
        public int AssessmentStatusTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public System.Guid AssessmentGuid { get; set; }
    
        public virtual System.Collections.Generic.ICollection<Assessment> Assessment1 { get; set; }
        public virtual Assessment Assessment2 { get; set; }
        public virtual System.Collections.Generic.ICollection<ModuleModuleAssessment> ModuleModuleAssessments { get; set; }

        public Guid Guid
        {
            get 
            { 
                // Reading Guid can change the entity: when AssessmentGuid is still Guid.Empty, it
                // is set to a new Guid.NewGuid() value. Later reads return that same value until
                // SetGuid or the AssessmentGuid setter replaces it.
                return AssessmentGuid == Guid.Empty 
                    ? AssessmentGuid = Guid.NewGuid()
                    : AssessmentGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            // Stores the value as given; if it is Guid.Empty, the next read of Guid generates a
            // fresh one.
            this.AssessmentGuid = guid;
        }
        public Guid SyntheticKey { get; set; }

        public bool HasChildChanged { get; set; }

        public int Id
        {
            get { return AssessmentId; }
        }
        public partial class AssessmentAnnotations
        {
            public int AssessmentId { get; set; }
            public int AssessmentStatusTypeId { get; set; }
            public string Name { get; set; }
            public bool IsDeleted { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Starts from 0 and folds fields as h = (h ^ field) * 9967, XORing SyntheticKey in
            // last without a multiply; AssessmentId, the audit columns and AssessmentGuid are left
            // out. Example: MasterAssessmentId null (hashes 0) and AssessmentStatusTypeId 1 give
            // 0, then (0 ^ 1) * 9967 = 9967 before Name. Changing a hashed field while the entity
            // sits in a HashSet leaves it unfindable there.
            return
                (((((unchecked(0 * 9967)
                                ^ MasterAssessmentId.GetHashCode()) * 9967
                                ^ AssessmentStatusTypeId.GetHashCode()) * 9967
                                ^ (Name == null ? 0 : Name.GetHashCode())) * 9967
                                ^ (Description == null ? 0 : Description.GetHashCode())) * 9967
                                ^ IsDeleted.GetHashCode()) * 9967
                                ^ SyntheticKey.GetHashCode();
        }
    }
}

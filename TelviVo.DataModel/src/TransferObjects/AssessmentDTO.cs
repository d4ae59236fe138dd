/*
 * Transfer objects for an assessment. The base class holds eleven scalar fields. It can be filled
 * from an Assessment entity or copied from another base DTO, field by field. The derived
 * AssessmentDTO adds the module-module-assessment links and converts itself back into an entity.
 * That conversion copies the same eleven fields and then maps each link through the link's own
 * ToModuleModuleAssessmentEntity method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentBaseDTO
    {
        public AssessmentBaseDTO() { }

        /// <summary>
        /// Reads only the scalar fields of entity, which must not be null; navigation collections
        /// on the entity are not read.
        /// </summary>
        public AssessmentBaseDTO(Assessment entity)
        {
            this.AssessmentId = entity.AssessmentId;
            this.AssessmentGuid = entity.AssessmentGuid;
            this.MasterAssessmentId = entity.MasterAssessmentId;
            this.AssessmentStatusTypeId = entity.AssessmentStatusTypeId;
            this.Name = entity.Name;
            this.Description = entity.Description;
            this.IsDeleted = entity.IsDeleted;
            this.Created = entity.Created;
            this.Modified = entity.Modified;
            this.CreatedByUserId = entity.CreatedByUserId;
            this.LastModifiedByUserId = entity.LastModifiedByUserId;
        }

        /// <summary>
        /// Accepts any AssessmentBaseDTO, including an AssessmentDTO, but copies only the base
        /// fields, so ModuleModuleAssessments is not carried over.
        /// </summary>
        public AssessmentBaseDTO(AssessmentBaseDTO entity)
        {
            this.AssessmentId = entity.AssessmentId;
            this.AssessmentGuid = entity.AssessmentGuid;
            this.MasterAssessmentId = entity.MasterAssessmentId;
            this.AssessmentStatusTypeId = entity.AssessmentStatusTypeId;
            this.Name = entity.Name;
            this.Description = entity.Description;
            this.IsDeleted = entity.IsDeleted;
            this.Created = entity.Created;
            this.Modified = entity.Modified;
            this.CreatedByUserId = entity.CreatedByUserId;
            this.LastModifiedByUserId = entity.LastModifiedByUserId;
        }
        public int AssessmentId { get; set; }
        public Guid AssessmentGuid { get; set; }
        public int? MasterAssessmentId { get; set; }
        public int AssessmentStatusTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }

    /// <summary>
    /// Has only a parameterless constructor, since constructors are not inherited; to build one
    /// from an entity, its fields must be set after construction.
    /// </summary>
    public class AssessmentDTO : AssessmentBaseDTO
    {
        public AssessmentDTO()
        {
            this.ModuleModuleAssessments = new List<ModuleModuleAssessmentDTO>();
        }

        public IList<ModuleModuleAssessmentDTO> ModuleModuleAssessments { get; set; }

        /// <summary>
        /// Builds a new entity on each call. If ModuleModuleAssessments is null, the entity's list
        /// stays as the Assessment constructor left it.
        /// </summary>
        public Assessment ToAssessmentEntity()
        {
            Assessment e = new Assessment();
            e.AssessmentId = this.AssessmentId;
            e.AssessmentGuid = this.AssessmentGuid;
            e.MasterAssessmentId = this.MasterAssessmentId;
            e.AssessmentStatusTypeId = this.AssessmentStatusTypeId;
            e.Name = this.Name;
            e.Description = this.Description;
            e.IsDeleted = this.IsDeleted;
            e.Created = this.Created;
            e.Modified = this.Modified;
            e.CreatedByUserId = this.CreatedByUserId;
            e.LastModifiedByUserId = this.LastModifiedByUserId;

            // set module module assessments
            if (this.ModuleModuleAssessments != null)
            {
                // Select keeps the order of the links, and an empty list gives an empty entity
                // list; a null element throws when its method is called.
                List<ModuleModuleAssessment> mmaEntities = this.ModuleModuleAssessments.Select(mma => mma.ToModuleModuleAssessmentEntity()).ToList();
                e.ModuleModuleAssessments = mmaEntities;
            }
            return e;
        }
    }
}

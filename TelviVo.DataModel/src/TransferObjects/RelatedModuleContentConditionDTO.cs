/*
 * Holds the link between a module-to-module relation and a condition, with audit stamps. It is
 * copied either from the RelatedModuleContentCondition entity or from another instance. All fields
 * are value types, so each copy is independent of its source once built.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class RelatedModuleContentConditionDTO {
        #region Constructors
        public RelatedModuleContentConditionDTO() { }
        /// <summary>
        /// Copies the entity; a null argument throws on the first property read.
        /// </summary>
        public RelatedModuleContentConditionDTO(RelatedModuleContentCondition related) {
            this.RelatedModuleContentConditionId = related.RelatedModuleContentConditionId;
            this.ModuleModuleId = related.ModuleModuleId;
            this.ConditionId = related.ConditionId;
            this.Created = related.Created;
            this.Modified = related.Modified;
            this.CreatedByUserId = related.CreatedByUserId;
            this.LastModifiedByUserId = related.LastModifiedByUserId;
        }
        /// <summary>
        /// Clone constructor that mirrors the entity constructor field for field. When a property
        /// is added, both lists of assignments must be kept in step, or one path leaves it at its
        /// default.
        /// </summary>
        public RelatedModuleContentConditionDTO(RelatedModuleContentConditionDTO related) {
            this.RelatedModuleContentConditionId = related.RelatedModuleContentConditionId;
            this.ModuleModuleId = related.ModuleModuleId;
            this.ConditionId = related.ConditionId;
            this.Created = related.Created;
            this.Modified = related.Modified;
            this.CreatedByUserId = related.CreatedByUserId;
            this.LastModifiedByUserId = related.LastModifiedByUserId;
        }
        #endregion

        public Int32 RelatedModuleContentConditionId { get; set; }
        public Int32 ModuleModuleId { get; set; }
        public Int32 ConditionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public Int32 CreatedByUserId { get; set; }
        public Int32 LastModifiedByUserId { get; set; }
    }
}

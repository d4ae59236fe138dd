/*
 * Copies a question-to-condition link, with its audit stamps, either from a QuestionCondition
 * entity or from another instance of this class. Every field is an int or a DateTimeOffset, so a
 * copy made by either constructor shares no mutable state with its source.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class QuestionConditionDTO {
        #region Constructors
        public QuestionConditionDTO() { }
        /// <summary>
        /// Copies the entity field by field; a null argument throws NullReferenceException on the
        /// first read.
        /// </summary>
        public QuestionConditionDTO(QuestionCondition con) {
            this.ConditionId = con.ConditionId;
            this.Created = con.Created;
            this.CreatedByUserId = con.CreatedByUserId;
            this.LastModifiedByUserId = con.LastModifiedByUserId;
            this.Modified = con.Modified;
            this.QuestionConditionId = con.QuestionConditionId;
            this.QuestionId = con.QuestionId;
        }
        /// <summary>
        /// Clone constructor with the same field list as the entity constructor, so a property
        /// added to the class has to be assigned in both.
        /// </summary>
        public QuestionConditionDTO(QuestionConditionDTO con) {
            this.ConditionId = con.ConditionId;
            this.Created = con.Created;
            this.CreatedByUserId = con.CreatedByUserId;
            this.LastModifiedByUserId = con.LastModifiedByUserId;
            this.Modified = con.Modified;
            this.QuestionConditionId = con.QuestionConditionId;
            this.QuestionId = con.QuestionId;
        }
        #endregion

        public System.Int32 QuestionConditionId { get; set; }
        public System.Int32 QuestionId { get; set; }
        public System.Int32 ConditionId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public System.Int32 CreatedByUserId { get; set; }
        public System.Int32 LastModifiedByUserId { get; set; }
    }
}

/*
 * Represents one answer slot in a survey instance. The slot is located by its master question, an
 * optional sub-survey master question and a loop order, while the answer itself lives in typed
 * child rows. The constructor starts one empty HashSet per value kind: bit, date-time-offset,
 * decimal, int, text, value, varchar, document and user group. The child types in the sibling
 * files point back through AnswerContentId. Equality goes through Compare.IsEqual, and the hash
 * folds the four locating fields.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class AnswerContent : IEntity
    {
	    public AnswerContent()
        {
            AnswerContentBits = new HashSet<AnswerContentBit>();
            AnswerContentDatetimeoffsets = new HashSet<AnswerContentDatetimeoffset>();
            AnswerContentDecimals = new HashSet<AnswerContentDecimal>();
            AnswerContentInts = new HashSet<AnswerContentInt>();
            AnswerContentTexts = new HashSet<AnswerContentText>();
            AnswerContentValues = new HashSet<AnswerContentValue>();
            AnswerContentVarchars = new HashSet<AnswerContentVarchar>();
            AnswerContentDocuments = new HashSet<AnswerContentDocument>();
            AnswerContentUserGroups = new HashSet<AnswerContentUserGroup>();
        }
    
        public int AnswerContentId { get; set; }
        public int SurveyInstanceId { get; set; }
        public int MasterQuestionId { get; set; }
        /// <summary>
        /// A null value hashes as 0, the same as an id of 0, so the hash cannot tell the two apart.
        /// </summary>
        public Nullable<int> SubSurveyMasterQuestionId { get; set; }
        /// <summary>
        /// Within one instance and master question, answers hash apart only through LoopOrder and
        /// the sub-survey id.
        /// </summary>
        public int LoopOrder { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual Question MasterQuestion { get; set; }
        public virtual Question SubSurveyMasterQuestion { get; set; }
        public virtual SurveyInstance SurveyInstance { get; set; }
        public virtual ICollection<AnswerContentBit> AnswerContentBits { get; set; } 
        public virtual ICollection<AnswerContentDatetimeoffset> AnswerContentDatetimeoffsets { get; set; } 
        public virtual ICollection<AnswerContentDecimal> AnswerContentDecimals { get; set; } 
        public virtual ICollection<AnswerContentInt> AnswerContentInts { get; set; } 
        public virtual ICollection<AnswerContentText> AnswerContentTexts { get; set; } 
        public virtual ICollection<AnswerContentValue> AnswerContentValues { get; set; } 
        public virtual ICollection<AnswerContentVarchar> AnswerContentVarchars { get; set; }   
        public virtual ICollection<AnswerContentDocument> AnswerContentDocuments { get; set; }   
        public virtual ICollection<AnswerContentUserGroup> AnswerContentUserGroups { get; set; }   

        #region IEntity Members

        public int Id
        {
            get { return AnswerContentId; }
        }

        /// <summary>
        /// This property will get or set the HasChildChanged property for change tracking.
        /// </summary>
        public bool HasChildChanged { get; set; }

        #endregion

        #region OverRides

        public override bool Equals(object obj) { return Compare.IsEqual(this, obj); }

        /// <summary>
        /// Like the other entities, the hash leaves out the database id, so it does not change once
        /// the id is assigned.
        /// </summary>
        public override int GetHashCode()
        {
          unchecked
          {
            var hash = 0;
            // Worked example with SurveyInstanceId 1, MasterQuestionId 2, no sub-survey question
            // and LoopOrder 0. The steps give 1, then 1*9967 ^ 2 = 9965, then 9965*9967 ^ 0 =
            // 99321155. The last multiplication exceeds int range and wraps under unchecked.
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ SurveyInstanceId.GetHashCode();
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ MasterQuestionId.GetHashCode();
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ (SubSurveyMasterQuestionId?.GetHashCode() ?? 0);
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ LoopOrder.GetHashCode();
            return hash;
          }
        }

        #endregion

        public class AnswerContentAnnotations
        {		public int AnswerContentId { get; set; }
		public int SurveyInstanceId { get; set; }
		public int MasterQuestionId { get; set; }
		public int LoopOrder { get; set; }
        }
    }
}

/*
 * Represents one recorded run of a survey, carrying its keys, completion data and soft-delete
 * flag, plus links to its answers, survey, module content and assessment instance. Unlike Survey
 * it has no Guid or SyntheticKey. Equality goes to Compare.IsEqual and the hash combines six
 * fields. The constructor starts AnswerContents as an empty HashSet.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using TelviVo.DataModel;

namespace TelviVo.DataModel.Entities
{
    
    [ExcludeFromCodeCoverage]
    public class SurveyInstance: IEntity
    {
        public int Id { get { return this.SurveyInstanceId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            unchecked // allow overflow
            {
                int hash = 0;
            

                // AssessmentInstanceId, CompletedByUserId and Completed are nullable, and each
                // contributes 0 to the mix while it has no value.
                hash = (hash * 9967) ^ this.AssessmentInstanceId.GetHashCode();
            

                hash = (hash * 9967) ^ this.SurveyId.GetHashCode();
            

                hash = (hash * 9967) ^ this.ModuleContentId.GetHashCode();
            

                hash = (hash * 9967) ^ this.CompletedByUserId.GetHashCode();
            

                hash = (hash * 9967) ^ this.Completed.GetHashCode();
            

                hash = (hash * 9967) ^ this.IsDeleted.GetHashCode();
            
                // SurveyInstanceId and the audit fields stay out of the hash, so a saved row and
                // an unsaved copy with the same data hash alike.
                return hash;
            }
        }
        
        #endregion

        
        #region Factory
        public SurveyInstance()
        {
            this.AnswerContents = new HashSet<AnswerContent>();
        }
        #endregion
        

        #region Model Properties
        
        public int SurveyInstanceId { get; set; }
    
        public Nullable<int> AssessmentInstanceId { get; set; }
    
        public int SurveyId { get; set; }
    
        public int ModuleContentId { get; set; }
    
        public Nullable<int> CompletedByUserId { get; set; }
    
        public Nullable<System.DateTimeOffset> Completed { get; set; }
    
        public bool IsDeleted { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual ICollection<AnswerContent> AnswerContents { get; set; }

        public virtual AssessmentInstance AssessmentInstance { get; set; }

        public virtual ModuleContent ModuleContent { get; set; }

        public virtual Survey Survey { get; set; }

        #endregion


        public class SurveyInstanceAnnotations
        {
            /// <summary>
            /// DefaultValue only records false as metadata for code that reads the attribute. It
            /// does not initialize IsDeleted, which starts false anyway as a bool.
            /// </summary>
            [DefaultValue(false)]
            public bool IsDeleted { get; set; }
            public int ModuleContentId { get; set; }
            public int SurveyId { get; set; }
            public int SurveyInstanceId { get; set; }
        }
        
    }

}

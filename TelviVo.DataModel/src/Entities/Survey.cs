/*
 * Holds one survey row as plain properties, with navigation links to related records, and supplies
 * identity, equality and hashing for it. The Guid property creates and stores SurveyGuid on first
 * read, and SetGuid overwrites it. Equals hands both objects to Compare.IsEqual, while GetHashCode
 * folds a fixed subset of fields into one int. The constructor fills every collection navigation
 * property with an empty HashSet, so a new instance can be added to without null checks.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TelviVo.DataModel;

namespace TelviVo.DataModel.Entities
{
    
    [ExcludeFromCodeCoverage]
    public class Survey: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            // Reading Guid has a side effect. While SurveyGuid equals Guid.Empty, the getter
            // generates a new value, stores it in SurveyGuid and returns it. The first read
            // therefore fixes the identifier, and later reads return that same value until SetGuid
            // or the SurveyGuid setter changes it.
            get { return (SurveyGuid != Guid.Empty) ? SurveyGuid : (SurveyGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            // Passing Guid.Empty here makes the next read of Guid generate a fresh value.
            this.SurveyGuid = guid;
        }

        /// <summary>
        /// SyntheticKey is separate from SurveyGuid, and nothing in this class assigns it, but it
        /// does feed GetHashCode.
        /// </summary>
        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.SurveyId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  SurveyGuid
                /// </summary>
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 9967 and XORs in the next field's hash,
            // and unchecked lets the product wrap instead of throwing. Starting from 0, the first
            // step leaves just MasterSurveyId's hash, and changing the field order changes the
            // result.
            unchecked // allow overflow
            {
                int hash = 0;
            

                // A null MasterSurveyId contributes 0, the same as a value of 0, because an empty
                // Nullable<int> hashes to 0; Version behaves the same way.
                hash = (hash * 9967) ^ this.MasterSurveyId.GetHashCode();
            

                hash = (hash * 9967) ^ this.SurveyTypeId.GetHashCode();
            

                hash = (hash * 9967) ^ this.MobileDisplayModeTypeId.GetHashCode();
            

                hash = (hash * 9967) ^ this.SurveyStatusTypeId.GetHashCode();
            
                // Name is guarded so a survey with a null name still hashes instead of throwing.
                hash = (hash * 9967) ^ (this.Name == null ? 0 : this.Name.GetHashCode());
            

                hash = (hash * 9967) ^ this.PopulatePreviousAnswers.GetHashCode();
            

                hash = (hash * 9967) ^ this.OrderBy.GetHashCode();
            

                hash = (hash * 9967) ^ this.Version.GetHashCode();
            

                hash = (hash * 9967) ^ this.EnableScoring.GetHashCode();
            
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                // SurveyId, SurveyGuid, the audit fields and IsRequiredQuestionsAnswered never
                // enter the hash. Changing any hashed field while the instance is in a HashSet or
                // is a dictionary key leaves it filed under the old hash.
                return hash;
            }
        }
        
        #endregion

        
        #region Factory
        public Survey()
        {
            this.ExportSettings = new HashSet<ExportSetting>();
            this.Filters = new HashSet<Filter>();
            this.ModuleSurveys = new HashSet<ModuleSurvey>();
            this.Questions = new HashSet<Question>();
            this.QuestionGroups = new HashSet<QuestionGroup>();
            this.Rules = new HashSet<Rule>();
            this.Surveys = new HashSet<Survey>();
            this.SurveyInstances = new HashSet<SurveyInstance>();
            this.SurveyPermissions = new HashSet<SurveyPermission>();
			this.ModuleModuleAssessmentSurveys = new HashSet<ModuleModuleAssessmentSurvey>();
			this.Reports = new HashSet<Report>();
			this.Actions = new HashSet<Action>();
        }
        #endregion
        

        #region Model Properties
        
        public int SurveyId { get; set; }
    
        public Nullable<int> MasterSurveyId { get; set; }
    
        public int SurveyTypeId { get; set; }
    
        public int MobileDisplayModeTypeId { get; set; }
    
        public int SurveyStatusTypeId { get; set; }
    
        public string Name { get; set; }
    
        public int PopulatePreviousAnswers { get; set; }
    
        public int OrderBy { get; set; }
    
        public Nullable<int> Version { get; set; }
    
        public bool EnableScoring { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public bool IsRequiredQuestionsAnswered { get; set; }
    
        public System.Guid SurveyGuid { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual ICollection<ExportSetting> ExportSettings { get; set; }

        public virtual ICollection<Filter> Filters { get; set; }

        public virtual ICollection<ModuleSurvey> ModuleSurveys { get; set; }

        public virtual ICollection<Question> Questions { get; set; }

        public virtual ICollection<QuestionGroup> QuestionGroups { get; set; }

        public virtual ICollection<Rule> Rules { get; set; }

        public virtual ICollection<Survey> Surveys { get; set; }

        /// <summary>
        /// MasterSurvey is a single reference kept alongside the nullable MasterSurveyId, and
        /// nothing in this class keeps the two in step.
        /// </summary>
        public virtual Survey MasterSurvey { get; set; }

        public virtual ICollection<SurveyInstance> SurveyInstances { get; set; }

        public virtual ICollection<SurveyPermission> SurveyPermissions { get; set; }

        public virtual ICollection<ModuleModuleAssessmentSurvey> ModuleModuleAssessmentSurveys { get; set; }

        public virtual ICollection<Report> Reports { get; set; }

        public virtual ICollection<Action> Actions { get; set; }

        #endregion


        public class SurveyAnnotations
        { }
        
    }

}

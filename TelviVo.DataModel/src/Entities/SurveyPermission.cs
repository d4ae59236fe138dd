/*
 * Stores one group's access flags on one survey, keyed by SurveyId and UserGroupId, with a single
 * navigation link back to the survey. Guid creates SurveyPermissionGuid on first read when it is
 * empty, and SetGuid replaces it. Equality is passed to Compare.IsEqual, while GetHashCode mixes
 * the keys, the five access flags and SyntheticKey. No constructor is declared because the type
 * has no collection to prepare.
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
    public class SurveyPermission: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            // The getter writes back the value it generates, so reading Guid on a new permission
            // changes SurveyPermissionGuid.
            get { return (SurveyPermissionGuid != Guid.Empty) ? SurveyPermissionGuid : (SurveyPermissionGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            this.SurveyPermissionGuid = guid;
        }

        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.SurveyPermissionId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  SurveyPermissionGuid
                /// </summary>
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            unchecked // allow overflow
            {
                int hash = 0;
            

                hash = (hash * 9967) ^ this.SurveyId.GetHashCode();
            

                // Unlike the other entities in these files, this hash includes the row's own id,
                // so the same permission hashes differently before and after SurveyPermissionId is
                // assigned.
                hash = (hash * 9967) ^ this.SurveyPermissionId.GetHashCode();
            

                hash = (hash * 9967) ^ this.UserGroupId.GetHashCode();
            

                // Flags are mixed in the order Complete, Read, Create, Update, Delete, not in
                // declaration order. Each bool adds 1 when true and 0 when false, so keep this
                // order if hashes must stay the same.
                hash = (hash * 9967) ^ this.Complete.GetHashCode();
            

                hash = (hash * 9967) ^ this.Read.GetHashCode();
            

                hash = (hash * 9967) ^ this.Create.GetHashCode();
            

                hash = (hash * 9967) ^ this.Update.GetHashCode();
            

                hash = (hash * 9967) ^ this.Delete.GetHashCode();
            
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                // The three ShowScoring flags and the audit fields are left out of the hash.
                return hash;
            }
        }
        
        #endregion

        #region Model Properties
        
        public int SurveyPermissionId { get; set; }
    
        public int SurveyId { get; set; }
    
        public int UserGroupId { get; set; }
    
        public bool Complete { get; set; }
    
        public bool Create { get; set; }
    
        public bool Read { get; set; }
    
        public bool Update { get; set; }
    
        public bool Delete { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public bool ShowScoringQuestion { get; set; }
    
        public bool ShowScoringQuestionGroup { get; set; }
    
        public bool ShowScoringSurvey { get; set; }
    
        public System.Guid SurveyPermissionGuid { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual Survey Survey { get; set; }

        #endregion

        
    }

}

using System;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// Plain settable properties with no validation, so any combination of values can be assigned.
    /// OriginId and ModuleCategoryId are nullable, so null is a separate state from 0 (General). A
    /// new instance leaves the DateTimeOffset audit fields at their default value.
    /// </summary>
    public class SubModuleDTO
    {
        #region Properties


        /// <summary>
        ///Primary identifier of the submodule
        /// </summary>
        /// <value>The identity submodule.</value>
        public int ModuleId { get; set; }

        /// <summary>
        /// No range check here; an unset instance holds 0.
        /// </summary>
        public int ModuleTypeId { get; set; }

        /// <summary>
        /// Id of the parent or copied from Module.
        /// </summary>
        public int? OriginId { get; set; }

        /// <summary>
        /// Specifies which category this Model belongs to.
        /// ModuleCategoryId = 0, General
        /// </summary>
        public int? ModuleCategoryId { get; set; }

        /// <summary>
        ///Name of the submodule
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Desciption for the Module.
        /// </summary>
        public string Description { get; set; }


        /// <summary>
        /// Kept separately from IsActive, and nothing in this class keeps the two consistent.
        /// </summary>
        public int ModuleStatusTypeId { get; set; }

        /// <summary>
        /// Specifies whether this Module is active or not.
        /// False or 0 = Deactivated. True or 1 = Activated    
        /// Module will not be accessible on the mobile side if it has been deactivated.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Specifies whether this module is part of Workflow or is a Primary module
        /// of the workflow.
        /// </summary>
        public bool? IsPrimary { get; set; }


        /// <summary>
        /// Created DateTime
        /// </summary>
        public DateTimeOffset Created { get; set; }


        /// <summary>
        /// Modified DateTime
        /// </summary>
        public DateTimeOffset Modified { get; set; }


        /// <summary>
        /// Created By UserId. UserId of the to which the user access rights will apply
        /// </summary>
        public int CreatedByUserId { get; set; }


        /// <summary>
        /// LastModified By UserId. UserId of the to which the user access rights will apply
        /// </summary>
        public int LastModifiedByUserId { get; set; }


        #endregion
    }
}

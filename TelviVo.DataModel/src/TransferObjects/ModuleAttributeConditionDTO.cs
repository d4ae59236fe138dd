/*
 * Maps a module attribute condition entity, which links one module attribute to one condition,
 * into a DTO, and can clone another DTO. Both constructors copy the same seven value-type members,
 * so a clone is fully independent of its source.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeConditionDTO
    {
        public ModuleAttributeConditionDTO()
        { }

        /// <summary>
        /// No null check: a null entity throws a NullReferenceException on the first read.
        /// </summary>
        public ModuleAttributeConditionDTO(ModuleAttributeCondition mac)
        {
            ModuleAttributeConditionId = mac.ModuleAttributeConditionId;
            ModuleAttributeId = mac.ModuleAttributeId;
            ConditionId = mac.ConditionId;
            Created = mac.Created;
            Modified = mac.Modified;
            CreatedByUserId = mac.CreatedByUserId;
            LastModifiedByUserId = mac.LastModifiedByUserId;
        }

        /// <summary>
        /// Copy constructor; the parameterless one leaves all ids at zero and the timestamps at
        /// default.
        /// </summary>
        public ModuleAttributeConditionDTO(ModuleAttributeConditionDTO mac)
        {
            ModuleAttributeConditionId = mac.ModuleAttributeConditionId;
            ModuleAttributeId = mac.ModuleAttributeId;
            ConditionId = mac.ConditionId;
            Created = mac.Created;
            Modified = mac.Modified;
            CreatedByUserId = mac.CreatedByUserId;
            LastModifiedByUserId = mac.LastModifiedByUserId;
        }

        public int ModuleAttributeConditionId { get; set; }
        public int ModuleAttributeId { get; set; }
        public int ConditionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}

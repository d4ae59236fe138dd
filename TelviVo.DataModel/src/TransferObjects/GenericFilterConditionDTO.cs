/*
 * Maps a generic filter condition entity into a plain DTO and can clone another DTO field by
 * field. Both constructors copy the same seven members, and every one is a value type, so a clone
 * shares no state with its source.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class GenericFilterConditionDTO
    {
        public GenericFilterConditionDTO()
        { }

        /// <summary>
        /// Throws a NullReferenceException on a null entity, since the first line reads from it
        /// without a check.
        /// </summary>
        public GenericFilterConditionDTO(GenericFilterCondition condition)
        {
            GenericFilterConditionId = condition.GenericFilterConditionId;
            ConditionId = condition.ConditionId;
            GenericFilterConditionPropertyTypeId = condition.GenericFilterConditionPropertyTypeId;
            Created = condition.Created;
            Modified = condition.Modified;
            CreatedByUserId = condition.CreatedByUserId;
            LastModifiedByUserId = condition.LastModifiedByUserId;
        }

        /// <summary>
        /// Copy constructor: a later change to either object does not show in the other.
        /// </summary>
        public GenericFilterConditionDTO(GenericFilterConditionDTO condition)
        {
            GenericFilterConditionId = condition.GenericFilterConditionId;
            ConditionId = condition.ConditionId;
            GenericFilterConditionPropertyTypeId = condition.GenericFilterConditionPropertyTypeId;
            Created = condition.Created;
            Modified = condition.Modified;
            CreatedByUserId = condition.CreatedByUserId;
            LastModifiedByUserId = condition.LastModifiedByUserId;
        }

        public int GenericFilterConditionId { get; set; }
        public int ConditionId { get; set; }
        /// <summary>
        /// Kept as a raw int id rather than the GenericFilterConditionPropertyType enum that
        /// GenericAttributeContentDTO uses.
        /// </summary>
        public int GenericFilterConditionPropertyTypeId { get; set; }

        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}

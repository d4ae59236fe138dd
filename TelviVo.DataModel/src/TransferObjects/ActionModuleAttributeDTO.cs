/*
 * Flat transfer object for a link between an action and a module attribute. The empty constructor
 * leaves every field at its default; the entity constructor copies the ids, timestamps and audit
 * user ids one by one, and ActionDTO calls it for each child.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ActionModuleAttributeDTO
    {
        public ActionModuleAttributeDTO()
        {
        }

        /// <summary>
        /// Reads every field from ama, so ama must not be null.
        /// </summary>
        public ActionModuleAttributeDTO(ActionModuleAttribute ama)
        {
            ActionId = ama.ActionId;
            ActionModuleAttributeId = ama.ActionModuleAttributeId;
            Created = ama.Created;
            CreatedByUserId = ama.CreatedByUserId;
            LastModifiedByUserId = ama.LastModifiedByUserId;
            Modified = ama.Modified;
            ModuleAttributeId = ama.ModuleAttributeId;
        }

        public int ActionModuleAttributeId { get; set; }
        public int ActionId { get; set; }
        public int ModuleAttributeId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}

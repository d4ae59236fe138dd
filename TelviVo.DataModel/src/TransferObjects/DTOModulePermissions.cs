/*
 * Defines a module permission record with separate create, read, update and delete flags for one
 * module and user group, plus two list wrappers that expose their items through a property named
 * value.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModulePermissionDTO
    {
        public int ModulePermissionId { get; set; }

        public int ModuleId { get; set; }

        public int UserGroupId { get; set; }

        /// <summary>
        /// The four flags are independent. Setting one does not imply or clear any of the others.
        /// </summary>
        public bool Create { get; set; }

        public bool Read { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        public ModulePermissionDTO()
        {
        }
    }

    public class ModulePermissionResults
    {
        /// <summary>
        /// Stays null until assigned, because the constructor does not create the list.
        /// </summary>
        public List<ModulePermissionDTO> value { get; set; }

        public ModulePermissionResults()
        {
        }
    }

    public class ModuleResult
    {
        /// <summary>
        /// Stays null after construction, just like ModulePermissionResults.value.
        /// </summary>
        public List<ModuleDTO> value { get; set; }

        public ModuleResult()
        {

        }
    }
}

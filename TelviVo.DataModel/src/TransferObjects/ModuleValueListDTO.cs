/*
 * A plain record tying a value list to a module, with audit fields.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleValueListDTO
    {
        public int ModuleValueListId { get; set; }

        public int ModuleId { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        public ModuleValueListDTO()
        {
        }
    }
}

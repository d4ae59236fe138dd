/*
 * Describes one layout of a module, which owns an ordered list of tabs.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleLayoutDTO
    {

        public ModuleLayoutDTO()
        {
            // Tabs starts empty, so a new layout has zero tabs rather than null.
            Tabs = new List<TabDTO>();
        }

        public int ModuleLayoutId { get; set; }

        public int ModuleId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        //Explicit Related Sets
        public virtual List<TabDTO> Tabs { get; set; }

    }
}

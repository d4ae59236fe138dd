/*
 * Places one module attribute on a panel, with its own name, description and display order.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class PanelModuleAttributeDTO
    {
        public int PanelModuleAttributeId { get; set; }

        public int PanelId { get; set; }

        public int ModuleAttributeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Stored as given; nothing here checks it against other attributes on the same panel.
        /// </summary>
        public int DisplayOrder { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }
    }
}

/*
 * Describes a panel with nullable placement and type ids, display order on two axes, optional
 * creation flags, and lists of its module attributes and reports.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class PanelDTO
    {
        /// <summary>
        /// Both lists start empty, so a new panel shows zero attributes and reports instead of
        /// null.
        /// </summary>
        public PanelDTO()
        {
            PanelModuleAttributes = new List<PanelModuleAttributeDTO>();
            PanelReports = new List<PanelReportDTO>();
        }

        public int PanelId { get; set; }
        /// <summary>
        /// TabId, PanelTypeId and PanelSizeId are nullable, so a panel can exist without any of
        /// them.
        /// </summary>
        public int? TabId { get; set; }
        public int? PanelTypeId { get; set; }
        public int? PanelSizeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int VerticalDisplayOrder { get; set; }
        public int HorizontalDisplayOrder { get; set; }
        /// <summary>
        /// These bools are nullable, so they have a third, unset state besides true and false.
        /// </summary>
        public bool? CanCreateNew { get; set; }
        public bool? CanReferenceExisting { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsVisible { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual List<PanelModuleAttributeDTO> PanelModuleAttributes { get; set; }
        public virtual List<PanelReportDTO> PanelReports { get; set; }
    }
}

/*
 * Holds one link from a display group to a module-to-module relation, placed by LinkOrder, with
 * audit stamps.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class ReportDisplayGroupLinkDTO {

        public int ReportDisplayGroupLinkId { get; set; }
        public int ReportDisplayGroupId { get; set; }
        public int ModuleModuleId { get; set; }
        public bool IsTargetRightModule { get; set; }
        public int LinkOrder { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        
        public ModuleModuleDTO ModuleModule { get; set; } //from 0..* To 1 ModuleModule
        /// <summary>
        /// If ReportDisplayGroupDTO.ReportDisplayGroupLinks is also set, the group and the link
        /// refer to each other, which forms a reference cycle that any recursive walk of the graph
        /// must stop on.
        /// </summary>
        public ReportDisplayGroupDTO ReportDisplayGroup { get; set; }

    }
}

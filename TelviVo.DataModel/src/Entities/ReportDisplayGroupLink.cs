/*
 * Joins a report display group to a ModuleModule record by their integer keys, with a boolean
 * IsTargetRightModule flag, audit stamps and a GUID; the virtual properties expose both related
 * records.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ReportDisplayGroupLink
    {
        public int ReportDisplayGroupLinkId { get; set; }
        public int ReportDisplayGroupId { get; set; }
        public int ModuleModuleId { get; set; }
        public bool IsTargetRightModule { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ReportDisplayGroupLinkGuid { get; set; }

        public virtual ModuleModule ModuleModule { get; set; }
        public virtual ReportDisplayGroup ReportDisplayGroup { get; set; }
    }
}

/*
 * Models a report's group of display fields, with audit stamps, a GUID and navigation to its
 * report, its display fields and its links to module-module records.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class ReportDisplayGroup
    {
        /// <summary>
        /// Starts both collections as empty HashSets, so code can add to them on a new instance
        /// without a null check.
        /// </summary>
        public ReportDisplayGroup()
        {
            DisplayFields = new HashSet<DisplayField>();
            ReportDisplayGroupLinks = new HashSet<ReportDisplayGroupLink>();
        }

        public int ReportDisplayGroupId { get; set; }
        public int ReportId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ReportDisplayGroupGuid { get; set; }

        public virtual ICollection<DisplayField> DisplayFields { get; set; }
        public virtual Report Report { get; set; }
        public virtual ICollection<ReportDisplayGroupLink> ReportDisplayGroupLinks { get; set; }
    }
}

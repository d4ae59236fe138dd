/*
 * Groups the display fields of one report together with the links that make up the group. No
 * constructor creates the two lists or the Report back-reference, so they stay null until
 * assigned.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class ReportDisplayGroupDTO {

        public int ReportDisplayGroupId { get; set; }
        public int ReportId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public List<DisplayFieldDTO> DisplayFields { get; set; } //from 1..* DisplayField
        public ReportDTO Report { get; set; } //from 1 To 1..* Report
        public List<ReportDisplayGroupLinkDTO> ReportDisplayGroupLinks { get; set; } //from 1 To 1..* ReportDisplayGroupLink

    }
}

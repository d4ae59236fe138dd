/*
 * Grants one user group create, read, update and delete flags on one report, with audit stamps and
 * its own Guid. No flag implies another here; each is stored separately.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class ReportPermissionDTO {

        public int ReportPermissionId { get; set; }
        public int ReportId { get; set; }
        public int UserGroupId { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ReportPermissionGuid { get; set; }
    }
}

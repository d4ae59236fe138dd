/*
 * Grants one user group create, read, update and delete flags on one report, with audit fields and
 * an identifier created on first read of Guid. The hash mixes ReportId, UserGroupId, all four
 * flags and SyntheticKey, so two rows for the same report and group usually hash apart when any
 * flag differs.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ReportPermission : IEntity, IMetaGuid
    {
        public class ReportPermissionAnnotations
        {
            public int ReportPermissionId { get; set; }
            public int ReportId { get; set; }
            public int UserGroupId { get; set; }
            public bool Create { get; set; }
            public bool Read { get; set; }
            public bool Update { get; set; }
            public bool Delete { get; set; }
        }

        public Guid Guid
        {
            // An empty ReportPermissionGuid is replaced by a new Guid on the first read, so the
            // identifier stays fixed afterwards unless SetGuid changes it.
            get { return (this.ReportPermissionGuid == Guid.Empty) ? (this.ReportPermissionGuid = Guid.NewGuid()) : this.ReportPermissionGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.ReportPermissionGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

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

        // Navigation properties
        public virtual Report Report { get; set; }

        public Int32 Id
        {
            get { return this.ReportPermissionId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Example with ReportId 1, UserGroupId 2 and Create true: 1, then (1 * 9967) ^ 2 = 9965,
        /// then (9965 * 9967) ^ 1 = 99321155 ^ 1 = 99321154, continuing with Read, Update, Delete
        /// and SyntheticKey.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.ReportId.GetHashCode();
                hash = (hash * 9967) ^ this.UserGroupId.GetHashCode();
                // Each flag adds 1 when true and 0 when false, so flag order matters: swapping the
                // Create and Read values changes the result.
                hash = (hash * 9967) ^ this.Create.GetHashCode();
                hash = (hash * 9967) ^ this.Read.GetHashCode();
                hash = (hash * 9967) ^ this.Update.GetHashCode();
                hash = (hash * 9967) ^ this.Delete.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}

/*
 * Defines a report with its type, filter and optional module or survey scope, plus collections for
 * its display fields, panels, permissions, displayed questions, category filters and display
 * groups. The constructor fills every collection with an empty HashSet and Guid assigns ReportGuid
 * on first read. Equals defers to Compare.IsEqual, while GetHashCode mixes the type, filter, name,
 * description, ShowAvailableGroup, IsDeleted and SyntheticKey.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class Report : IEntity, IMetaGuid
    {
        public class ReportAnnotations
        {
            public int ReportId { get; set; }
            public int ReportTypeId { get; set; }
            public int FilterId { get; set; }
            public string Name { get; set; }
            public bool ShowAvailableGroup { get; set; }
            public bool IsDeleted { get; set; }
        }

        /// <summary>
        /// Every collection starts as an empty HashSet; Filter, Module and Survey stay null until
        /// set.
        /// </summary>
        public Report()
        {
            DisplayFields = new HashSet<DisplayField>();
            PanelReports = new HashSet<PanelReport>();
            ReportPermissions = new HashSet<ReportPermission>();
            ReportDisplayQuestions = new HashSet<ReportDisplayQuestion>();
            CategoryFilterDisplayFields = new HashSet<CategoryFilter>();
            ReportDisplayGroups = new HashSet<ReportDisplayGroup>();
        }

        public Guid Guid
        {
            // Assigns ReportGuid a new Guid the first time it is read while still Guid.Empty; call
            // SetGuid before that read to keep an existing identifier.
            get { return (this.ReportGuid == Guid.Empty) ? (this.ReportGuid = Guid.NewGuid()) : this.ReportGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.ReportGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
        public int ReportId { get; set; }

        public Guid ReportGuid { get; set; }

        public int ReportTypeId { get; set; }
        public int FilterId { get; set; }
        public int? ModuleId { get; set; }
        public int? SurveyId { get; set; }
        public Boolean IsAggregate { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Boolean ShowAvailableGroup { get; set; }
        public Boolean IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        // Navigation properties
        public virtual ICollection<DisplayField> DisplayFields { get; set; }
        public virtual Filter Filter { get; set; }
        public virtual Module Module { get; set; }
        public virtual ICollection<PanelReport> PanelReports { get; set; }
        public virtual Survey Survey { get; set; }

        public virtual ICollection<ReportPermission> ReportPermissions { get; set; }

        public virtual ICollection<ReportDisplayQuestion> ReportDisplayQuestions { get; set; }
        public virtual ICollection<CategoryFilter> CategoryFilterDisplayFields { get; set; }

        public virtual ICollection<ReportDisplayGroup> ReportDisplayGroups { get; set; }

        public Int32 Id
        {
            get { return this.ReportId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// ModuleId, SurveyId, IsAggregate, ReportId and ReportGuid do not feed the hash, so
        /// changing the report's scope leaves its hash unchanged. Example: ReportTypeId 2 then
        /// FilterId 3 give 2, then (2 * 9967) ^ 3 = 19934 ^ 3 = 19933.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.ReportTypeId.GetHashCode();
                hash = (hash * 9967) ^ this.FilterId.GetHashCode();
                // A null Name or Description contributes 0 instead of throwing.
                hash = (hash * 9967) ^ ((this.Name == null) ? 0 : this.Name.GetHashCode());
                hash = (hash * 9967) ^ ((this.Description == null) ? 0 : this.Description.GetHashCode());
                hash = (hash * 9967) ^ this.ShowAvailableGroup.GetHashCode();
                hash = (hash * 9967) ^ this.IsDeleted.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}

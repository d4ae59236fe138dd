/*
 * Holds a named page layout in the LayoutBlob string and keeps sets of panels and user-group
 * links, both started empty by the constructor. It does not override Equals, so, unlike the
 * IEntity classes, it uses reference equality.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class LandingPage
    {
        public LandingPage()
        {
            this.Panels = new HashSet<Panel>();
            this.LandingPageUserGroups = new HashSet<LandingPageUserGroup>();
		}

		public int LandingPageId { get; set; }
		public Guid LandingPageGuid { get; set; }
		public string Name { get; set; }
		public string LayoutBlob { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
        public virtual ICollection<Panel> Panels { get; set; }
        public virtual ICollection<LandingPageUserGroup> LandingPageUserGroups { get; set; }
    }
}

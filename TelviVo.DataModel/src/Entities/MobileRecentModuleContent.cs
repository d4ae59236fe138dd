using System;

namespace TelviVo.DataModel.Entities
{
    /// <summary>
    /// Recently used module content entry recorded per user group.
    /// </summary>
    public class MobileRecentModuleContent
    {
		public int MobileRecentModuleContentId { get; set; }
		public int ModuleContentId { get; set; }
		public int UserGroupId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
        public virtual ModuleContent ModuleContent { get; set; }
    }
}

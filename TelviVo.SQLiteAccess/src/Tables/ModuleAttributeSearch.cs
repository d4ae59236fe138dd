/*
 * Maps one attribute value of a module content, with two composite indexes: UserGroupId, CompanyId
 * and ModuleContentId in that order, and ModuleId then ModuleAttributeId.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class ModuleAttributeSearch
    {
        public int Id { get; set; }

        /// <summary>
        /// Order sets each column's position within its index. A query can use an index only by
        /// filtering on its leading columns, for example UserGroupId alone, but not CompanyId
        /// alone.
        /// </summary>
        [NotNull, Indexed(Name = "SearchUserGroupCompanyModuleContentIndex", Order = 1, Unique = false)]
        public int UserGroupId { get; set; }

        [NotNull, Indexed(Name = "SearchUserGroupCompanyModuleContentIndex", Order = 2, Unique = false)]
        public int CompanyId { get; set; }

        [Indexed(Name = "SearchUserGroupCompanyModuleContentIndex", Order = 3, Unique = false)]
        public int ModuleContentId { get; set; }

        [Indexed(Name = "SearchModuleIdValueIndex", Order = 1, Unique = false)]
        public int ModuleId { get; set; }

        [Indexed(Name = "SearchModuleIdValueIndex", Order = 2, Unique = false)]
        public int ModuleAttributeId { get; set; }

        public string Value { get; set; }
    }
}

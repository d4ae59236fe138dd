/*
 * Maps a link between a left and a right module content id, plus ModuleModuleId, user group and
 * company. None of its columns is marked NOT NULL.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class ModuleContentModuleContent
    {
        public int Id { get; set; }

        public int LeftModuleContentId { get; set; }

        public int RightModuleContentId { get; set; }

        public int ModuleModuleId { get; set; }

        public int UserGroupId { get; set; }

        public int CompanyId { get; set; }
    }
}

/*
 * Maps a module's permissions for a user group and company: create, read, update and delete flags,
 * three tab flags, and DoSync.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class ModulePermission
    {
        public int Id { get; set; }

        [NotNull]
        public int ModuleId { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        public bool DoSync { get; set; }

        public bool Create { get; set; }

        public bool Read { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public bool SurveyTab { get; set; }

        public bool RelatedTab { get; set; }

        public bool SummaryTab { get; set; }


        /// <summary>
        /// Every value set here is already the type's default. A new instance therefore has all ids
        /// 0 and all flags false, including CompanyId and the tab flags, which are left unset.
        /// </summary>
        public ModulePermission()
        {
            ModuleId = 0;
            UserGroupId = 0;
            Create = false;
            Read = false;
            Update = false;
            Delete = false;
            DoSync = false;
        }
    }
}

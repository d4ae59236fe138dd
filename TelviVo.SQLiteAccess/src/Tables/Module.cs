/*
 * Maps a module row that keeps its full ModuleHydratedDTO as JSON in Data, with ModuleId copied
 * out as its own column. The DTO constructor also sets the favorite display defaults: three rows,
 * displayed.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Module
    {
        public Module()
        {
            DoSync = false;
        }

        public Module(ModuleHydratedDTO dto, int userGroupId, int companyId, bool doSync)
        {
            UserGroupId = userGroupId;
            CompanyId = companyId;
            DoSync = doSync;
            FavoriteDisplayRowCount = 3;
            IsFavoriteDisplayed = true;
            // dto.Module must be non-null, or this line throws NullReferenceException before Data
            // is set.
            ModuleId = dto.Module.ModuleId;
            Data = JsonConvert.SerializeObject(dto);
        }

        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public int ModuleId { get; set; }

        [NotNull]
        public int FavoriteDisplayRowCount { get; set; }

        [NotNull]
        public bool IsFavoriteDisplayed { get; set; }

        public bool DoSync { get; set; }

        public string Data { get; set; }
    }
}

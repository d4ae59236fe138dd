/*
 * Maps one module content row. The constructor copies ids from a ModuleContentHydratedDTO into
 * columns and stores the whole DTO as JSON in Data. IsCached defaults to false, and DoSync is left
 * false.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class ModuleContent
    {
        public ModuleContent() { }

        public ModuleContent(ModuleContentHydratedDTO dto, int userGroupId, int companyId, bool isCached = false)
        {
            UserGroupId = userGroupId;
            CompanyId = companyId;
            ModuleId = dto.ModuleId;
            IsCached = isCached;
            ModuleContentId = dto.ModuleContentId;
            // OriginContentId is a non-nullable int, so a null origin is stored as 0, while a
            // value such as 42 is stored as 42.
            OriginContentId = dto.OriginContentId ?? 0;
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
        public int ModuleContentId { get; set; }

        [NotNull]
        public bool IsCached { get; set; }

        public bool DoSync { get; set; }

        public int OriginContentId { get; set; }

        public string Data { get; set; }
    }
}

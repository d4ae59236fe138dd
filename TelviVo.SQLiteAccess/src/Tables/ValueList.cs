/*
 * Stores a value list for a user group and company as a table row, with the full ValueListDTO
 * serialized to JSON in Data.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class ValueList
    {
        #region Constructors

        public ValueList()
        {
        }

        public ValueList(ValueListDTO dto, int userGroupId, int companyId)
        {
            UserGroupId = userGroupId;
            CompanyId = companyId;
            ValueListId = dto.ValueListId;
            // Data is NOT NULL, and this constructor always fills it with the serialized DTO.
            Data = JsonConvert.SerializeObject(dto);
        }

        #endregion

        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public int ValueListId { get; set; }

        [NotNull]
        public string Data { get; set; }
    }
}

using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A value list with its values.
    /// </summary>
    public class ValueListDTO
    {
        public int ValueListId { get; set; }
        public List<ValueListValueDTO> ValueListValues { get; set; } = new List<ValueListValueDTO>();
    }
}

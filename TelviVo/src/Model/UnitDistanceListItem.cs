/*
 * Pairs a UnitDistance value with the text shown for it.
 */
using TelviVo.DataModel.Enum;

namespace TelviVo.Model
{
    public class UnitDistanceListItem
    {
        public UnitDistance UnitOfDistance { get; set; }

        public string DisplayName { get; set; }
    }
}

/*
 * Pairs an Operator value with the text shown for it.
 */
using TelviVo.DataModel.Enum;

namespace TelviVo.Model
{
    public class OperatorListItem
    {
        public Operator Operator { get; set; }

        public string DisplayName { get; set; }
    }
}

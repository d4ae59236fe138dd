using TelviVo.DataModel.Enum;

namespace TelviVo.DataModel.Constants
{
    /// <summary>
    /// Names the report requests use for values of the enums in TelviVo.DataModel.Enum.
    /// </summary>
    public static class Enums
    {
        public enum LogicalOperatorsEnum
        {
            AND = LogicalOperator.And
        }

        /// <summary>
        /// String marks the report's text conditions (Address, City ...): the search card shows them as text inputs,
        /// which fill their String. Value marks its Status conditions, which carry a value list entry's id in Value.
        /// </summary>
        public enum ConditionValueTypesEnum
        {
            Value = ConditionValueType.Value,
            String = ConditionValueType.String
        }

        public enum OperatorsEnum
        {
            IsEqualTo = Operator.Equals,
            IsNullOrEmpty = Operator.IsNullOrEmpty
        }

        /// <summary>
        /// The report conditions carry module attribute conditions, so their condition type is
        /// the module attribute one.
        /// </summary>
        public enum ConditionTypesEnum
        {
            ModuleAttributeCondition = ConditionType.ModuleAttributeCondtion
        }
    }
}

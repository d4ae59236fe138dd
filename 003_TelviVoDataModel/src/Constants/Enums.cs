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

        public enum ConditionValueTypesEnum
        {
            Int = ConditionValueType.Int,
            Bool = ConditionValueType.Bit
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
            OR = ConditionType.ModuleAttributeCondtion
        }
    }
}

/*
 * Node kinds of a GQL expression tree, numbered from 0, so default(GqlType) is Assignment rather
 * than an unset value; IGqlNode.Type carries one of these.
 */
namespace TelviVo.DataModel.Enum
{
    public enum GqlType
    {
        Assignment = 0,
        AssignmentGroup = 1,
        Boolean = 2,
        Calculation = 3,
        Comparison = 4,
        ComparisonGroup = 5,
        ComparisonOr = 6,
        Condition = 7,
        MultiplyCalculation = 8,
        Number = 9,
        Operation = 10,
        Parens = 11,
        Percent = 12,
        Program = 13,
        Self = 14,
        Reference = 15,
        Search = 16,
        String = 17,
        Variable = 18,
        VariableMember = 19,
        MemberProperty = 20
    }
}

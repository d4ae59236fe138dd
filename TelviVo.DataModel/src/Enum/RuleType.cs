/*
 * Whether a rule targets a question (1) or a widget (2).
 */
namespace TelviVo.DataModel.Enum
{
    public enum RuleType
    {
        Question = 1,
        Widget = 2
    }
}

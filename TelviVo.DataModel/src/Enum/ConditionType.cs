/*
 * Kinds of condition, numbered 1 to 6; the default value 0 names no member.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ConditionType
    {
        ModuleAttributeCondtion = 1,
        QuestionCondition = 2,
        GenericFilterCondition = 3,
        RelatedModuleContentCondition = 4,
        SubModule = 5,
        PrimarySubModule = 6
    }
}

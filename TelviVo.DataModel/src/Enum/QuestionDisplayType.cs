/*
 * Ways to show a choice question: dropdown, checkboxes or radio buttons.
 */
namespace TelviVo.DataModel.Enum
{
    public enum QuestionDisplayType
    {
        DropdownBox = 1,
        MultiSelectCheckboxes = 2,
        RadioButtons = 3
    }
}

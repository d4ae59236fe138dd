/*
 * Ways to show a choice: dropdown, checkboxes, radio buttons or free text.
 */
namespace TelviVo.DataModel.Enum
{
    public enum DisplayType
    {
        DropdownBox = 1,
        MultiSelectCheckboxes = 2,
        RadioButtons = 3,
        FreeText = 4
    }
}

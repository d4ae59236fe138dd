/*
 * Names paired show/hide, require/don't-require and editable/not-editable actions, numbered 1 to
 * 6.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ActionType
    {
        Show = 1,
        Hide = 2,
        Require = 3,
        DoNotRequire = 4,
        Editable = 5,
        NotEditable = 6
    }
}

/*
 * Horizontal alignment; None is 1, so the default value 0 is not a member.
 */
namespace TelviVo.DataModel.Enum
{
    public enum HorizontalAlignmentType
    {
        None = 1,
        Left = 2,
        Center = 3,
        Right = 4
    }
}

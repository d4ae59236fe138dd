/*
 * Mobile layouts: one question at a time, or answers listed vertically or horizontally.
 */
namespace TelviVo.DataModel.Enum
{
    public enum MobileDisplayModeType
    {
        SingleQuestion = 1,
        ListVerticalAnswers = 2,
        ListHorizontalAnswers = 3
    }
}

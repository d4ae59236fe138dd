/*
 * How previous answers are offered; Hide is 0 and so the default.
 */
namespace TelviVo.DataModel.Enum
{
    public enum PopulatePreviousAnswersType
    {
        Hide = 0,
        Allow = 1,
        DisplayOnly = 2
    }
}

/*
 * Default survey (1) or sub-survey (2); default(SurveyType) is 0, which is neither.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelviVo.DataModel.Enum
{
    public enum SurveyType
    {
        Default = 1,
        Sub = 2
    }
}

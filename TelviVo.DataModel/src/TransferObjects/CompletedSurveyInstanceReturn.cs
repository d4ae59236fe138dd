/*
 * Wraps one hydrated survey instance under a property named value.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class CompletedSurveyInstanceReturn
    {
        public SurveyInstanceHydrateDTO value { get; set; }
    }
}

/*
 * Links one survey id to one module content id as a returned pair.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class MobileSurveyModuleContentReturnElement
    {
        public int SurveyId { get; set; }
        public int ModuleContentId { get; set; }
    }
}

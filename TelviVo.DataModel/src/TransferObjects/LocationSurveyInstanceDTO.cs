/*
 * Pairs a module content id and display value with a survey instance count.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class LocationSurveyInstanceDTO
    {
        public int ModuleContentId { get; set; }
        public int SurveyInstances { get; set; }
        public string DisplayValue { get; set; }
    }
}

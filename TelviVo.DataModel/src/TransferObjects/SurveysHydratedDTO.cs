using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// Surveys with their sub surveys and the value lists their questions use.
    /// </summary>
    public class SurveysHydratedDTO
    {
        public List<SurveyDTO> Surveys { get; set; } = new List<SurveyDTO>();
        public IList<SubSurveyDTO> SubSurveys { get; set; } = new List<SubSurveyDTO>();
        public IList<ValueListDTO> ValueLists { get; set; } = new List<ValueListDTO>();
    }
}

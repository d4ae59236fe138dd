using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// One survey with its sub surveys and the value lists its questions use.
    /// </summary>
    public class SurveyHydratedDTO
    {
        public SurveyDTO Survey { get; set; }
        public IList<SubSurveyDTO> SubSurveys { get; set; }
        public IList<ValueListDTO> ValueLists { get; set; }
    }
}

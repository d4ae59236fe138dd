using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A wrapper whose value property holds hydrated survey instances.
    /// </summary>
    public class SurveyInstanceReturn
    {
        public List<SurveyInstanceHydrateDTO> value { get; set; }
    }
}

using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A wrapper whose value property holds survey names with their instance counts.
    /// </summary>
    public class SurveyNameWithInstanceCountDTOReturn
    {
        public List<SurveyNameWithInstanceCountDTO> value { get; set; }
    }
}

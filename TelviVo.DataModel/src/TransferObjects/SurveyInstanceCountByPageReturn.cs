using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A wrapper whose value property holds one page of survey instances.
    /// </summary>
    public class SurveyInstanceCountByPageReturn
    {
        public List<SurveyInstanceByPageDTO> value { get; set; }
    }
}

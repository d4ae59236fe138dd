using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A module content with the survey instances kept on the device for it.
    /// </summary>
    public class SurveyManagerDTO
    {
        public ModuleContentHydratedDTO ModuleContent { get; set; }
        public List<SurveyInstanceInfoDTO> SurveyInstances { get; set; }
    }
}

using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A survey instance with its answers and, when assigned, its module content.
    /// </summary>
    public class SurveyInstanceHydrateDTO : SurveyInstanceDTO
    {
        public IList<AnswerContentDTO> AnswerContents { get; set; } = new List<AnswerContentDTO>();
        public ModuleContentHydratedDTO ModuleContent { get; set; }
    }
}

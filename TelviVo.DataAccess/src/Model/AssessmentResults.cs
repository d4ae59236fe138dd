using System.Collections.Generic;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Class that results in the list of assessments that are available to end user.
    /// </summary>
    public class AssessmentResults
    {
        /// <summary>
        /// List of available AssessmentFullDTO.
        /// </summary>
        public List<AssessmentFullDTO> value;
    }
}

using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A survey name with the permissions on it.
    /// </summary>
    public class SurveyNameWithPermsDTO
    {
        public int SurveyId { get; set; }
        public string Name { get; set; }
        public List<SurveyPermissionDTO> SurveyPermissions { get; set; }
    }
}
